/*
 * Shows one media file as a thumbnail tile with its screenshot or a placeholder, its favorite
 * mark, its name without extension, and a size and duration line. Setting mediaFileInfo queues
 * Init on the dispatcher, and Init also sets the media's Viewer to this tile. Clicking the
 * favorite image switches Favorite between 0 and 1, restyles the image and passes the media to
 * ItemFavoriteClick.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using NewPlaylist;

namespace TelbeLor.style
{
    /// <summary>
    /// ListItemThumb.xaml 的交互逻辑
    /// </summary>
    public partial class ListItemThumb : UserControl
    {
        public static readonly DependencyProperty MediaFileInfoProperty = DependencyProperty.Register("mediaFileInfo", typeof(MediaFileInfo), typeof(ListItemThumb), new FrameworkPropertyMetadata(OnMediaFileInfoChange));

        public MediaFileInfo mediaFileInfo
        {
            get
            {
                return (MediaFileInfo)GetValue(MediaFileInfoProperty);
            }
            set
            {
                SetValue(MediaFileInfoProperty, value);
            }
        }
        /// <summary>
        /// 收藏按钮事件
        /// </summary>
        /// <param name="mediaFile"></param>
        public delegate void ItemFavoriteClickEvent(MediaFileInfo mediaFile);
        public ItemFavoriteClickEvent ItemFavoriteClick;

        private static void OnMediaFileInfoChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender != null && sender is ListItemThumb)
            {
                ListItemThumb infoEl = sender as ListItemThumb;
                // Init is queued rather than called and reads the property when it runs, so
                // several quick assignments each run Init on the latest value.
                infoEl.Dispatcher.BeginInvoke((Action)delegate()
                {
                    infoEl.Init();
                });
            }
        }
        public void Init()
        {
            if (mediaFileInfo == null)
                return;
            mediaFileInfo.Viewer = this;
            if (mediaFileInfo.Screenshot != null)
            {
                lock (mediaFileInfo.ObjectLock)
                {
                    ShotImage.Source = PublicStaticParams.GetImageSource(mediaFileInfo.Screenshot);
                }
            }
            else
            {
                ShotImage.Source = (mediaFileInfo.Type == MediaFileType.Video) ?
                    new System.Windows.Media.Imaging.BitmapImage(new Uri("../res/videoshot.png", UriKind.RelativeOrAbsolute)) :
                    new System.Windows.Media.Imaging.BitmapImage(new Uri("../res/musicshot.png", UriKind.RelativeOrAbsolute));
                // The black background is set only on the placeholder path.
                ImageGrid.Background = System.Windows.Media.Brushes.Black;
            }
            // Any positive Favorite counts as on; zero or negative counts as off.
            FavoriteImage.Style = (mediaFileInfo.Favorite > 0) ? (Style)FindResource("Favorite_On") : (Style)FindResource("Favorite_Nor");
            NameLabel.Text = System.IO.Path.GetFileNameWithoutExtension(mediaFileInfo.Path);
            // Example: a duration of 3,725,000 ms shows as "01:02:05" after the size text.
            InfoLabel.Text = string.Format("{0} {1}", PublicStaticParams.GetSizeFormat(mediaFileInfo.FileSize), TimeSpan.FromMilliseconds(mediaFileInfo.Duration).ToString().Substring(0, 8));
        }
        public ListItemThumb()
        {
            InitializeComponent();


            FavoriteImage.MouseDown += FavoriteImage_MouseDown;
        }
        void FavoriteImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The value is switched before the style and the callback, so the handler sees the new
            // state: a positive value becomes 0, anything else becomes 1.
            mediaFileInfo.Favorite = (mediaFileInfo.Favorite > 0) ? 0 : 1;
            FavoriteImage.Style = (mediaFileInfo.Favorite > 0) ? (Style)FindResource("Favorite_On") : (Style)FindResource("Favorite_Nor");
            if (ItemFavoriteClick != null)
            {
                ItemFavoriteClick(mediaFileInfo);
            }
        }
    }
}
