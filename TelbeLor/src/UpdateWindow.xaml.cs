/*
 * Shows the result of an update check in a small window. Loading the window, or pressing the
 * recheck button, subscribes to the shared upgrade helper's CheckUpgrade event and starts a check.
 * The helper's answer arrives in OnClickUpgrade, which compares the latest version with the
 * running executable's version, fills InfoText and InfoList and switches which buttons are
 * visible. Closing the window unsubscribes it. The download button only closes the window and
 * invokes Download_Click, leaving the download itself to whoever set that delegate.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Upgrade;

namespace TelbeLor
{
    /// <summary>
    /// UpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateWindow : UpdateToolWindow
    {    
        public delegate void DownloadButtonEvent();
        /// <summary>
        /// Set by the owner, and invoked after the window has already closed. When it is null,
        /// pressing download only closes the window.
        /// </summary>
        public  DownloadButtonEvent Download_Click;
        
        public UpdateWindow()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Window_Loaded);
            DownloadBtn.Click += new RoutedEventHandler(DownloadBtn_Click);
            CloseBtn.Click += new RoutedEventHandler(CloseBtn_Click);
            ReCheckBtn.Click += new RoutedEventHandler(ReCheckBtn_Click);
            this.Closed += new EventHandler(Window_Closed);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CheckForUpdate();
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // The helper is shared, so a closed window must leave its event.
            UpgradeHelper.GetUpgradeHelper().CheckUpgrade -= OnClickUpgrade;
        }
        private void CheckForUpdate()
        {
            UpgradeHelper update = UpgradeHelper.GetUpgradeHelper();
            // Removing before adding keeps this window subscribed once, so a recheck does not make
            // each result run twice.
            update.CheckUpgrade -= OnClickUpgrade;
            update.CheckUpgrade += OnClickUpgrade;
            update.CheckUpgradeByUser(General.GetConfigPath(), PublicStaticParams.SoftUpdateUrl);
            // This is set after the check starts, but OnClickUpgrade queues its work with
            // BeginInvoke. So a result, even one raised during the call above, is shown after this
            // text and replaces it.
            InfoText.Text = PublicStaticParams.FindSourceValue("Check_Text_3");
        }
        private void DownloadBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
            if (Download_Click != null)
                Download_Click();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void ReCheckBtn_Click(object sender, RoutedEventArgs e)
        {
            CheckForUpdate();
            // Hidden while the check runs; the failure branch of OnClickUpgrade shows it again.
            ReCheckBtn.Visibility = Visibility.Collapsed;
        }

        private void OnClickUpgrade(object sender, UpgradeStatus us)
        {
                // The UI is touched only inside this queued action on the window's dispatcher,
                // whichever thread raises the event.
                Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        // A missing status or a blank LastVersion counts as a failed check. Close
                        // and recheck become available, and no versions are compared.
                        if (us == null || (us != null && string.IsNullOrWhiteSpace(us.LastVersion)))
                        {
                            InfoText.Text = PublicStaticParams.FindSourceValue("Check_Update_Failed_Text");
                            CloseBtn.Visibility = Visibility.Visible;
                            ReCheckBtn.Visibility = Visibility.Visible;
                                                       
                            return;
                        }
                        string _exePath = Process.GetCurrentProcess().MainModule.FileName;
                        Version _last = new Version(us.LastVersion);
                        Version _current = new Version(UpgradeConfig.GetExeVersion(_exePath));
                        if (_current < _last)
                        {
                            InfoText.Text = PublicStaticParams.FindSourceValue("Check_Update_A_Text");
                            // Only Major.Minor of each version is shown, so 1.10.2 and 1.10.0 look
                            // the same.
                            this.InfoList.Items.Add(string.Format(PublicStaticParams.FindSourceValue("Check_Text_1"),
                                                                   string.Format("{0}.{1}", _last.Major, _last.Minor), string.Format("{0}.{1}", _current.Major, _current.Minor)));

                            this.InfoList.Items.Add("");
                            this.CloseBtn.Visibility = Visibility.Collapsed;
                            this.DownloadBtn.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            InfoText.Text = string.Format("{0} {1}    {2} {3}", PublicStaticParams.FindSourceValue("Latest_Version_Text"),
                           string.Format("{0}.{1}", _last.Major, _last.Minor),PublicStaticParams.FindSourceValue("Current_Version_Text"), UpgradeConfig.GetMajorExeVersion(_exePath));

                            this.InfoList.Items.Add(PublicStaticParams.FindSourceValue("Check_Text_2"));
                            this.InfoList.Items.Add("");
                            this.CloseBtn.Visibility = Visibility.Visible;
                            this.DownloadBtn.Visibility = Visibility.Collapsed;
                        }
                        // A non-blank UpgradeLog only enables this section. The entries themselves
                        // are read by GetUpgradeLog from the config path, not from us.
                        if (!string.IsNullOrWhiteSpace(us.UpgradeLog))
                        {
                            UpgradeLog upgradelog = UpgradeHelper.GetUpgradeLog(General.GetConfigPath());                            
                            if (upgradelog != null)
                            {                                
                                this.InfoList.Items.Add(PublicStaticParams.FindSourceValue("Update_Log_Text"));
                                DisplayLogs(upgradelog);
                            }
                        }
                    }));              
        }
             
        private void DisplayLogs(UpgradeLog upgradeLog)
        {
            SettingConfigXml config=SettingConfigXml.GetInstance();
            if (config == null)
                return;
            System.Collections.Generic.List<UpgradeItem> list = null;
            // English and Japanese each pick their own log list from the same UpgradeLog.
            switch (config.LanguageIndex)
            { 
                case (int)TelbeLor.Language.English:                
                    list = upgradeLog.Logs;
                    break;
                case (int)TelbeLor.Language.Japanese:
                    list = upgradeLog.Logs_jp;
                    break;               
            }
            
            foreach (UpgradeItem item in list)
            {
                // Each release gives one header line, its version followed by its date in
                // parentheses, then one styled row per description line.
                InfoList.Items.Add(string.Format("{0}{1}", item.Version, item.Date.ToString("  (yyyy-MM-dd)")));
                foreach (string it in item.Descriptions)
                {
                    ListViewItem _lvi = new ListViewItem();
                    _lvi.Style = (System.Windows.Style)this.FindResource("Update_ListViewItem_Style2");
                    _lvi.Content = it;
                    InfoList.Items.Add(_lvi);                                   
                }
            }
        }
    }
}
