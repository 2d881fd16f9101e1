using System.Windows;

namespace WebInstaller;

public partial class App : Application
{
}
