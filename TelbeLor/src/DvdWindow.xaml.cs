/*
 * Lists optical drives that hold ready media so one can be chosen, and closes with a true or false
 * DialogResult; another button opens a recommendation link.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using LogHelperNameSpace;

namespace TelbeLor
{
    /// <summary>
    /// DvdWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DvdWindow : ToolWindow
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public DvdWindow()
        {
            InitializeComponent();
        }

        #region Events

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            dvdCombox.Items.Clear();
            // Clearing first keeps a repeated Loaded from listing drives twice.
            GetDvdItems();
        }

        private void GetDvdItems()
        {
            try
            {
                DriveInfo[] drives = DriveInfo.GetDrives();
                foreach (DriveInfo drive in drives)
                {
                    // The && tests IsReady before VolumeLabel is read, because reading the label
                    // of a drive with no media throws.
                    if ((drive.DriveType == DriveType.CDRom) && drive.IsReady) //CD-ROM
                    {
                        // Each entry is the drive root followed by its label.
                        dvdCombox.Items.Add(string.Format("{0}{1}", drive.Name, drive.VolumeLabel));
                    }
                }
            }
            catch (Exception ex) { }

            // After an error the list may be partial or empty; the first entry is selected only
            // when one exists.
            if (dvdCombox.Items.Count > 0)
            {
                dvdCombox.SelectedIndex = 0;
            }
        }

        private void ApplyButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closes the dialog with a false result.
            DialogResult = false;
        }

        private void ApplyButton_Copy_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closes the dialog with a true result.
            DialogResult = true;
        }

        #endregion

        private void DownloadButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url3") + PublicStaticParams.UrlTrack_Dvd_Recommend);
        }
    }
}
