/*
 * A WPF list row for one downloadable media item. When ItemSource receives a BaseItem, the row
 * flattens the item's children into video and audio format lists and picks default formats from
 * settings, resolution and bitrate. It then shows the title, resolution and size. Clicking
 * download fills DownloadParam.Formats from the chosen indexes, creates a YDThreading worker,
 * wires its events and hands both to the DownloadClick subscriber. Worker progress and file events
 * are moved onto the UI thread, where output file names are recorded for later deletion.
 * DownloadParam must be set before the dispatched ItemSource update runs, because the thumbnail
 * path uses its OutputPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO;
using TelbeLor.youtube;
using LogHelperNameSpace;

namespace TelbeLor.style
{
    /// <summary>
    /// Interaction logic for DownloadItem.xaml
    /// </summary>
    public partial class DownloadItem : UserControl
    {
        public delegate void DownloadClickEvent(Parameters param, YDThreading yd);
        /// <summary>
        /// A plain delegate field rather than an event, invoked from VideoDownload_Click with the
        /// filled parameters and the new worker after its handlers are attached.
        /// </summary>
        public DownloadClickEvent DownloadClick;

        public delegate void DownloadThreadFinishEvent(object sender,YDThreading yd,Parameters param);
        /// <summary>
        /// Called from the worker's finish handler when the error text is empty, or when it is
        /// neither USERSTOP nor contains "ERROR:". It is called directly, not through the
        /// Dispatcher.
        /// </summary>
        public DownloadThreadFinishEvent DownloadThreadFinish;

        public delegate void DownloadThreadFailedEvent(YDThreading yd);
        /// <summary>
        /// Called only when the finish error contains "ERROR:", after the message is shown and
        /// temporary files are deleted.
        /// </summary>
        public DownloadThreadFailedEvent DownloadThreadFail;

        //删除委托
        public delegate void RemoveDownloadItemEvent(object sender);
        /// <summary>
        /// Invoked by DeleteButton_Click with this row as sender, after any running worker has been
        /// stopped.
        /// </summary>
        public RemoveDownloadItemEvent RemoveDownloadItem;

        /// <summary>
        /// Replaced with a new worker on every download click and null until the first one, which
        /// DeleteButton_Click checks for.
        /// </summary>
        public YDThreading DownloadThread;
        public Parameters DownloadParam;
        public List<VideoItem> VideoItemList;
        public List<AudioItem> AudioItemList;
        /// <summary>
        /// Copied into DownloadParam.VideoInfoJson when a download starts.
        /// </summary>
        public string ViJson;//信息Json

        /// <summary>
        /// Set to true at download time when the chosen video's ACodec is "none", meaning a
        /// separate audio format is added.
        /// </summary>
        public bool IsDashVideo;//是否Dash视频
        /// <summary>
        /// Indexes into VideoItemList and AudioItemList, where -1 means no format is chosen. The
        /// code checks for &gt;= 0 before indexing on load and on download.
        /// </summary>
        public int VideoItemIndex;//视频Index
        public int AudioItemIndex;//音频Index
        /// <summary>
        /// Names reported by the worker, sorted by DownloadThread_DownloadFileEvent. DeleteTempFile
        /// removes these files and their ".part" files, then empties both lists.
        /// </summary>
        public List<string> VideoOutput;
        public List<string> AudioOutput;

        public string WebUrl;
        public string VideoExt;
        private string AudioExt;
        public string FormatID;
        /// <summary>
        /// The registered callback forwards to the virtual instance method below, so a subclass can
        /// override how a new source is shown.
        /// </summary>
        public static readonly DependencyProperty ItemSourceProperty = DependencyProperty.Register("ItemSource", typeof(object), typeof(DownloadItem), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnItemSourceChange)));
        public object ItemSource
        {
            get { return GetValue(ItemSourceProperty); }
            set { SetValue(ItemSourceProperty, value); }
        }

        public DownloadItem()
        {
            InitializeComponent();
            VideoItemList = new List<VideoItem>();
            AudioItemList = new List<AudioItem>();
            // Stay -1 until ItemSource arrives and the defaults are chosen.
            VideoItemIndex = -1;
            AudioItemIndex = -1;
            VideoOutput = new List<string>();
            AudioOutput = new List<string>();
        }

        private static void OnItemSourceChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender != null && sender is DownloadItem)
            {
                DownloadItem DownItem = sender as DownloadItem;
                DownItem.OnItemSourceChange(e);
            }
        }

        /// <summary>
        /// Only a BaseItem value acts; null or any other type leaves the display as it was. The
        /// order matters: lists are built first, then the video is chosen, then the audio, because
        /// the audio choice depends on the chosen video's codec and extension.
        /// </summary>
        protected virtual void OnItemSourceChange(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                if (e.NewValue is BaseItem)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        BaseItem Source = e.NewValue as BaseItem;
                        TitleText.Text = Source.Title;
                        DownVideoThumb(Source);
                        GetSourceItemList(Source);
                        GetDefaultVideoItem();
                        GetDefaultAudioItem();
                        // Example: a video of size 50,000,000 whose Format contains "DASH video",
                        // with the chosen audio at 3,000,000, shows 53,000,000 through
                        // GetSizeFormat. A non-DASH video shows only its own size. A total of 0
                        // shows N/A.
                        int Size = 0;
                        if (VideoItemIndex >= 0)
                        {
                            // The title gains the format's extension, for example "Clip" becomes
                            // "Clip.mp4".
                            TitleText.Text = string.Format("{0}.{1}", Source.Title, VideoItemList[VideoItemIndex].Ext);
                            // Both dimensions must be positive. Otherwise the resolution shows N/A
                            // and HeightText keeps its earlier text.
                            if (VideoItemList[VideoItemIndex].Width > 0 && VideoItemList[VideoItemIndex].Height > 0)
                            {
                                ResolutionText.Text = string.Format("{0}x{1}", VideoItemList[VideoItemIndex].Width, VideoItemList[VideoItemIndex].Height);
                                HeightText.Text = string.Format("{0}P", VideoItemList[VideoItemIndex].Height);
                            }
                            else {
                                ResolutionText.Text = "N/A";
                            }

                            if (!string.IsNullOrWhiteSpace(VideoItemList[VideoItemIndex].Ext))
                            {
                                // For example "1280x720 [MP4]".
                                ResolutionText.Text = string.Format("{0} [{1}]", ResolutionText.Text, VideoItemList[VideoItemIndex].Ext.ToUpper());
                            }

                            if (VideoItemList[VideoItemIndex].Size > 0)
                            {
                                Size = VideoItemList[VideoItemIndex].Size;
                            }
                            if (VideoItemList[VideoItemIndex].Format.ToUpper().IndexOf("DASH VIDEO") >= 0)
                            {
                                if (AudioItemIndex >= 0 && AudioItemIndex < AudioItemList.Count)
                                {
                                    Size += AudioItemList[AudioItemIndex].Size;
                                }
                            }
                            if (Size > 0)
                            {
                                SizeText.Text = PublicStaticParams.GetSizeFormat(Size);
                            }
                            else
                            {
                                SizeText.Text = "N/A";
                            }
                        }
                        else if (AudioItemIndex >= 0)
                        {
                            // Audio-only case: the resolution field shows "N/A" or "N/A[format]",
                            // and the size comes from the audio item alone.
                            TitleText.Text = string.Format("{0}.{1}", Source.Title, AudioItemList[AudioItemIndex].Ext);
                            ResolutionText.Text = string.IsNullOrWhiteSpace(AudioItemList[AudioItemIndex].Format) ? "N/A" : string.Format("N/A[{0}]", AudioItemList[AudioItemIndex].Format);
                            if (AudioItemList[AudioItemIndex].Size > 0)
                            {
                                Size = AudioItemList[AudioItemIndex].Size;
                            }
                            if (Size > 0)
                            {
                                SizeText.Text = PublicStaticParams.GetSizeFormat(Size);
                            }
                            else
                            {
                                SizeText.Text = "N/A";
                            }
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Downloads only the first thumbnail URL. It is saved in OutputPath under a name taken
        /// from the current file time plus ".png". The finish handler loads the image and deletes
        /// the file.
        /// </summary>
        private void DownVideoThumb(BaseItem source)
        {
            if (source != null)
            {
                if (source.Thumbnail.Count > 0)
                {
                    DownloadFile down = new DownloadFile();
                    string NewFile = DownloadParam.OutputPath + @"\" + DateTime.Now.ToFileTime().ToString() + ".png";
                    down.DownloadFinishEvent += new EventHandler(Thumb_DownloadFinishEvent);
                    down.StartDownloadFile(NewFile, source.Thumbnail[0]);
                }
            }
        }

        /// <summary>
        /// Sorts children by the exact runtime type name, so a type with any other name is skipped.
        /// A playlist entry is passed back into this method only when it has more than one child.
        /// </summary>
        private void GetSourceItemList(BaseItem source)
        {
            VideoItemList.Clear();
            AudioItemList.Clear();
            foreach (BaseItem Item in source.ListItems)
            {
                System.Type type = Item.GetType();
                if (type.Name == "VideoItem")
                {
                    VideoItemList.Add(Item as VideoItem);
                }
                else if (type.Name == "AudioItem")
                {
                    AudioItemList.Add(Item as AudioItem);
                }
                else if (type.Name == "YoutubePlaylistItem")
                {
                    YoutubePlaylistItem ypi = Item as YoutubePlaylistItem;
                    if (ypi != null && ypi.ListItems.Count > 1)
                    {
                        GetSourceItemList(ypi);
                    }
                }
            }
        }

        /// <summary>
        /// Nothing changes if there are no settings. Otherwise it takes the videos whose extension
        /// matches the preferred format, ignoring case. Among them it picks the first whose height
        /// text appears inside PreferredVideoResolutionValue and whose width is positive. Failing
        /// that, it picks the largest width times height. The pick is then mapped back to its
        /// VideoItemList position by reference.
        /// </summary>
        private void GetDefaultVideoItem()
        {
            SettingConfigXml SC = SettingConfigXml.GetInstance();
            if (SC != null)
            {
                List<VideoItem> TempList = new List<VideoItem>();
                for (int i = 0; i < VideoItemList.Count; i++)
                {
                    if (VideoItemList[i].Ext.ToUpper().Equals(SC.PreferredVideoFormatValue.ToUpper()))
                    {
                        TempList.Add(VideoItemList[i]);
                    }
                }
                if (TempList.Count > 0)
                {
                    int Index = -1;
                    for (int i = 0; i < TempList.Count; i++)
                    {
                        // This is a substring test: a height of 720 matches any preference text
                        // containing "720". A height of 72 would match that text as well.
                        if (SC.PreferredVideoResolutionValue.IndexOf(TempList[i].Height.ToString()) >= 0)
                        {
                            if (TempList[i].Width > 0)
                            {
                                Index = i;
                                break;
                            }
                        }
                    }
                    if (Index == -1)
                    {
                        // Starting at -1 means a 0x0 item can still win, so Index is always set
                        // here because TempList is non-empty.
                        int MaxVal = -1;
                        for (int i = 0; i < TempList.Count; i++)
                        {
                            int Val = TempList[i].Width * TempList[i].Height;
                            if (Val > MaxVal)
                            {
                                MaxVal = TempList[i].Width * TempList[i].Height;
                                Index = i;
                            }
                        }
                    }
                    for (int i = 0; i < VideoItemList.Count; i++)
                    {
                        if (VideoItemList[i] == TempList[Index])
                        {
                            VideoItemIndex = i;
                            break;
                        }
                    }
                }
                else {
                    // With no preferred-extension match, the largest area over all videos wins. An
                    // empty list leaves VideoItemIndex at -1.
                    int Index = -1;
                    int MaxVal = -1;
                    for (int i = 0; i < VideoItemList.Count; i++)
                    {
                        int Val = VideoItemList[i].Width * VideoItemList[i].Height;
                        if (Val > MaxVal)
                        {
                            MaxVal = VideoItemList[i].Width * VideoItemList[i].Height;
                            Index = i;
                        }
                        else if (Val == MaxVal)
                        {
                            if (VideoItemList[i].Ext.ToLower().Equals("mp4"))
                            {
                                MaxVal = VideoItemList[i].Width * VideoItemList[i].Height;
                                Index = i;
                            }
                        }
                    }
                    VideoItemIndex = Index;
                }
            }
        }

        /// <summary>
        /// Acts only when no video is chosen or the chosen video's ACodec is "none"; otherwise
        /// AudioItemIndex is left unchanged. The order of preference is: highest-Abr webm audio for
        /// a webm video, then highest-Abr mp4 or m4a, then highest-Abr mp3, then the first item.
        /// Because AbrVal starts at 0, an item needs Abr above 0 to win a bitrate pass.
        /// </summary>
        private void GetDefaultAudioItem()
        {
            int AbrVal = 0;
            int AbrIndex = -1;
            if (VideoItemIndex < 0 || VideoItemList[VideoItemIndex].ACodec.ToLower().Equals("none"))
            {
                if (VideoItemIndex >= 0)
                {
                    if (VideoItemList[VideoItemIndex].Ext.ToLower().Equals("webm"))
                    {
                        for (int i = 0; i < AudioItemList.Count; i++)
                        {
                            if (AudioItemList[i].Abr > AbrVal)
                            {
                                if (AudioItemList[i].Ext.ToLower().Equals("webm"))
                                {
                                    AbrVal = AudioItemList[i].Abr;
                                    AbrIndex = i;
                                }
                            }
                        }
                    }
                }
                if (AbrIndex >= 0)
                {
                    AudioItemIndex = AbrIndex;
                }
                else
                {
                    // Example: m4a at 128, mp4 at 160 and mp3 at 320 gives mp4 at 160. The mp3
                    // pass runs only when this pass finds nothing.
                    for (int i = 0; i < AudioItemList.Count; i++)
                    {
                        if (AudioItemList[i].Abr > AbrVal)
                        {
                            if (AudioItemList[i].Ext.ToLower().Equals("mp4") || AudioItemList[i].Ext.ToLower().Equals("m4a"))
                            {
                                AbrVal = AudioItemList[i].Abr;
                                AbrIndex = i;
                            }
                        }
                    }
                    if (AbrIndex >= 0)
                    {
                        AudioItemIndex = AbrIndex;
                    }
                    else {
                        for (int i = 0; i < AudioItemList.Count; i++)
                        {
                            if (AudioItemList[i].Abr > AbrVal )
                            {
                                if (AudioItemList[i].Ext.ToLower().Equals("mp3"))
                                {
                                    AbrVal = AudioItemList[i].Abr;
                                    AbrIndex = i;
                                }
                            }
                        }
                        if (AbrIndex >= 0)
                        {
                            AudioItemIndex = AbrIndex;
                        }
                        else {
                            // An empty audio list leaves AudioItemIndex unchanged.
                            if (AudioItemList.Count > 0)
                            {
                                AudioItemIndex = 0;
                            }
                        }
                    }
                }
            }
        }

        private void Thumb_DownloadFinishEvent(object sender, EventArgs e)
        {
            // Runs on the UI thread because it sets ThumbImage. The whole file is read and the
            // reader closed before decoding, so the image depends only on the in-memory copy and
            // the file can be deleted right after. An empty file leaves the thumbnail as it was.
            // Errors are logged.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                DownloadFile down = sender as DownloadFile;
                try
                {
                    if (down != null)
                    {
                        string File = down.GetFileName();
                        if (System.IO.File.Exists(File))
                        {
                            BinaryReader Br = new BinaryReader(System.IO.File.Open(File, FileMode.Open));
                            FileInfo FInfo = new FileInfo(File);
                            Byte[] bytes = Br.ReadBytes((int)FInfo.Length);
                            Br.Close();
                            if (bytes.Length > 0)
                            {
                                BitmapImage bi = new BitmapImage();
                                bi.BeginInit();
                                bi.StreamSource = new MemoryStream(bytes);
                                bi.EndInit();
                                ThumbImage.Source = bi;
                            }
                            System.IO.File.Delete(File);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    LogHelper.WriteLog(string.Format("Error in function Thumb_DownloadFinishEvent, {0}", ex.Message));
                }
            }));
        }

        /// <summary>
        /// Does nothing unless ItemSource is a BaseItem and DownloadParam is set. Formats is filled
        /// only when empty, so formats already in the list are kept. For a video whose ACodec is
        /// "none", video id V and audio id A give Formats [V, A]. Without a video, only the audio
        /// id is added.
        /// </summary>
        private void VideoDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BaseItem Item = ItemSource as BaseItem;
                if (Item != null)
                {
                    if (DownloadParam != null)
                    {
                        DownloadParam.VideoInfoJson = ViJson;
                        DownloadThread = new YDThreading();
                        // Handlers are attached before the worker is passed to DownloadClick, so
                        // its events reach this row.
                        DownloadThread.StartDownload += new YDThreading.StartDownloadEventHandler(DownloadThread_StartDownload);
                        DownloadThread.DownloadProgressEvent += new YDThreading.DownloadProgressEventHandler(DownloadThread_DownloadProgressEvent);
                        DownloadThread.DownloadFileEvent += new YDThreading.DownloadFileEventHandler(DownloadThread_DownloadFileEvent);
                        DownloadThread.DownloadFileFinishEvent += new YDThreading.DownloadFileFinishEventHandle(DownloadThread_DownloadFileFinishEvent);
                        DownloadThread.DownloadFinishEvent += new YDThreading.DownloadFinishEventHandle(DownloadThread_DownloadFinishEvent);
                        if (DownloadParam.Formats.Count <= 0)
                        {
                            if (VideoItemIndex >= 0)
                            {
                                //说明有视频Item
                                DownloadParam.Formats.Add(VideoItemList[VideoItemIndex].Format_ID);
                                if (VideoItemList[VideoItemIndex].ACodec.ToLower().Equals("none"))
                                {
                                    IsDashVideo = true;
                                    //视频音频分开
                                    if (VideoItemList[VideoItemIndex].Ext.ToLower().Equals("webm"))
                                    {
                                        // For a webm video the audio is chosen again. For other
                                        // extensions, the audio picked on load or in the format
                                        // dialog is used.
                                        GetDefaultAudioItem();
                                    }
                                    if (AudioItemIndex >= 0)
                                    {
                                        DownloadParam.Formats.Add(AudioItemList[AudioItemIndex].Format_ID);
                                    }
                                }
                            }
                            else
                            {
                                if (AudioItemIndex >= 0)
                                {
                                    DownloadParam.Formats.Add(AudioItemList[AudioItemIndex].Format_ID);
                                }
                            }
                        }
                        if (VideoItemIndex >= 0)
                        {
                            // VideoExt is later used to decide whether a reported output file is
                            // video or audio.
                            VideoExt = VideoItemList[VideoItemIndex].Ext;
                        }
                        if (AudioItemIndex >= 0)
                        {
                            AudioExt = AudioItemList[AudioItemIndex].Ext;
                        }
                        if (DownloadClick != null)
                        {
                            DownloadClick(DownloadParam, DownloadThread);
                        }
                        // Swaps the download button for the progress animation and hides the
                        // format settings while the download runs.
                        VideoDownload.Visibility = System.Windows.Visibility.Collapsed;
                        AniGrid.Visibility = System.Windows.Visibility.Visible;
                        SettingImage.Visibility = System.Windows.Visibility.Collapsed;
                        WebUrl = Item.Webpage;
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(string.Format("Error in function VideoDownload_Click, {0}", ex.Message));
            }
        }

        void DownloadThread_StartDownload(object sender)
        {
            // Deletes files recorded by an earlier attempt before the new one produces output.
            DeleteTempFile();
        }

        /// <summary>
        /// 使下载开始
        /// </summary>
        public void VideoDownload_Click()
        {
            // Queued on the Dispatcher, so it can be called from any thread. The handler ignores
            // the null sender and arguments.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                VideoDownload_Click(null, null);
            }));
        }

        void DownloadThread_DownloadFileEvent(object sender, YDThreading.DownloadFileEventArgs e)
        {
            // Names containing "(DASH AUDIO)", ignoring case, count as audio. Other names count as
            // video when they contain "." plus VideoExt, and as audio otherwise. With VideoExt
            // "mp4", "clip.mp4" is video and "clip.m4a" is audio. When VideoExt is null the
            // pattern is just ".", so any dotted name counts as video.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (e.FileName.ToUpper().IndexOf("(DASH AUDIO)") >= 0)
                {
                    AudioOutput.Add(e.FileName);
                }
                else
                {
                    if (e.FileName.IndexOf(string.Format(".{0}", VideoExt)) >= 0)
                    {
                        VideoOutput.Add(e.FileName);
                    }
                    else {
                        AudioOutput.Add(e.FileName);
                    }
                }
            }));
        }

        /// <summary>
        /// Converts a KiB, MiB or GiB size to bytes and builds a rounded label. Example: 12.4 MiB
        /// at 50% gives the label "12MB", 13,002,342.4 bytes, a shown amount of
        /// GetSizeFormat(6,501,171.2), and an arc EndAngle of 180. Any other unit leaves the raw
        /// number and an empty label. A size of 0 changes nothing.
        /// </summary>
        void DownloadThread_DownloadProgressEvent(object sender, YDThreading.DownloadProgressEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                double Prc = 0;
                double FileSize = 0;
                string d="";
                Prc = e.Progress;
                FileSize = e.FileSize;
                if (e.FileSizeUnit.Equals("KiB"))
                {
                    d = string.Format("{0}KB", Math.Round(FileSize));
                    FileSize = FileSize * 1024;
                }
                else if (e.FileSizeUnit.Equals("MiB"))
                {
                    d = string.Format("{0}MB", Math.Round(FileSize));
                    FileSize = FileSize * 1024 * 1024;
                }
                else if (e.FileSizeUnit.Equals("GiB"))
                {
                    d = string.Format("{0}GB", Math.Round(FileSize));
                    FileSize = FileSize * 1024 * 1024 * 1024;
                }
                if (FileSize > 0)
                {
                    if (DownloadingText.Visibility == Visibility.Collapsed)
                    {
                        DownloadingText.Visibility = Visibility.Visible;
                    }
                    if (ProgressPrc.Visibility == Visibility.Collapsed)
                    {
                        ProgressPrc.Visibility = Visibility.Visible;
                    }
                    DownloadingText.Text = string.Format("{0} / {1}", PublicStaticParams.GetSizeFormat(FileSize * Prc / 100), d);
                    ProgressPrc.EndAngle = Prc * 360 / 100;
                }
            }));
        }

        private void DeleteTempFile()
        {
            // The deletion is queued, so it happens after the caller returns. Clearing the lists
            // afterwards means a later call does not retry the same names.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (string ovVal in VideoOutput)
                {
                    if (File.Exists(ovVal))
                    {
                        File.Delete(ovVal);
                    }
                    string partFile = ovVal + ".part";
                    if (File.Exists(partFile))
                    {
                        File.Delete(partFile);
                    }
                }
                VideoOutput.Clear();
                foreach (string ovVal in AudioOutput)
                {
                    if (File.Exists(ovVal))
                    {
                        File.Delete(ovVal);
                    }
                    string partFile = ovVal + ".part";
                    if (File.Exists(partFile))
                    {
                        File.Delete(partFile);
                    }
                }
                AudioOutput.Clear();
            }));
        }

        /// <summary>
        /// Everything here, including the error cleanup, runs only when DownloadThreadFinish is
        /// set. Empty error text means success. USERSTOP only deletes temporary files. Text
        /// containing "ERROR:" shows a message, cleans up, notifies DownloadThreadFail and resets
        /// the row. Any other text is treated like success.
        /// </summary>
        void DownloadThread_DownloadFinishEvent(object sender, string err)
        {
            if (DownloadThreadFinish != null)
            {
                if (string.IsNullOrWhiteSpace(err))
                {
                    //下载成功
                    DownloadThreadFinish.Invoke(this,DownloadThread, DownloadParam);
                }
                else
                {
                    if (err.Equals("USERSTOP"))
                    {
                        //用户停止
                        DeleteTempFile();
                    }
                    else
                    {
                        if (err.IndexOf("ERROR:") >= 0)
                        {
                            PublicStaticParams.ShowMsgDlg(PublicStaticParams.FindSourceValue("Msg_Dlg2_Text"));
                            DeleteTempFile();
                            if (DownloadThreadFail != null)
                            {
                                DownloadThreadFail(DownloadThread);
                            }
                            // The reset is queued onto the Dispatcher because this handler is not
                            // itself marshalled. It restores the download button and settings icon
                            // and clears the progress.
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                VideoDownload.Visibility = Visibility.Visible;
                                AniGrid.Visibility = Visibility.Collapsed;
                                DownloadingText.Visibility = Visibility.Visible;
                                SettingImage.Visibility = Visibility.Visible;
                                DownloadingText.Text = "";
                                ProgressPrc.EndAngle = 0;
                            }));
                        }
                        else
                        {
                            DownloadThreadFinish.Invoke(this,DownloadThread, DownloadParam);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Attached to DownloadFileFinishEvent but has no body; output names are collected in
        /// DownloadThread_DownloadFileEvent.
        /// </summary>
        static void DownloadThread_DownloadFileFinishEvent(object sender, YDThreading.DownloadFileFinishEventArgs e)
        {
           
        }

        /// <summary>
        /// 下载视频格式点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Setting_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Opens a modal format dialog owned by the main window, filled with the current
                // lists and defaults. A DialogResult of false returns with nothing changed.
                // Exceptions are swallowed without logging, leaving any display fields already
                // updated.
                WebVideoWindow Wv = new TelbeLor.style.WebVideoWindow();
                Wv.Owner = PlayerWindow.mainWin;
                Wv.VideoItemList = VideoItemList;
                Wv.AudioItemList = AudioItemList;
                Wv.DefaultIndex = VideoItemIndex;
                if (AudioItemIndex >= 0)
                {
                    Wv.DefaultAudioItem = AudioItemList[AudioItemIndex];
                }
                Wv.ShowDialog();
                if (Wv.DialogResult == false)
                {
                    return;
                }
                if (VideoItemList.Count > 0)
                {
                    // The dialog's SelectedIndex is used directly as a VideoItemList index, so the
                    // dialog list must keep the same order. When there are no videos, the
                    // selection is taken as an audio index instead.
                    VideoItemIndex = Wv.lv.SelectedIndex;
                    if (VideoItemList[VideoItemIndex].Width > 0 && VideoItemList[VideoItemIndex].Height > 0)
                    {
                        ResolutionText.Text = string.Format("{0}x{1}", VideoItemList[VideoItemIndex].Width, VideoItemList[VideoItemIndex].Height);
                        if (!string.IsNullOrWhiteSpace(VideoItemList[VideoItemIndex].Ext))
                        {
                            ResolutionText.Text = string.Format("{0} [{1}]", ResolutionText.Text, VideoItemList[VideoItemIndex].Ext.ToUpper());
                        }
                        HeightText.Text = string.Format("{0}P", VideoItemList[VideoItemIndex].Height);
                    }
                    else
                    {
                        ResolutionText.Text = "N/A";
                    }
                    int Size;
                    Size = 0;
                    // Unlike on load, the audio size is added only when the video has a positive
                    // size of its own. A video size of 0 shows N/A.
                    if (VideoItemList[VideoItemIndex].Size > 0)
                    {
                        Size = VideoItemList[VideoItemIndex].Size;
                        // As on load, the chosen audio size is added only when the video's
                        // Format contains "DASH VIDEO".
                        if (VideoItemList[VideoItemIndex].Format.ToUpper().IndexOf("DASH VIDEO") >= 0 && AudioItemIndex >= 0 && AudioItemIndex < AudioItemList.Count)
                        {
                            Size += AudioItemList[AudioItemIndex].Size;
                        }
                        SizeText.Text = PublicStaticParams.GetSizeFormat(Size);
                    }
                    else
                    {
                        SizeText.Text = "N/A";
                    }
                }
                else if (AudioItemList.Count > 0)
                {
                    AudioItemIndex = Wv.lv.SelectedIndex;
                    ResolutionText.Text = string.IsNullOrWhiteSpace(AudioItemList[AudioItemIndex].Format) ? "N/A" : string.Format("N/A[{0}]", AudioItemList[AudioItemIndex].Format);
                    int Size;
                    Size = 0;
                    if (AudioItemList[AudioItemIndex].Size > 0)
                    {
                        Size = AudioItemList[AudioItemIndex].Size;
                     
                    }
                    if (Size > 0)
                    {
                        SizeText.Text = PublicStaticParams.GetSizeFormat(Size);
                    }
                    else
                    {
                        SizeText.Text = "N/A";
                    }
                }
            }
            catch
            {
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            StackPanel p = this.Parent as StackPanel;
            // Width follows the parent StackPanel's ActualWidth one way, so the row stretches with
            // the list. Height is fixed at 100.
            this.SetBinding(WidthProperty, new Binding("ActualWidth") { Source = p, Mode = BindingMode.OneWay });
            this.Height = 100;
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Only a transparent row gets the hover brush, and leaving restores transparency only
            // if that brush is still set, so any other background is not replaced.
            if (this.Background == Brushes.Transparent)
            {
                this.Background = (SolidColorBrush)this.FindResource("PlaylistItem_On_Color");
            }
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.Background == (SolidColorBrush)this.FindResource("PlaylistItem_On_Color"))
            {
                this.Background = Brushes.Transparent;
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Stops the worker if a download was started, then asks the owner to remove this row.
            if (DownloadThread != null)
            {
                DownloadThread.StopThread();
            }
            if (RemoveDownloadItem != null)
            {
                RemoveDownloadItem(this);
            }
        }
    }
}
