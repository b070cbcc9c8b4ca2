/*
 * Shows one media file as a list row: a screenshot or a placeholder picked by type, a type icon,
 * the file name, extension and folder, and a codec, size and duration line. Setting mediaFileInfo
 * runs OnMediaFileInfoChange, then MediaFileInfoChange, then InitInfo, which fills the row and, if
 * a conversion of that file is already in the shared convert list, follows its progress. The
 * convert menu either extracts audio on a worker thread through ConvertMusic, or starts the
 * external converter, or opens a web page. The worker reports progress through
 * ConvertPositionChange and completion through ConvertToMusicFinish, both on the UI thread.
 */
using NewPlaylist;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using NewPlaylist;

namespace TelbeLor.style
{
    /// <summary>
    /// ListItemInfo.xaml 的交互逻辑
    /// </summary>
    public partial class ListItemInfo : UserControl
    {
        /// <summary>
        /// Registered under the name "mediaFileInfo" with a change callback, so every new value,
        /// whether set through the wrapper or a binding, repaints the row through InitInfo.
        /// </summary>
        public static readonly DependencyProperty MediaFileInfoProperty = DependencyProperty.Register("mediaFileInfo", typeof(MediaFileInfo), typeof(ListItemInfo), new FrameworkPropertyMetadata(OnMediaFileInfoChange));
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
        /// 结束转换Music
        /// </summary>
        /// <param name="media"></param>
        /// <param name="outputPath"></param>
        /// <param name="source">转换音乐的来源</param>
        public delegate void ConvertToMusicFinishEvent(MediaFileInfo media, string outputPath, string source);
        /// <summary>
        /// A public delegate field, not an event. It is invoked on the UI thread after an audio
        /// extraction ends, with the media, the output path and the Source value read when the
        /// extraction began.
        /// </summary>
        public ConvertToMusicFinishEvent ConvertToMusicFinish;
        public ListItemInfo()
        {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Parent != null)
            {
                // Only a PlayerWrapPanel parent gives the row the fixed list height and a width
                // bound one-way to the panel's Width. Under any other parent the size is left
                // alone.
                PlayerWrapPanel parent = Parent as PlayerWrapPanel;
                if (parent != null)
                {
                    Height = PublicStaticParams.ListStyleListHeight;
                    SetBinding(WidthProperty, new System.Windows.Data.Binding("Width")
                    {
                        Source = parent,
                        Mode = System.Windows.Data.BindingMode.OneWay
                    });
                }
            }
            // Fades the row in from transparent to opaque over 0.2 s each time Loaded fires.
            DoubleAnimation animation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0.2)));
            BeginAnimation(OpacityProperty, animation);

            ConverButton.ContextMenu = null;
            // Loaded can fire again when the control re-enters the tree. Detaching before
            // attaching keeps a single subscription, so a click runs each handler once.
            WhereBrowseImage.MouseDown -= WhereBrowseImage_MouseDown;
            WhereBrowseImage.MouseDown += WhereBrowseImage_MouseDown;
            VideoConverterButton.Click -= VideoConverterButton_Click;
            VideoConverterButton.Click += VideoConverterButton_Click;
        }

        private static void OnMediaFileInfoChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The static callback only gets the owner object. Forwarding to the virtual instance
            // method lets a subclass change how a new value is handled.
            if (sender != null && sender is ListItemInfo)
            {
                ListItemInfo infoEl = sender as ListItemInfo;
                infoEl.MediaFileInfoChange(e);
            }
        }
        protected virtual void MediaFileInfoChange(DependencyPropertyChangedEventArgs e)
        {
            // A null new value, such as a cleared property, leaves the previous visuals in place.
            if (e.NewValue != null && e.NewValue is MediaFileInfo)
            {
                this.InitInfo(e.NewValue as MediaFileInfo);
            }
        }
        private void InitInfo(MediaFileInfo mediaFile)
        {
            if (mediaFile == null)
                return;
            // The screenshot is turned into an image source while holding the media's ObjectLock,
            // so this step never runs at the same time as other code that holds that lock.
            if (mediaFile.Screenshot != null)
            {
                lock (mediaFile.ObjectLock)
                {
                    ShotImage.Source = PublicStaticParams.GetImageSource(mediaFile.Screenshot);
                }
            }
            else
            {
                ShotImage.Source = (mediaFile.Type == MediaFileType.Video) ?
                    new System.Windows.Media.Imaging.BitmapImage(new Uri("../res/videoshot.png", UriKind.RelativeOrAbsolute)) :
                    new System.Windows.Media.Imaging.BitmapImage(new Uri("../res/musicshot.png", UriKind.RelativeOrAbsolute));
            }
            // This first choice of the convert button's visibility is decided again below,
            // depending on whether a conversion is in progress.
            ConverButton.Visibility = (mediaFile.Type == MediaFileType.Video) ?
                Visibility.Visible : Visibility.Collapsed;
            IconImage.Source = (mediaFile.Type == MediaFileType.Video) ?
                new System.Windows.Media.Imaging.BitmapImage(new Uri("../res/movies-light.png", UriKind.RelativeOrAbsolute)) :
                    new System.Windows.Media.Imaging.BitmapImage(new Uri("../res/music-light.png", UriKind.RelativeOrAbsolute));
            TitleLabel.Text = System.IO.Path.GetFileName(mediaFileInfo.Path);
            // AirGrid shows only when the app runs as the sender player, and is hidden again just
            // below when CheckAirSenderFile accepts the path.
            AirGrid.Visibility = PublicStaticParams.IsSenderPlayer ? Visibility.Visible : Visibility.Collapsed;

            //判断此视频文件是否为可以获取可以被转换播放的文件类型
            if (PublicStaticParams.CheckAirSenderFile(mediaFileInfo.Path))
            {
                AirplaySupportGrid.Visibility = Visibility.Collapsed;
                AirGrid.Visibility = Visibility.Collapsed;
            }
            TypeButton.Content = System.IO.Path.GetExtension(mediaFileInfo.Path);

            // Row 2 shrinks to a 10-pixel spacer when the support grid is collapsed and otherwise
            // sizes to its content.
            infoGrid.RowDefinitions[2].Height = (AirplaySupportGrid.Visibility == Visibility.Collapsed) ?
                new GridLength(10) : GridLength.Auto;
            // If this media is already being converted, the row follows that conversion's progress
            // and shows the progress bar instead of the convert button.
            ConvertMusic convertMusic = PublicStaticParams.CheckMediaFileInfoInConvertMusicList(mediaFileInfo);
            if (convertMusic != null)
            {
                convertMusic.ConvertPosition += ConvertPositionChange;
                ConverProgressBar.Visibility = Visibility.Visible;
                ConverButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                ConverProgressBar.Visibility = Visibility.Collapsed;
                ConverButton.Visibility = (mediaFile.Type == MediaFileType.Video) ?
                    Visibility.Visible : Visibility.Collapsed;
            }
            // The detail line for video is "CODEC, W×H, duration". The size is left out when there
            // are no video streams or a dimension is zero. For other types it is the first audio
            // stream's codec and the duration. With neither, the text is not changed.
            if (mediaFile.Type == MediaFileType.Video)
            {
                string dimension = "N/A";
                string codec = "N/A";

                if (mediaFile.VideoStreams != null && mediaFile.VideoStreams.Count > 0)
                {
                    if (mediaFile.VideoStreams[0].Width > 0 && mediaFile.VideoStreams[0].Height > 0)
                    {
                        // Example: a first stream of 1920 by 1080 gives "1920×1080".
                        dimension = string.Format("{0}×{1}", mediaFile.VideoStreams[0].Width, mediaFileInfo.VideoStreams[0].Height);
                    }

                    codec = mediaFileInfo.VideoStreams[0].Codec.ToUpper();
                }

                if (dimension.Equals("N/A"))
                {
                    // Substring(0, 8) keeps hh:mm:ss and drops fractions: 90,500 ms gives
                    // "00:01:30.5000000", which becomes "00:01:30".
                    DetailLabel.Text = string.Format("{0}, {1}",
                        codec,
                        TimeSpan.FromMilliseconds(mediaFile.Duration).ToString().Substring(0, 8));
                }
                else
                {
                    DetailLabel.Text = string.Format("{0}, {1}, {2}",
                        codec,
                        dimension,
                        TimeSpan.FromMilliseconds(mediaFile.Duration).ToString().Substring(0, 8));
                }

            }
            else if (mediaFile.AudioStreams != null && mediaFile.AudioStreams.Count > 0)
            {
                DetailLabel.Text = string.Format("{0}, {1}",
                mediaFile.AudioStreams[0].Codec.ToUpper(),
                TimeSpan.FromMilliseconds(mediaFile.Duration).ToString().Substring(0, 8));
            }
            WhereLabel.Text = System.IO.Path.GetDirectoryName(mediaFileInfo.Path);
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Each time, before the menu opens, its Resources are replaced with the application's
            // first merged dictionary.
            ConvertMenu.Resources = System.Windows.Application.Current.Resources.MergedDictionaries[0];
            ConvertMenu.IsOpen = true;
        }

        private void Convert_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                // The menu items are told apart by the TabIndex set on each: 0 extracts MP3, 1
                // extracts AAC, 2 starts the HD conversion, and any other value does nothing.
                switch (menuItem.TabIndex)
                {
                    case 0:
                        ConvertVideoToMusic("mp3");
                        break;
                    case 1:
                        ConvertVideoToMusic("aac");
                        break;
                    case 2:
                        // Without the converter installed, the page from resource "Player_Url3"
                        // opens with a tracking suffix. A media with a Url gets the YouTube
                        // suffix, and otherwise the suffix depends on whether the support grid is
                        // shown.
                        if (PublicStaticParams.ConverterHasInstalled)
                        {
                            PublicStaticParams.GaltelorHDConverterStart(this.mediaFileInfo.Path, PublicStaticParams.HdProfileId);
                        }
                        else
                        {
                            if (mediaFileInfo != null && !string.IsNullOrWhiteSpace(mediaFileInfo.Url))
                            {
                                PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url3") + PublicStaticParams.UrlTrack_Youtube);
                            }
                            else
                            {
                                if (AirplaySupportGrid.Visibility == Visibility.Visible)
                                {
                                    PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url3") + PublicStaticParams.UrlTrack_Airplay_Not_Support);
                                }
                                else
                                {
                                    PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url3") + PublicStaticParams.UrlTrack_Airplay_Supported);
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        private void VideoConverterButton_Click(object sender, RoutedEventArgs e)
        {
            // Same choice as menu item 2, but the installed converter gets the Airplay profile and
            // the fallback page has its own suffix.
            if (PublicStaticParams.ConverterHasInstalled)
            {
                PublicStaticParams.GaltelorHDConverterStart(this.mediaFileInfo.Path, PublicStaticParams.AirplayProfileId);
            }
            else
            {
                PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url3") + PublicStaticParams.UrlTrack_Airplay_Not_Support_AF);
            }
        }

        private void WhereBrowseImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Explorer opens with the file selected, only while the file still exists. Any
                // exception from starting it is logged and not rethrown.
                if (this.mediaFileInfo != null && System.IO.File.Exists(this.mediaFileInfo.Path))
                {
                    // Quoting the path keeps names with spaces or commas as one argument to
                    // /select.
                    System.Diagnostics.Process.Start("explorer", string.Format("/select,\"{0}\"", this.mediaFileInfo.Path));
                }
            }
            catch (Exception ex)
            {
                LogHelperNameSpace.LogHelper.WriteLog(string.Format("Error in function WhereBrowseImage_MouseDown, {0}", ex.Message));
            }
        }

        /// <summary>
        /// 视频转换音频
        /// </summary>
        /// <param name="type"></param>
        private void ConvertVideoToMusic(string type)
        {
            if (mediaFileInfo == null)
                return;
            string name = System.IO.Path.GetFileNameWithoutExtension(mediaFileInfo.Path);
            // Example: ConvertAudioPath "D:\Music", input "C:\v\clip.mp4" and type "mp3" give
            // "D:\Music\clip.mp3".
            string audioOutput = string.Format("{0}\\{1}.{2}", SettingConfigXml.GetInstance().ConvertAudioPath,
                                                                name,
                                                                type);

            // Path and Source are copied here because the worker thread may not read the
            // dependency property; GetValue checks that it runs on the owning thread.
            string audioInput = mediaFileInfo.Path;
            string source = mediaFileInfo.Source;

            // A new Thread is a foreground thread by default, so a running extraction keeps the
            // process alive.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
                {
                    ConvertThread(audioInput, audioOutput, source, type);
                }
                );
            thread.Start();

            //统计
            ConverterType convertType = (ConverterType)Enum.Parse(typeof(ConverterType), type, true);
            if (string.Compare(mediaFileInfo.Source, "local") == 0)
            {
                Statistics.Instance.ConvertLocal(convertType);
            }
            else
            {
                Statistics.Instance.ConvertYouTube(convertType);
            }

        }

        void ConvertThread(string audioInput, string audioOutput, string source, string type)
        {
            ConvertMusic convertMusic = new ConvertMusic();
            convertMusic.ConvertPosition += ConvertPositionChange;
            convertMusic.UserData = this;
            // Adding the converter to the shared list lets a row built later by InitInfo for the
            // same media find it and follow its progress. It is taken off the list once Start
            // returns.
            PublicStaticParams.AddToConvertMusicList(convertMusic);
            convertMusic.Start(audioInput, audioOutput, type);
            PublicStaticParams.RemoveFromConvertMusicList(convertMusic);
            // The finish callback is queued to the UI thread and reads mediaFileInfo when it runs,
            // so a property set after the start is what the handler receives.
            this.Dispatcher.BeginInvoke((Action)delegate()
            {
                if (ConvertToMusicFinish != null)
                {
                    ConvertToMusicFinish(mediaFileInfo, audioOutput, source);
                }
            });
        }

        /// <summary>
        /// Called from the converter's thread, so the UI changes are queued to the dispatcher.
        /// ProgressBar coerces the position into its Minimum to Maximum range.
        /// </summary>
        private void ConvertPositionChange(object userdata, ulong position)
        {
            this.Dispatcher.BeginInvoke((Action)(delegate()
            {
                ConverProgressBar.Visibility = Visibility.Visible;
                ConverButton.Visibility = Visibility.Collapsed;
                ConverProgressBar.Value = position;
            }));
        }
    }
}
