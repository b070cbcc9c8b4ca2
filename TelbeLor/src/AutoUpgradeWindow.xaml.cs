/*
 * Upgrade prompt that can also download and launch an installer. The window starts as a prompt
 * whose buttons skip the version, postpone the reminder, or run an already present upgrade.exe.
 * Skip and Later write back to the upgrade status stored under the config path. StartDownload
 * switches the window into progress mode and streams the package into upgrade.temp. The download
 * callbacks marshal UI updates onto the window's dispatcher. On completion the temp file replaces
 * upgrade.exe and the Stop button becomes the Install action. Closing the window stops any running
 * download.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System;
using TelbeLor.youtube;
using System.Diagnostics;
using System.IO;

namespace TelbeLor
{
    /// <summary>
    /// Interaction logic for AutoUpgradeWindow.xaml
    /// </summary>
    public partial class AutoUpgradeWindow:ToolWindow
    {
        /// <summary>
        /// Holds the active download, if any; StartDownload replaces it and Window_Closed stops it.
        /// </summary>
        DownloadFile downloader;

        public AutoUpgradeWindow()
        {
            InitializeComponent();
            Loaded += Window_Loaded;
            Closed += Window_Closed;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SkipBtn.Click += Skip_Click;
            LaterBtn.Click += Later_Click;
            InstallBtn.Click += Install_Click;
            StopBtn.Click += Stop_Click;
        }

        void Window_Closed(object sender, EventArgs e)
        {
            if (downloader != null)
            {
                downloader.Stop();
            }
        }

        void Skip_Click(object sender, RoutedEventArgs e)
        {
            Upgrade.UpgradeStatus tmpStatus = Upgrade.UpgradeHelper.GetUpgradeStatus(General.GetConfigPath());
            if (tmpStatus != null)
            {
                // Storing the advertised LastVersion as SkipVersion marks that release as
                // declined; if no status can be read, the window only closes.
                tmpStatus.SkipVersion = tmpStatus.LastVersion;
                Upgrade.UpgradeHelper.SaveUpgradeStatus(General.GetConfigPath(), tmpStatus);
            }
            Close();
        }

        void Later_Click(object sender, RoutedEventArgs e)
        {
            Upgrade.UpgradeStatus tmpStatus = Upgrade.UpgradeHelper.GetUpgradeStatus(General.GetConfigPath());
            if (tmpStatus != null)
            {
                // Recording the current time as TipTime postpones the next upgrade reminder
                // relative to now.
                tmpStatus.TipTime = DateTime.Now;
                Upgrade.UpgradeHelper.SaveUpgradeStatus(General.GetConfigPath(), tmpStatus);
            }
            Close();
        }

        void Install_Click(object sender, RoutedEventArgs e)
        {
            string tmpUpgradeFileName = String.Format("{0}upgrade.exe", General.GetConfigPath());
            // If upgrade.exe has not been downloaded yet, the click does nothing and the
            // application keeps running.
            if (!File.Exists(tmpUpgradeFileName))
            {
                return;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = tmpUpgradeFileName;
            startInfo.RedirectStandardInput = false;
            startInfo.RedirectStandardOutput = false;
            startInfo.RedirectStandardError = false;
            startInfo.UseShellExecute = false;
            Process process = new Process();
            process.StartInfo = startInfo;
            process.Start();

            // The application shuts down right after starting the installer, so the installer can
            // replace the running program's files.
            Application.Current.Shutdown();
        }

        void Stop_Click(object sender, RoutedEventArgs e)
        {
            // The button reads "Stop" while a download runs, and closing then also stops the
            // download through Window_Closed; any other caption, such as the localized install or
            // download text set later, routes to Install_Click.
            if (StopBtn.Content.Equals("Stop"))
            {
                Close();
            }
            else
            {
                Install_Click(sender, e);
            }
        }

        public void InitInstallStatus()
        {
            Upgrade.UpgradeStatus tmpUpgradeStatus = Upgrade.UpgradeHelper.GetUpgradeStatus(General.GetConfigPath());
            if (tmpUpgradeStatus != null)
            {
                // System.Version parses the stored string and throws on a malformed value; only
                // Major and Minor are shown, so "3.1.2" is displayed as 3.1.
                Version tmpVersion = new Version(tmpUpgradeStatus.LastVersion);
                InfoText.Text = String.Format("5KPlayer has been updated to {0}.{1}. \r\n\r\nClick \"Install\" to install the lastest version!", tmpVersion.Major, tmpVersion.Minor);
            }
        }

        public void StartDownload()
        {
            // Hides the prompt controls and shows the progress controls before the status is read,
            // so the window is in download mode even if the method returns early.
            InfoText.Visibility = System.Windows.Visibility.Collapsed;
            DownloadingText.Visibility = System.Windows.Visibility.Visible;
            ProgressText.Visibility = System.Windows.Visibility.Visible;
            DownloadProgressBar.Visibility = System.Windows.Visibility.Visible;
            StopBtn.Visibility = System.Windows.Visibility.Visible;
            SkipBtn.Visibility = System.Windows.Visibility.Collapsed;
            InstallBtn.Visibility = System.Windows.Visibility.Collapsed;
            LaterBtn.Visibility = System.Windows.Visibility.Collapsed;

            Upgrade.UpgradeStatus tmpStatus = Upgrade.UpgradeHelper.GetUpgradeStatus(General.GetConfigPath());
            if (tmpStatus == null)
            {
                return;
            }

            // Any earlier download is stopped and released before a new one starts, so only one
            // downloader ever writes upgrade.temp.
            if (downloader != null)
            {
                downloader.Stop();
                downloader = null;
            }
            downloader = new DownloadFile();
            downloader.DownloadErrorEvent += downloader_DownloadErrorEvent;
            downloader.DownloadFinishEvent += downloader_DownloadFinishEvent;
            downloader.DownloadProgressEvent += downloader_DownloadProgressEvent;

            downloader.StartDownloadFile(String.Format("{0}upgrade.temp", General.GetConfigPath()), tmpStatus.UpgradePack);
        }

        void downloader_DownloadProgressEvent(object sender, DownloadFile.DownloadProgressEventArgs e)
        {
            // Percent done as a double: 512 of 2048 bytes gives 512 * 100 / 2048 = 25.
            double tmpProgress = (double)e.DownloadSize * 100 / (double)e.FileSize;

            // BeginInvoke queues the control updates onto the window's dispatcher thread; the
            // percentage is computed before the call and captured by the lambda.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                DownloadProgressBar.Value = tmpProgress;
                ProgressText.Text = String.Format("{0} of {1}", PublicStaticParams.GetDeciSizeFormat((Double)e.DownloadSize, 1), PublicStaticParams.GetDeciSizeFormat((Double)e.FileSize, 1));
            }));

        }

        void downloader_DownloadFinishEvent(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                string downloadFileName = String.Format("{0}upgrade.temp", General.GetConfigPath());
                string installFileName = String.Format("{0}upgrade.exe", General.GetConfigPath());
                FileInfo tmpFileInfo = new FileInfo(downloadFileName);

                DownloadFile tmpDownloader = sender as DownloadFile;
                // A download ended by the user is treated as cancelled: the partial temp file is
                // deleted and the button is relabelled for a fresh download.
                if (tmpDownloader.GetUserStopFlag())
                {
                    DownloadProgressBar.Value = 0;
                    StopBtn.Content = PublicStaticParams.FindSourceValue("Download_Text");
                    SkipBtn.Visibility = System.Windows.Visibility.Collapsed;
                    InstallBtn.Visibility = System.Windows.Visibility.Collapsed;
                    LaterBtn.Visibility = System.Windows.Visibility.Collapsed;

                    tmpFileInfo.Delete();
                    return;
                }

                //Move the Upgrade File
                try
                {
                    // The old installer is deleted first because FileInfo.MoveTo does not
                    // overwrite an existing target; any failure in the delete or move is
                    // swallowed.
                    FileInfo tmpInstallFileInfo = new FileInfo(installFileName);
                    if (tmpInstallFileInfo.Exists)
                    {
                        tmpInstallFileInfo.Delete();
                    }

                    tmpFileInfo.MoveTo(installFileName);
                }
                catch (Exception)
                {
                }

                DownloadingText.Visibility = System.Windows.Visibility.Collapsed;
                // Relabelling the button makes its next click go through Stop_Click to
                // Install_Click, and Activate brings the window forward once the download is
                // ready.
                StopBtn.Content = PublicStaticParams.FindSourceValue("Install_Text");
                Activate();
            }));
        }

        void downloader_DownloadErrorEvent(object sender, EventArgs e)
        {
            
        }
    }
}
