using System.Collections.Generic;
using System.Windows;
using TelbeLor.youtube;

namespace TelbeLor.style
{
    /// <summary>
    /// The format picker of a download item. It lists VideoItemList, or AudioItemList when the
    /// page has no video, in list order, so lv.SelectedIndex is the position in that list. The
    /// caller's current choice (DefaultIndex, or DefaultAudioItem for audio only) starts
    /// selected; OK closes with DialogResult true.
    /// </summary>
    public partial class WebVideoWindow : ToolWindow
    {
        public List<VideoItem> VideoItemList;
        public List<AudioItem> AudioItemList;
        public int DefaultIndex = -1;
        public AudioItem DefaultAudioItem;

        public WebVideoWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (VideoItemList != null && VideoItemList.Count > 0)
            {
                foreach (VideoItem item in VideoItemList)
                {
                    string resolution = (item.Width > 0 && item.Height > 0) ? string.Format("{0}x{1}", item.Width, item.Height) : "N/A";
                    lv.Items.Add(string.Format("{0}  [{1}]  {2}  ({3})", resolution, item.Ext.ToUpper(), GetSize(item.Size), item.Format));
                }
                lv.SelectedIndex = DefaultIndex;
            }
            else if (AudioItemList != null && AudioItemList.Count > 0)
            {
                foreach (AudioItem item in AudioItemList)
                {
                    string bitrate = item.Abr > 0 ? string.Format("{0}kbps", item.Abr) : "N/A";
                    lv.Items.Add(string.Format("{0}  [{1}]  {2}  ({3})", bitrate, item.Ext.ToUpper(), GetSize(item.Size), item.Format));
                }
                lv.SelectedIndex = AudioItemList.IndexOf(DefaultAudioItem);
            }
        }

        private static string GetSize(int size)
        {
            return size > 0 ? PublicStaticParams.GetSizeFormat(size) : "N/A";
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (lv.SelectedIndex >= 0)
            {
                DialogResult = true;
            }
        }

        private void lv_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (lv.SelectedIndex >= 0)
            {
                DialogResult = true;
            }
        }
    }
}
