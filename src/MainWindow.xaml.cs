/*
 * Gates startup on the Windows version, then either installs an MSI named by the first
 * command-line argument or records the installer hash and downloads the package.
 */
using System;
using System.IO;
using System.Windows;
using WebInstaller.ViewModel;

namespace WebInstaller;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // && binds tighter than ||, so this refuses systems that are not 64-bit, major versions
        // other than 10, and Windows 10 builds below 17763.
        if (Environment.OSVersion.Version.Major != 10 || Environment.OSVersion.Version.Major == 10 &&
                Environment.OSVersion.Version.Build < 17763 || Environment.Is64BitOperatingSystem == false)
        {
            MessageBox.Show("To rum ClearVPN you need to have Windows 10 x64 1809 or later",
                "ClearVPN installation stopped", MessageBoxButton.OK, MessageBoxImage.Warning);
            Application.Current.Shutdown();
            return;
        }
        MainWindowViewModel dataModel = new MainWindowViewModel();
        string[] args = Environment.GetCommandLineArgs();
        // args[0] is the executable; an existing file in args[1] skips the hash store and the
        // download.
        if (args.Length > 1 && !string.IsNullOrEmpty(args[1]) && new FileInfo(args[1]).Exists)
        {
            dataModel.InitInstall(args[1]);
        }
        else
        {
            RegHashStore.Store();
            // InitDownload uses the client, so the client must be created first.
            dataModel.InitWebClient();
            dataModel.InitDownload();
        }
        DataContext = dataModel;
    }
}
