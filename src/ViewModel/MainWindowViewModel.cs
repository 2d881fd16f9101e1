/*
 * Holds the state the installer window binds to and drives two install paths: download the MSI to
 * the temp folder and then install it, or install an existing file directly. InitWebClient must
 * run before InitDownload, because it creates the client and wires the progress and completion
 * handlers; a finished download feeds InitInstall. InitInstall runs a silent MSI install on the
 * thread pool and ends the process whatever the outcome, as a failed or cancelled download does.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;
using System.Diagnostics;
using System.Threading.Tasks;

namespace WebInstaller.ViewModel;

internal class MainWindowViewModel : INotifyPropertyChanged
{
    private WebClient client;
    private string msiPath;
    private string downloadUrl;
    private const string msiFileName = "ClearVPNInstaller.msi";
    private int currentProgress;
    public int CurrentProgress
    {
        get => currentProgress;
        private set
        {
            // Raises PropertyChanged only when the value changes, unlike StatusText and
            // IsIndefinite, which notify on every set.
            if (currentProgress != value)
            {
                currentProgress = value;
                OnPropertyChanged(nameof(CurrentProgress));
            }
        }
    }
    private bool visibleProgress;
    public bool VisibleProgress
    {
        get => visibleProgress;
        private set
        {
            if (visibleProgress != value)
            {
                visibleProgress = value;
                OnPropertyChanged(nameof(VisibleProgress));
            }
        }
    }

    public MainWindowViewModel()
    {
        // Path.GetTempPath ends with a separator, so plain concatenation gives a full path; the
        // fixed name means each run writes the same file.
        msiPath = $"{Path.GetTempPath()}{msiFileName}";
        downloadUrl = $"https://installer.example/downloads/windows/{msiFileName}";
        IsIndefinite = false;
    }

    public void InitWebClient()
    {
        client = new WebClient();
        client.DownloadProgressChanged += (s, e) =>
        {
            // ProgressPercentage runs from 0 to 100 and drives both the bar and the text, so 42
            // shows as 42%.
            CurrentProgress = e.ProgressPercentage;
            StatusText = $"Downloading ClearVPN...{e.ProgressPercentage}%";
        };

        client.DownloadFileCompleted += (s, e) =>
        {
            // Failure or cancellation shows a warning and ends the process at once, so the install
            // step is never reached.
            if (e.Error != null || e.Cancelled)
            {
                MessageBox.Show("ClearVPN installation error occured.\nDownload latest version or try again later.",
                "ClearVPN Installation Error",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
                Process.GetCurrentProcess().Kill();
                return;
            }
            InitInstall(msiPath);
        };
    }

    public void InitInstall(string path)
    {
        VisibleProgress = true;
        // Installation reports no percentage, so the bar switches to indeterminate mode.
        IsIndefinite = true;
        StatusText = "Installing...";

        Task.Run(() =>
        {
            bool complete = MsiInstaller.Install(path);
            if (complete)
            {
                StatusText = "Installed";
                Process.Start("clearvpn://");
            }
            else
            {
                MessageBox.Show("ClearVPN installation error occured.\nTry to uninstall previous version.",
                "ClearVPN Installation Error",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
            }
            VisibleProgress = false;

            // The process ends after both success and failure, so the window never returns to an
            // idle state.
            Process.GetCurrentProcess().Kill();
        });
    }

    public void InitDownload()
    {
        if (!string.IsNullOrEmpty(downloadUrl))
        {
            VisibleProgress = true;
            client.DownloadFileAsync(new Uri(downloadUrl), msiPath);
        }
        else
        {
            MessageBox.Show("ClearVPN installation error occured.\nDownload latest version or try again later.",
            "ClearVPN Installation Error",
            MessageBoxButton.OK,
            MessageBoxImage.Warning);
            Process.GetCurrentProcess().Kill();
        }
    }

    private string statusText;
    public string StatusText
    {
        get => statusText;
        set
        {
            statusText = value;
            OnPropertyChanged(nameof(StatusText));
        }
    }

    private bool isIndefinite;
    public bool IsIndefinite
    {
        get => isIndefinite;
        set
        {
            isIndefinite = value;
            OnPropertyChanged(nameof(IsIndefinite));
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
