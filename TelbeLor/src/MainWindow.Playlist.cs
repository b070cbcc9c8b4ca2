/*
 * Handles the media-library side of the main window: dropping audio into the music list, swapping
 * between the video wrap panel and the audio grid when a playlist is selected, starting playback
 * on double-click, toggling favorites and showing a delayed loading overlay. Handlers wired in
 * InitPlaylist mostly queue their work on the dispatcher, then read or change shared window state
 * such as SelectedPlaylist, SelectedMediaFileInfo, PlayListItemType and IsYoutubeAudioList.
 * Whichever of ItemWrap or MusicGrid holds the selected playlist decides which view later delete,
 * double-click and sort actions act on. It also toggles full screen around a saved window
 * rectangle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using TelbeLor.style;
using TelbeLor.youtube;
using System.Windows.Ink;
using System.Windows.Controls.Primitives;
using Newtonsoft.Json;
using NanQi.Controls;
using NewPlaylist;
using System.Drawing.Imaging;

namespace TelbeLor
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Builds local audio entries from a drag-and-drop. Folders are expanded by
        /// TraversingMediaDir, loose paths are kept as given, and only paths passing CheckAudioFile
        /// become entries; everything else is dropped without notice. Example: dropping a folder
        /// holding a.mp3 and cover.jpg plus a loose b.wav gives two entries if both audio paths
        /// pass the check.
        /// </summary>
        private void MusicGrid_Drop(object sender, System.Windows.DragEventArgs e)
        {
            //Operate media files
            string[] pathList = (string[])e.Data.GetData(DataFormats.FileDrop, false);

            // GetData returns null when the drag carries no file list, such as dragged text, so
            // nothing is added.
            if (pathList == null)
            {
                return;
            }

            List<string> fileList = new List<string>();

            foreach (string path in pathList)
            {
                if (Directory.Exists(path))
                {
                    // Passing the list by ref lets folder results and loose files collect in one
                    // flat list, in drop order.
                    PublicStaticParams.TraversingMediaDir(path, ref fileList);
                }
                else
                {
                    fileList.Add(path);
                }
            }

            List<MediaFileInfo> mediaFileList = new List<MediaFileInfo>();

            foreach (string file in fileList)
            {
                if (PublicStaticParams.CheckAudioFile(file))
                {
                    // Local files have no web URL, video info JSON or format ids, so those fields
                    // are empty strings; Source "local" is one of the values
                    // Convert_To_Music_Finish checks later.
                    var media = new MediaFileInfo();
                    media.Path = file;
                    media.Url = "";
                    media.JsonInfo = "";
                    media.FormatID = "";
                    media.Source = "local";
                    media.Type = MediaFileType.Audio;

                    mediaFileList.Add(media);
                }
            }

            // The "as" cast gives null when the selection is a Playlist that is not a
            // UserPlaylist.
            playlistManager.AddMediaFiles(mediaFileList, SelectedPlaylist as UserPlaylist);
        }

        /// <summary>
        /// Takes the selection from whichever of scrList or musicList is visible, since
        /// Playlist_SelectedItemChanged shows only one at a time; if neither is visible nothing is
        /// removed.
        /// </summary>
        private void RemovePlaylistItem(Playlist delList)
        {
            if (scrList.Visibility == System.Windows.Visibility.Visible)
            {
                playlistManager.RemoveMediaFiles(ItemWrap.SelectedChildren, delList);
            }
            else if (musicList.Visibility == System.Windows.Visibility.Visible)
            {
                playlistManager.RemoveMediaFiles(MusicGrid.SelectedChildren, delList);
            }
        }

        /// <summary>
        /// Toggles full screen. Entering saves the current size style and window rectangle, then
        /// sizes the window to the monitor bounds scaled by DpiX and DpiY into WPF units. Example:
        /// with DpiX 0.8, a monitor 1920 pixels wide gives a Width of 1536. Leaving restores the
        /// saved style and rectangle.
        /// </summary>
        public void FullScreen()
        {
            if (PublicStaticParams.WinSizeStyle == PublicStaticParams.WindowSizeStyle.FullScreen)
            {
                //switch to the prvious Style
                PublicStaticParams.WinSizeStyle = this.PreviousWinStyle;
                //恢复全屏前比例
                this.Left = BeforeFullScreenWinRect.Left;
                this.Top = BeforeFullScreenWinRect.Top;
                this.Width = BeforeFullScreenWinRect.Width;                
                this.Height = BeforeFullScreenWinRect.Height;
            }
            else
            {
                // Entering full screen is refused unless the player is playing or paused, leaving
                // the window unchanged.
                if (!GetVlcPlaying())
                {
                    return;
                }
                //保存前一个模式
                this.PreviousWinStyle = PublicStaticParams.WinSizeStyle;
                PublicStaticParams.WinSizeStyle = PublicStaticParams.WindowSizeStyle.FullScreen;
                //保存全屏前窗口比例
                this.BeforeFullScreenWinRect = new Rect(this.Left, this.Top, this.ActualWidth, this.ActualHeight);

                // Screen.FromHandle picks the monitor holding the largest part of the window, so
                // full screen fills the monitor the window is on.
                System.Windows.Forms.Screen _thisScreen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle);
                this.Left = (_thisScreen.Bounds.Left * PublicStaticParams.DpiX);
                this.Top = (_thisScreen.Bounds.Top * PublicStaticParams.DpiY);
                this.Width = (_thisScreen.Bounds.Width * PublicStaticParams.DpiX);
                this.Height = (_thisScreen.Bounds.Height * PublicStaticParams.DpiY);
            }
        }

        /// <summary>
        /// The working area leaves out the taskbar; scaling by the same DPI factor as FullScreen
        /// keeps the result in the units Width uses.
        /// </summary>
        public double GetMaxWidth()
        {
            System.Windows.Forms.Screen _thisScreen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle);

            return _thisScreen.WorkingArea.Width * PublicStaticParams.DpiX;
        }

        /// <summary>
        /// Height counterpart of GetMaxWidth, scaled by DpiY.
        /// </summary>
        public double GetMaxHeight()
        {
            System.Windows.Forms.Screen _thisScreen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle);

            return _thisScreen.WorkingArea.Height * PublicStaticParams.DpiY;
        }

        /// <summary>
        /// The overlay appears on the first tick, one second after start. Each tick re-shows it and
        /// disables the stop button and control window until DestroyProgressDialog turns the timer
        /// off.
        /// </summary>
        private void InitFontTimer()
        {
            // Created once and reused, so a second dialog leaves no earlier timer ticking.
            if (loadingFontTimer == null)
            {
                loadingFontTimer = new System.Windows.Threading.DispatcherTimer();
                loadingFontTimer.Interval = TimeSpan.FromSeconds(1.0);
                loadingFontTimer.Tick += new EventHandler(loadingFontTimer_Tick);
            }
            loadingFontTimer.IsEnabled = true;
        }

        private void loadingFontTimer_Tick(object sender, EventArgs e)
        {
            this.VideoMsgGrid.Visibility = System.Windows.Visibility.Visible;
            this.VlcStopBtn.IsEnabled = false;
            this.ControlWin.IsEnabled = false;
        }

        /// <summary>
        /// Paused counts as playing, so this is true whenever media is loaded in an active session;
        /// no player or any other state gives false. FullScreen and ItemFavoriteClick depend on
        /// this.
        /// </summary>
        public bool GetVlcPlaying()
        {
            if (vlcPlayer == null)
            {
                return false;
            }
            else
            {
                return (vlcPlayer.PlayingState == Declarations.MediaState.Playing) || (vlcPlayer.PlayingState == Declarations.MediaState.Paused);
            }
        }

        private void Vlc_StateChanged(object sender, Declarations.Events.MediaStateChange e)
        {
            // The write goes through the window's dispatcher whatever thread raises the event; it
            // runs later, so a read right after the event can still see the old state.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                VlcMediaState = e.NewState;
            }));
        }

        /// <summary>
        /// Sets the overlay text and arms the timer on the dispatcher. Because the overlay appears
        /// only on the first tick, a DestroyProgressDialog queued within a second hides it before
        /// it is ever shown.
        /// </summary>
        private void StartProgressDialog(string title, string message, string cancel)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.MsgTitleText.Text = title;
                this.MsgContentText.Text = message;
                InitFontTimer();
            }));
        }

        /// <summary>
        /// loadingFontTimer is created only in InitFontTimer, so this must follow a
        /// StartProgressDialog. BeginInvoke calls at the same priority run in queue order, so a
        /// Start followed by a Destroy takes effect in that order.
        /// </summary>
        private void DestroyProgressDialog()
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                loadingFontTimer.IsEnabled = false;
                this.VideoMsgGrid.Visibility = System.Windows.Visibility.Collapsed;
                this.VlcStopBtn.IsEnabled = true;
                this.ControlWin.IsEnabled = true;
            }));
        }

        /// <summary>
        /// The download queues are created before any event can fire. Both views route their
        /// selection-count events to one handler, so the Delete button follows whichever view is
        /// active.
        /// </summary>
        private void InitPlaylist()
        {
            YDThreadingDownloadingList = new List<YDThreading>();
            YDThreadingWaitingList = new List<YDThreadingWaiting>();

            playlistView.SelectedItemChanged += new PlayListView.SelectedItemChangeEvent(Playlist_SelectedItemChanged);

            this.ItemWrap.PlayListItemDoubleClick += new PlayerWrapPanel.PlayListItemDoubleClickEvent(this.PlaylistItem_DoubleClick);
            this.ItemWrap.ConvertToMusicFinish += new PlayerWrapPanel.ConvertToMusicFinishEvent(this.Convert_To_Music_Finish);
            this.ItemWrap.SelectedChildrenCountChange += new PlayerWrapPanel.SelectedChildrenCountChangeEvent(this.SelectedChildrenCountChange);

            this.MusicGrid.MusicItemDoubleClick += new MusicListView.MusicItemDoubleClickEvent(this.MusicItem_DoubleClick);
            this.MusicGrid.SelectedChildrenCountChange += new MusicListView.SelectedChildrenCountChangeEvent(this.SelectedChildrenCountChange);
            this.MusicGrid.ItemFavoriteClick += new MusicListView.ItemFavoriteClickEvent(this.ItemFavoriteClick);

            InitPlaylistManager();
        }

        /// <summary>
        /// Rebuilds the right-hand pane for the new selection. No selection shows the web download
        /// grid and clears ItemWrap. Otherwise exactly one view gets the playlist: MusicGrid for
        /// audio definitions, ItemWrap for other definitions and for playlists without one, with
        /// null given to the other. The sort menu switches between audio sort keys and list/icon
        /// layout. PlayListItemType is set from the definition's add and delete flags and later
        /// drives SelectedChildrenCountChange.
        /// </summary>
        private void Playlist_SelectedItemChanged(object sender)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                ViewItem _sender = sender as ViewItem;

                // Only a ViewItem carries the playlistDefine read below; any other sender leaves
                // the pane unchanged.
                if (_sender == null)
                {
                    return;
                }


                // Cleared first so that only the YouTube-download branch below can set it again.
                IsYoutubeAudioList = false;

                SelectedPlaylist = playlistView.SelectedItem;
                
                if (SelectedPlaylist == null)
                {
                    this.scrList.Visibility = System.Windows.Visibility.Collapsed;
                    this.musicList.Visibility = System.Windows.Visibility.Collapsed;
                    this.WebDownloadGrid.Visibility = System.Windows.Visibility.Visible;
                    this.EnumGrid.Visibility = System.Windows.Visibility.Collapsed;
                    ItemWrap.SetItemSource(null);
                    return;
                }
                else
                {
                    this.EnumGrid.Visibility = System.Windows.Visibility.Visible;
                }

                SearchTxt.Init(SelectedPlaylist.Filter);
                
                if (_sender.playlistDefine != null)
                {
                    if (_sender.playlistDefine.IsAudio == true)
                    {
                        this.scrList.Visibility = System.Windows.Visibility.Collapsed;
                        this.musicList.Visibility = System.Windows.Visibility.Visible;
                        this.WebDownloadGrid.Visibility = System.Windows.Visibility.Collapsed;

                        //设置排序菜单是否启用
                        TitleSortMenu.IsEnabled = true;
                        ArtistSortMenu.IsEnabled = true;
                        DateSortMenu.IsEnabled = true;
                        // Audio lists sort by title, artist or duration; the list/icon layout
                        // items do not apply to MusicGrid, so they are disabled and unchecked.
                        ListSortMenu.IsEnabled = false;
                        IconsSortMenu.IsEnabled = false;
                        ListSortMenu.IsChecked = false;
                        IconsSortMenu.IsChecked = false;

                        //目前仅支持本地音频排序
                        if (SelectedPlaylist.Name.Equals(PlayListView.PlaylistList["PLAYLISTS"].Playlist[1].PlaylistName))
                        {
                            // The setting picks the checked item and its arrow style. Example:
                            // Artist with a non-Asc type checks ArtistSortMenu and gives it
                            // Sort_Down_MenutItem_Style; the other items' check marks are not
                            // cleared.
                            switch (XmlInstance.SortLocalAudioName)
                            {
                                case SettingConfigXml.SortLocalAudioNameEnum.Title:
                                    TitleSortMenu.Style = (this.XmlInstance.SortLocalAudioType == SettingConfigXml.SortLocalAudioTypeEnum.Asc ? this.FindResource("Sort_UP_MenutItem_Style") : this.FindResource("Sort_Down_MenutItem_Style")) as Style;
                                    TitleSortMenu.IsChecked = true;
                                    break;
                                case SettingConfigXml.SortLocalAudioNameEnum.Artist:
                                    ArtistSortMenu.Style = (this.XmlInstance.SortLocalAudioType == SettingConfigXml.SortLocalAudioTypeEnum.Asc ? this.FindResource("Sort_UP_MenutItem_Style") : this.FindResource("Sort_Down_MenutItem_Style")) as Style;
                                    ArtistSortMenu.IsChecked = true;
                                    break;
                                case SettingConfigXml.SortLocalAudioNameEnum.Duration:
                                    DateSortMenu.Style = (this.XmlInstance.SortLocalAudioType == SettingConfigXml.SortLocalAudioTypeEnum.Asc ? this.FindResource("Sort_UP_MenutItem_Style") : this.FindResource("Sort_Down_MenutItem_Style")) as Style;
                                    DateSortMenu.IsChecked = true;
                                    break;
                                default:
                                    TitleSortMenu.IsChecked = false;
                                    ArtistSortMenu.IsChecked = false;
                                    DateSortMenu.IsChecked = false;
                                    break;
                            }

                        }

                        // Filling MusicGrid and clearing ItemWrap keeps the playlist in only one
                        // view.
                        MusicGrid.SetItemSource(SelectedPlaylist);

                        ItemWrap.SetItemSource(null);
                    }
                    else
                    {
                        this.scrList.Visibility = System.Windows.Visibility.Visible;
                        this.musicList.Visibility = System.Windows.Visibility.Collapsed;
                        this.WebDownloadGrid.Visibility = System.Windows.Visibility.Collapsed;

                        //设置排序菜单是否启用
                        TitleSortMenu.IsEnabled = false;
                        ArtistSortMenu.IsEnabled = false;
                        DateSortMenu.IsEnabled = false;
                        ListSortMenu.IsEnabled = true;
                        IconsSortMenu.IsEnabled = true;
                        // The list and icon items act as a radio pair mirroring the global
                        // ListDisplayStyle.
                        if(PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.List)
                        {
                            ListSortMenu.IsChecked = true;
                            IconsSortMenu.IsChecked = false;
                        }
                        else
                        {
                            IconsSortMenu.IsChecked = true;
                            ListSortMenu.IsChecked = false;
                        }

                        MusicGrid.SetItemSource(null);

                        ItemWrap.SetItemSource(SelectedPlaylist);
                    }

                    // Flag mapping: neither add nor delete gives Favorites, with both buttons
                    // disabled; delete without add gives YouTube; anything else gives Playlists.
                    // Example: AllowAddFile false and AllowDeleteFile true gives YouTube, and
                    // IsYoutubeAudioList takes the definition's IsAudio.
                    if (!_sender.playlistDefine.AllowAddFile && !_sender.playlistDefine.AllowDeleteFile)
                    {
                        //我的收藏不能添加文件
                        PlayListItemType = PublicStaticParams.PlayListItemTypeEnum.Favorites;
                        AddFileBtn.IsEnabled = false;
                        DeleteFileBtn.IsEnabled = false;
                    }
                    else if (!_sender.playlistDefine.AllowAddFile && _sender.playlistDefine.AllowDeleteFile)
                    {
                        //只能下载YouTube
                        PlayListItemType = PublicStaticParams.PlayListItemTypeEnum.YouTube;
                        // The later assignment wins, so AddFileBtn ends up disabled for YouTube
                        // lists.
                        AddFileBtn.IsEnabled = true;
                        DeleteFileBtn.IsEnabled = false;
                        //阻止下载按钮
                        AddFileBtn.IsEnabled = false;

                        IsYoutubeAudioList = _sender.playlistDefine.IsAudio;
                    }
                    else
                    {
                        PlayListItemType = PublicStaticParams.PlayListItemTypeEnum.Playlists;
                        AddFileBtn.IsEnabled = true;
                        // DeleteFileBtn starts disabled in every branch; only
                        // SelectedChildrenCountChange enables it once something is selected.
                        DeleteFileBtn.IsEnabled = false;
                    }

                    // Drop permission follows AllowEdit, not the add or delete flags, and both
                    // views share it.
                    ItemWrap.AllowDrop = _sender.playlistDefine.AllowEdit;
                    MusicGrid.AllowDrop = ItemWrap.AllowDrop;
                }
                else
                {
                    // A playlist without a definition is treated as an editable video-style list:
                    // wrap view, drops and adding allowed. PlayListItemType keeps the value set by
                    // the previous selection.
                    this.scrList.Visibility = System.Windows.Visibility.Visible;
                    this.musicList.Visibility = System.Windows.Visibility.Collapsed;
                    this.WebDownloadGrid.Visibility = System.Windows.Visibility.Collapsed;
                    AddFileBtn.IsEnabled = true;
                    DeleteFileBtn.IsEnabled = false;
                    ItemWrap.AllowDrop = true;
                    MusicGrid.AllowDrop = true;

                    //设置排序菜单是否启用
                    TitleSortMenu.IsEnabled = false;
                    ArtistSortMenu.IsEnabled = false;
                    DateSortMenu.IsEnabled = false;
                    ListSortMenu.IsEnabled = true;
                    IconsSortMenu.IsEnabled = true;
                    if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.List)
                    {
                        ListSortMenu.IsChecked = true;
                        IconsSortMenu.IsChecked = false;
                    }
                    else
                    {
                        IconsSortMenu.IsChecked = true;
                        ListSortMenu.IsChecked = false;
                    }

                    MusicGrid.SetItemSource(null);

                    ItemWrap.SetItemSource(SelectedPlaylist);
                }
            }));
        }

        /// <summary>
        /// SelectedPlaylist becomes GlobalPlayingPlayList even when no item is selected. Play runs
        /// only for a selected item, and PlayMediaFromList is set after Play has been called.
        /// </summary>
        private void PlaylistItem_DoubleClick()
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (ItemWrap.Visibility == System.Windows.Visibility.Visible)
                {
                    //设置当前播放的视频
                    SelectedMediaFileInfo = ItemWrap.SelectedItem;

                    PublicStaticParams.GlobalPlayingPlayList = SelectedPlaylist;

                    if (SelectedMediaFileInfo != null)
                    {
                        Play(SelectedMediaFileInfo.Path);
                        PlayMediaFromList = true;
                    }
                }
            }));
        }


        /// <summary>
        /// Favorites lists never enable Delete; any other list enables it for a count of one or
        /// more, so a count of 0 disables it.
        /// </summary>
        private void SelectedChildrenCountChange(int count)
        {
            if (PlayListItemType == PublicStaticParams.PlayListItemTypeEnum.Favorites)
            {
                DeleteFileBtn.IsEnabled = false;
            }
            else
            {
                DeleteFileBtn.IsEnabled = count > 0;
            }
        }

        /// <summary>
        /// Does not flip Favorite; it uses the value the media file already holds. The now-playing
        /// icon changes only when this file's path equals the playing path and the player is
        /// playing or paused; the change is then saved through UpdateFavorite.
        /// </summary>
        private void ItemFavoriteClick(NewPlaylist.MediaFileInfo mediaFile)
        {
            if (mediaFile == null)
                return;

            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (GetVlcPlaying() && PublicStaticParams.GlobalPlayingFilePath.Equals(mediaFile.Path))
                {
                    FavoriateImage.Style = mediaFile.Favorite > 0 ? this.FindResource("Playing_Favorite_On") as Style : this.FindResource("Playing_Favorite_Nor") as Style;
                }

                if (playlistManager != null)
                {
                    playlistManager.UpdateFavorite(mediaFile);
                }
            }));
        }

        /// <summary>
        /// Audio-grid counterpart of PlaylistItem_DoubleClick, acting only while musicList is
        /// visible.
        /// </summary>
        private void MusicItem_DoubleClick()
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (musicList.Visibility == System.Windows.Visibility.Visible)
                {
                    SelectedMediaFileInfo = MusicGrid.SelectedItem;
                    PublicStaticParams.GlobalPlayingPlayList = SelectedPlaylist;

                    if (SelectedMediaFileInfo != null)
                    {
                        Play(SelectedMediaFileInfo.Path);

                        PlayMediaFromList = true;
                    }
                }
            }));
        }
        
        /// <summary>
        /// Adds the converted audio only if the output file exists. Source "local" or "mirror"
        /// sends it to the entry at index 1 of "PLAYLISTS"; any other source to the entry at index
        /// 1 of "YouTube Music". The new entry keeps the source string passed in.
        /// </summary>
        private void Convert_To_Music_Finish(string adOutput, string source)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (File.Exists(adOutput))
                {
                    NewPlaylist.Playlist desPlaylist;
                    if (source.Equals("local") || source.Equals("mirror"))
                    {
                        desPlaylist = playlistManager.Get(PlayListView.PlaylistList["PLAYLISTS"].Playlist[1].PlaylistName);
                    }
                    else
                    {
                        desPlaylist = playlistManager.Get(PlayListView.PlaylistList["YouTube Music"].Playlist[1].PlaylistName);
                    }

                    MediaFileInfo mediaFile = new MediaFileInfo();
                    mediaFile.Path = adOutput;
                    mediaFile.Url = "";
                    mediaFile.JsonInfo = "";
                    mediaFile.FormatID = "";
                    mediaFile.Source = source;
                    mediaFile.Type = MediaFileType.Audio;

                    playlistManager.AddMediaFile(mediaFile, desPlaylist as UserPlaylist);
                    
                    // Updates the badge of the target playlist when it is not the one on screen,
                    // raising the number by one ("4" becomes "5") and showing the new marker
                    // instead of the count. This loop does not break, so every matching ViewItem
                    // is updated.
                    foreach (UIElement child in playlistView.Children)
                    {
                        ViewItem viewItem = child as ViewItem;
                        if ((viewItem != null) && (viewItem.ItemSource == desPlaylist) && (SelectedPlaylist != desPlaylist))
                        {
                            int count = Convert.ToInt32(viewItem.NumberText.Text) + 1;
                            viewItem.NumberText.Text = count.ToString();
                            viewItem.NewInfoGrid.Visibility = System.Windows.Visibility.Visible;
                            viewItem.CountGrid.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Toggles the favorite of the media shown as current, updates its icon and grid row, and
        /// saves it.
        /// </summary>
        private void FavoriateImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SelectedMediaFileInfo == null)
            {
                return;
            }

            // Any positive value counts as a favorite, so 1 or 3 becomes 0 and 0 becomes 1.
            SelectedMediaFileInfo.Favorite = SelectedMediaFileInfo.Favorite > 0 ? 0 : 1;

            FavoriateImage.Style = SelectedMediaFileInfo.Favorite > 0 ? this.FindResource("Playing_Favorite_On") as Style : this.FindResource("Playing_Favorite_Nor") as Style;

            MusicGrid.RefreshFavoriteStatus(SelectedMediaFileInfo.Path);

            if (playlistManager != null)
            {
                playlistManager.UpdateFavorite(SelectedMediaFileInfo);
            }
        }

        /// <summary>
        /// Both views are refreshed whichever one is visible.
        /// </summary>
        private void RefreshPlayingState()
        {
            ItemWrap.RefreshPlayingState();
            MusicGrid.RefreshPlayingState();
        }

        /// <summary>
        /// The context-menu item reuses the delete button's handler with the same sender and
        /// arguments.
        /// </summary>
        private void RemoveSelPopmenu_Click(object sender, RoutedEventArgs e)
        {
            DeleteFileBtn_Click(sender, e);
        }

        /// <summary>
        /// Tries name(1).ext through name(99).ext in the source's folder and returns the first that
        /// does not exist. Example: C:\v\clip.mp4 with clip(1).mp4 already present gives
        /// C:\v\clip(2).mp4. If all 99 exist, the name(99) candidate is returned.
        /// </summary>
        private string RenameFile(string source)
        {
            string path = System.IO.Path.GetDirectoryName(source);
            string filename = System.IO.Path.GetFileNameWithoutExtension(source);
            string ext = System.IO.Path.GetExtension(source);

            string output = null;

            for (int i = 1; i < 100; i++)
            {
                output = string.Format("{0}\\{1}({2}){3}", path, filename, i, ext);

                if (!File.Exists(output))
                {
                    break;
                }
            }
            return output;
        }

        /// <summary>
        /// True when any card in DownloadPanel has a BaseItem whose Webpage equals url under
        /// case-sensitive ordinal comparison; cards without a BaseItem source are skipped.
        /// </summary>
        private bool CheckYoutubeDownloadList(string url)
        {
            int result = -1;

            foreach (UIElement e in DownloadPanel.Children)
            {
                var downloadItem = e as DownloadItem;
                if ((downloadItem != null) && (downloadItem.ItemSource != null))
                {
                    var itemsource = downloadItem.ItemSource as BaseItem;
                    if ((itemsource != null) && url.Equals(itemsource.Webpage))
                    {
                        result = 0;
                        break;
                    }
                }
            }

            if (result == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
