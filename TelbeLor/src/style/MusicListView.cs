/*
 * Shows a playlist as a vertical list of fixed-height MusicListItem rows inside a parent
 * ScrollViewer, with multi-selection and drag-to-reorder. When the playlist changes, Init
 * subscribes to the playlist's load, add, remove, filter and reorder events and asks it to load.
 * Each handler marshals onto the dispatcher and rebuilds or edits Children from
 * LocalAudioPlaylistItemlist. Only DisplayItemNumber unfiltered rows are built at first, and
 * scrolling to the bottom or resizing adds about one viewport's worth more. Selection lives in
 * SelectedChildren, which mouse clicks change and row highlighting reads, and which the Drop
 * handler turns into playlist indexes for Playlist.UpdateIndex.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Media;
using NewPlaylist;
using LogHelperNameSpace;
using System.Windows.Threading;

namespace TelbeLor.style
{
    /// <summary>
    /// Derives from VirtualizingPanel but does no container generation: rows are stacked in order
    /// by MeasureOverride and ArrangeOverride, and paging is handled by growing DisplayItemNumber.
    /// </summary>
    class MusicListView : VirtualizingPanel
    {
        #region Field
        public PlaylistManager playlistManager;
        /// <summary>
        /// Holds the current child count, written on every measure pass; the default of 1 is
        /// overwritten as soon as there are children.
        /// </summary>
        public static readonly DependencyProperty RowsProperty = DependencyProperty.Register(
            "RowsProperty",
            typeof(int),
            typeof(MusicListView),
            new UIPropertyMetadata(1));

        /// <summary>
        /// Changing this value runs OnItemSourceChange, which calls Init for the new playlist.
        /// </summary>
        public static readonly DependencyProperty ItemSourceProperty = DependencyProperty.Register(
            "ItemSource",
            typeof(Playlist),
            typeof(MusicListView),
            new FrameworkPropertyMetadata(OnItemSourceChange));

        /// <summary>
        /// The item from the last plain (unmodified) click; drag start and removal of that file
        /// reset it to null.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem",
            typeof(MediaFileInfo),
            typeof(MusicListView),
            new FrameworkPropertyMetadata(OnSelectedItemChange));

        /// <summary>
        /// The multi-selection as MediaFileInfo objects, in the order they were added. It is
        /// created in the Loaded handler, and ShiftMultiSelectChildren treats its first and last
        /// entries as the ends of the current range.
        /// </summary>
        public List<MediaFileInfo> SelectedChildren;

        /// <summary>
        /// Set in the Loaded handler from Parent; scrolling, sizing and paging all read it, so the
        /// panel must sit directly inside a ScrollViewer.
        /// </summary>
        private ScrollViewer ParentSViewer;

        /// <summary>
        /// True when the previous selection click was a Shift click; ShiftMultiSelectChildren uses
        /// it to choose which end of the range stays fixed.
        /// </summary>
        private bool ShiftKeyDown;

        /// <summary>
        /// How many unfiltered rows DisplayItemsChildren builds; it starts at about one viewport
        /// and grows by one viewport per DisplayItemNumberNext call, capped at the playlist count.
        /// </summary>
        private int DisplayItemNumber;

        public delegate void MusicItemDoubleClickEvent();

        public delegate void SelectedChildrenCountChangeEvent(int SelectedItemCount);

        public delegate void ItemFavoriteClickEvent(MediaFileInfo mediaFile);

        /// <summary>
        /// Raised with no arguments, so listeners must read SelectedItem or SelectedChildren to
        /// know what to play.
        /// </summary>
        public MusicItemDoubleClickEvent MusicItemDoubleClick;
        /// <summary>
        /// Raised with the new SelectedChildren count after clicks, select-all, removal and
        /// filtering.
        /// </summary>
        public SelectedChildrenCountChangeEvent SelectedChildrenCountChange;
        public ItemFavoriteClickEvent ItemFavoriteClick;
       

        /// <summary>
        /// Lets hit testing take either DragEventArgs.GetPosition or MouseEventArgs.GetPosition,
        /// since both return a point relative to the element passed in.
        /// </summary>
        private delegate Point GetPositionDelegate(IInputElement element);

        /// <summary>
        /// Set on left button down; only while it is true does a mouse move past the system drag
        /// distance start a drag.
        /// </summary>
        private bool Dragging;
        private Point MousePoint;

        /// <summary>
        /// The rows in display order, either the playlist's MediaFiles list itself or a sorted list
        /// from OrderBy. Shift ranges, select-all and paging all index into this list, not into
        /// Children.
        /// </summary>
        public List<PlaylistItem> LocalAudioPlaylistItemlist = new List<PlaylistItem>();
        #endregion

        #region Property
        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }

        public Playlist ItemSource
        {
            get { return (Playlist)GetValue(ItemSourceProperty); }
            set { SetValue(ItemSourceProperty, value); }
        }

        public MediaFileInfo SelectedItem
        {
            get { return (MediaFileInfo)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        #endregion Property

        #region Method

        /// <summary>
        /// Handlers are attached to the Preview (tunnelling) events so the panel records the press
        /// point before the rows' own MouseDown handlers run. Drop stays off until Search is called
        /// with an empty filter.
        /// </summary>
        public MusicListView()
        {
            this.Loaded += MusicListView_Loaded;
            this.AllowDrop = false;
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ListPreviewMouseLeftButtonDown);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(ListPreviewMouseLeftButtonUp);
            this.PreviewMouseMove += new MouseEventHandler(ListPreviewMouseMove);
            this.Drop += new DragEventHandler(ListDrop);
        }

        /// <summary>
        /// 设置音乐页面Item拖动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListDrop(object sender, DragEventArgs e)
        {
            // Finds which visible row is under the drop point; -1 when the pointer is over no row.
            int currentIndex = GetCurrentIndex(new GetPositionDelegate(e.GetPosition));
            List<int> selectedIndexs = new List<int>();
            int newIndex = -1;
            UserControl multiItemDrag = null;
            if (currentIndex >= 0)
            {
                // The row's MediaFileInfo.Viewer is matched against this control below to get its
                // playlist index.
                multiItemDrag = Children[currentIndex] as UserControl;
            }

            // Walks the playlist in its stored order so both the selected indexes and the target
            // index are positions in MediaFiles, not in the possibly sorted display list. For
            // example, with rows A, B, C and the selection {A, C} dropped on B, selectedIndexs is
            // [0, 2] and newIndex is 1.
            for (int i = 0; i < ItemSource.MediaFiles.Count; i++)
            {
                if (ItemSource.MediaFiles[i].mediaFile != null)
                {
                    if (SelectedChildren.IndexOf(ItemSource.MediaFiles[i].mediaFile) >= 0)
                    {
                        selectedIndexs.Add(i);
                    }
                    if (multiItemDrag != null && ItemSource.MediaFiles[i].mediaFile.Viewer == multiItemDrag)
                    {
                        newIndex = i;
                    }
                }

            }
            // With nothing selected there is nothing to move and the playlist is not touched;
            // newIndex may still be -1 here when the drop missed every row.
            if (selectedIndexs.Count > 0)
            {
                ItemSource.UpdateIndex(selectedIndexs.ToArray(), newIndex);
            }
        }

        private void ListPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Get the current mouse position
            if (e.LeftButton == MouseButtonState.Pressed && Dragging)
            {
                Point mouseMove = e.GetPosition(this);
                Vector mouseDif = mouseMove - MousePoint;
                // Only a move larger than the system drag thresholds counts as a drag, so a small
                // jitter during a click still selects.
                if (Math.Abs(mouseDif.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(mouseDif.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    //Init state.
                    SelectedItem = null;
                    RefreshSelectedItemStatus();
                    DragDropEffects dragEffects = DragDropEffects.Move;
                    // DoDragDrop blocks until the drop finishes. The data object is only a
                    // placeholder; the dragged items come from SelectedChildren.
                    DragDrop.DoDragDrop(this, 0, dragEffects);
                }
            }
        }

        private void ListPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Dragging is only cleared when nothing is selected; with a selection it stays set,
            // but moves still need the left button pressed to start a drag.
            if (SelectedChildren.Count <= 0)
            {
                Dragging = false;
            }
        }

        private void ListPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press point, relative to the panel, that ListPreviewMouseMove measures drag
            // distance from.
            MousePoint = e.GetPosition(this);
            Dragging = true;
        }

        private UserControl GetListViewItem(int index)
        {
            // Returns null for any index outside Children instead of throwing.
            if (this.Children.Count <= index || index < 0)
            {
                return null;
            }

            return this.Children[index] as UserControl;
        }

        /// <summary>
        /// Returns the first child whose bounds contain the pointer, or -1 if none do.
        /// </summary>
        private int GetCurrentIndex(GetPositionDelegate getPosition)
        {
            int index = -1;
            for (int i = 0; i < this.Children.Count; i++)
            {
                UserControl listViewItem = GetListViewItem(i);
                if (this.IsMouseOverTarget(listViewItem, getPosition))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        private bool IsMouseOverTarget(Visual target, GetPositionDelegate getPosition)
        {
            // Both the bounds and the pointer position are in the target's own coordinates, so no
            // transform is needed before Contains.
            Rect bounds = VisualTreeHelper.GetDescendantBounds(target);
            Point mousePos = getPosition((IInputElement)target);
            return bounds.Contains(mousePos);
        }

        void MusicListView_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes itself so the ScrollViewer hooks are added once even if the panel is
            // loaded again.
            this.Loaded -= MusicListView_Loaded;
            ParentSViewer = this.Parent as ScrollViewer;
            ParentSViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            ParentSViewer.SizeChanged += ScrollViewer_SizeChanged;
            // SelectedChildren only exists from here on; Init, the playlist handlers and the click
            // handlers all read it.
            SelectedChildren = new List<MediaFileInfo>();
            ShiftKeyDown = false;
        }

        /// <summary>
        /// Removes this panel's handlers from the old playlist before assigning, because the
        /// property callback only subscribes the new one. Setting ItemSource directly skips this
        /// step.
        /// </summary>
        public void SetItemSource(Playlist source)
        {
            if (ItemSource != null)
            {
                ItemSource.OnLoad -= new Playlist.OnLoadMediaFileEventHandle(userPlaylist_OnLoad);
                ItemSource.OnAdd -= new Playlist.OnAddMediaFileEventHandle(userPlaylist_OnAdd);
                ItemSource.OnRemove -= new Playlist.OnRemoveMediaFileEventHandle(userPlaylist_OnRemove);
                ItemSource.OnFiltered -= new Playlist.OnFilteredEventHandle(userPlaylist_OnFiltered);
                ItemSource.OnUpdateOrder -= userPlaylist_OnUpdateOrder;
            }
            ItemSource = source;
        }
    
        /// <summary>
        /// Rebuilds every unfiltered row in the playlist's current order. Unlike
        /// DisplayItemsChildren, it is not limited to DisplayItemNumber, and it reads from the
        /// playlist rather than LocalAudioPlaylistItemlist.
        /// </summary>
        void userPlaylist_OnUpdateOrder(object sender, int start, int end)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Playlist playlist = sender as Playlist;
                if (playlist == null)
                {
                    return;
                }
                this.Children.Clear();

                for (int i = 0; i < playlist.Count; i++)
                {
                    PlaylistItem item = playlist.MediaFiles[i];

                    if (!item.Filtered && item.mediaFile != null)
                    {
                        // Reuses the row cached on the MediaFileInfo, so event handlers are
                        // attached only when a new row is created.
                        MusicListItem musicItem = item.mediaFile.Viewer as MusicListItem;

                        if (musicItem == null)
                        {
                            musicItem = new MusicListItem();
                            musicItem.MouseDown += new MouseButtonEventHandler(MusicItem_MouseDown);
                            musicItem.MouseDoubleClick += new MouseButtonEventHandler(Item_DoubleClick);
                            musicItem.ItemFavoriteClick += new MusicListItem.ItemFavoriteClickEvent(FavoritePath_Click);
                        }
                        musicItem.mediaFileInfo = item.mediaFile;
                        item.mediaFile.Viewer = musicItem;

                        // The playing icon is shown only when the file is the one playing globally
                        // and IsSenderPlayer is false; a reused row keeps whatever icon state it
                        // already had.
                        if (item.mediaFile.Path.Equals(PublicStaticParams.GlobalPlayingFilePath) && !PublicStaticParams.IsSenderPlayer)
                        {
                            musicItem.PlayingImg.Visibility = Visibility.Visible;
                        }

                        this.Children.Add(musicItem);

                    }
                }
            }));
        }

        /// <summary>
        /// The dependency property system calls this only when the value actually changes, so
        /// assigning the same playlist again does not reinitialise.
        /// </summary>
        private static void OnItemSourceChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender != null && sender is MusicListView)
            {
                MusicListView view = sender as MusicListView;
                view.Init();
            }
        }

        /// <summary>
        /// Subscribes to the playlist and resets the view. It uses ParentSViewer and
        /// SelectedChildren, which are set by the Loaded handler. Children are emptied here and
        /// rebuilt by userPlaylist_OnLoad when the playlist raises OnLoad.
        /// </summary>
        public void Init()
        {
            if (ItemSource == null)
            {
                return;
            }
            ItemSource.OnLoad += new Playlist.OnLoadMediaFileEventHandle(userPlaylist_OnLoad);
            ItemSource.OnAdd += new Playlist.OnAddMediaFileEventHandle(userPlaylist_OnAdd);
            ItemSource.OnRemove += new Playlist.OnRemoveMediaFileEventHandle(userPlaylist_OnRemove);
            ItemSource.OnFiltered += new Playlist.OnFilteredEventHandle(userPlaylist_OnFiltered);
            ItemSource.OnUpdateOrder += userPlaylist_OnUpdateOrder;
            ParentSViewer.ScrollToTop();
            this.Children.Clear();
            SelectedChildren.Clear();

            // With no children left, this resets DisplayItemNumber to one viewport of rows.
            RefreshDisplayItemNumber();
            ItemSource.Load(0, ItemSource.Count);
        }

        public void Search(string search)
        {
            if (ItemSource == null)
            {
                return;
            }
            // Reordering by drag is allowed only while no filter text is set, since a filtered
            // view does not show every index.
            this.AllowDrop = string.IsNullOrWhiteSpace(search);
            ItemSource.SetFilter(search);
        }

        /// <summary>
        /// 切换列表
        /// </summary>
        public void DisplayItemsChildren()
        {
            // Queued on the dispatcher so the rebuild runs on the UI thread after any pending
            // handlers.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                #region 添加/修改记录项
                this.Children.Clear();
                int count = 0;
                for (int i = 0; i < LocalAudioPlaylistItemlist.Count; i++)
                {
                    // count counts only rows actually added, so filtered or file-less entries do
                    // not use up the DisplayItemNumber budget.
                    if (count >= DisplayItemNumber)
                    {
                        break;
                    }
                    PlaylistItem item = LocalAudioPlaylistItemlist[i];

                    if (!item.Filtered && item.mediaFile != null)
                    {
                        MusicListItem musicItem = item.mediaFile.Viewer as MusicListItem;
                        if (musicItem == null)
                        {
                            musicItem = new MusicListItem();
                            musicItem.mediaFileInfo = item.mediaFile;
                            musicItem.MouseDown += new MouseButtonEventHandler(MusicItem_MouseDown);
                            musicItem.MouseDoubleClick += new MouseButtonEventHandler(Item_DoubleClick);
                            musicItem.ItemFavoriteClick += new MusicListItem.ItemFavoriteClickEvent(FavoritePath_Click);
                            item.mediaFile.Viewer = musicItem;
                        }

                        // Reset first because a cached row may still show the icon from an earlier
                        // playing file.
                        musicItem.PlayingImg.Visibility = Visibility.Collapsed;

                        if (item.mediaFile.Path.Equals(PublicStaticParams.GlobalPlayingFilePath) && !PublicStaticParams.IsSenderPlayer)
                        {
                            musicItem.PlayingImg.Visibility = Visibility.Visible;
                        }

                        this.Children.Add(musicItem);
                        count++;
                    }
                }
                // Rows are rebuilt without their highlight, so the selection background is
                // reapplied to every child.
                RefreshSelectedItemStatus();
                #endregion
            }));
        }

        void userPlaylist_OnLoad(object sender, int start, int count)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                RefreshDisplayItemNumber();

                // Only the playlist at index 1 of the "PLAYLISTS" group is sorted using the user's
                // sort settings; every other playlist is shown in its stored order.
                if (ItemSource.Name.Equals(PlayListView.PlaylistList["PLAYLISTS"].Playlist[1].PlaylistName))
                {
                    SettingConfigXml.SortLocalAudioNameEnum localAudioName = SettingConfigXml.GetInstance().SortLocalAudioName;
                    SettingConfigXml.SortLocalAudioTypeEnum localAudioType = SettingConfigXml.GetInstance().SortLocalAudioType;
                    switch (localAudioName)
                    {
                        case SettingConfigXml.SortLocalAudioNameEnum.Title: //标题
                            LocalAudioPlaylistItemlist = localAudioType == SettingConfigXml.SortLocalAudioTypeEnum.Asc ? ItemSource.OrderBy("Title", true) : ItemSource.OrderBy("Title", false);
                            break;
                        case SettingConfigXml.SortLocalAudioNameEnum.Artist: //艺术家
                            LocalAudioPlaylistItemlist = localAudioType == SettingConfigXml.SortLocalAudioTypeEnum.Asc ? ItemSource.OrderBy("Artist", true) : ItemSource.OrderBy("Artist", false);
                            break;
                        case SettingConfigXml.SortLocalAudioNameEnum.Duration: //持续时间
                            LocalAudioPlaylistItemlist = localAudioType == SettingConfigXml.SortLocalAudioTypeEnum.Asc ? ItemSource.OrderBy("", true) : ItemSource.OrderBy("", false);
                            break;
                        case SettingConfigXml.SortLocalAudioNameEnum.Default: //不排序
                            // Here the display list is the playlist's own MediaFiles list, so
                            // later edits to one are edits to the other.
                            LocalAudioPlaylistItemlist = ItemSource.MediaFiles;
                            break;
                    }
                }
                else
                {
                    LocalAudioPlaylistItemlist = ItemSource.MediaFiles;
                }

                // DisplayItemsChildren queues its own dispatcher call, so the rebuild runs after
                // this handler returns.
                DisplayItemsChildren();
            }));
        }

        /// <summary>
        /// New files are shown at the top of the list, both in Children and in
        /// LocalAudioPlaylistItemlist; any exception is swallowed so a bad add does not break the
        /// dispatcher queue.
        /// </summary>
        void userPlaylist_OnAdd(object sender, MediaFileInfo mediaFile)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        MusicListItem musicItem = new MusicListItem();
                        musicItem.mediaFileInfo = mediaFile;
                        musicItem.MouseDown += new MouseButtonEventHandler(MusicItem_MouseDown);
                        musicItem.MouseDoubleClick += new MouseButtonEventHandler(Item_DoubleClick);
                        musicItem.ItemFavoriteClick += new MusicListItem.ItemFavoriteClickEvent(FavoritePath_Click);
                        mediaFile.Viewer = musicItem;
                        if (musicItem.mediaFileInfo != null && musicItem.mediaFileInfo.Path.Equals(PublicStaticParams.GlobalPlayingFilePath) && !PublicStaticParams.IsSenderPlayer)
                        {
                            musicItem.PlayingImg.Visibility = Visibility.Visible;
                        }
                        this.Children.Insert(0, musicItem);

                        #region 添加LocalAudioPlaylistItemlist
                        PlaylistItem item = null;
                        // Looks up the PlaylistItem that wraps the new file, because the display
                        // list holds PlaylistItem entries rather than MediaFileInfo.
                        foreach (PlaylistItem playlistItem in ItemSource.MediaFiles)
                        {
                            if (playlistItem.mediaFile == mediaFile)
                            {
                                item = playlistItem;
                                break;
                            }
                        }
                        // When the display list is MediaFiles itself, the item is already present
                        // and this check keeps it from being inserted a second time.
                        if (LocalAudioPlaylistItemlist.IndexOf(item) < 0)
                        {
                            LocalAudioPlaylistItemlist.Insert(0, item);
                        }
                        #endregion
                    }
                    catch { }
                }));
        }
        /// <summary>
        /// Removes the file's row, drops it from both selections, tells listeners the new count and
        /// tops up the view if it became shorter than the page.
        /// </summary>
        void userPlaylist_OnRemove(object sender, MediaFileInfo mediaFile)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    MusicListItem listItem = mediaFile.Viewer as MusicListItem;
                    if (listItem != null)
                    {
                        this.Children.Remove(listItem);
                    }
                    if (SelectedItem == mediaFile)
                    {
                        SelectedItem = null;
                    }
                    if (SelectedChildren.IndexOf(mediaFile) >= 0)
                    {
                        SelectedChildren.Remove(mediaFile);
                    }

                    #region 移除LocalAudioPlaylistItemlist
                    //移除
                    foreach (PlaylistItem item in LocalAudioPlaylistItemlist)
                    {
                        if (item.mediaFile == mediaFile)
                        {
                            LocalAudioPlaylistItemlist.Remove(item);
                            break;
                        }
                    }
                    #endregion

                    if (SelectedChildrenCountChange != null)
                    {
                        SelectedChildrenCountChange(SelectedChildren.Count);
                    }
                    // If the removal left fewer rows than the page size while the playlist still
                    // has more, one viewport of rows is added and the view is rebuilt.
                    if (this.Children.Count < DisplayItemNumber && this.Children.Count < ItemSource.Count)
                    {
                        DisplayItemNumberNext();
                        DisplayItemsChildren();
                    }
                }));
        }

        /// <summary>
        /// After the filter changes, the view scrolls to the top, drops the selection and reloads
        /// the first DisplayItemNumber entries through the playlist's load path.
        /// </summary>
        void userPlaylist_OnFiltered(object sender)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ParentSViewer.ScrollToTop();
                this.Children.Clear();
                SelectedChildren.Clear();
                ItemSource.Load(0, DisplayItemNumber);
                if (SelectedChildrenCountChange != null)
                {
                    SelectedChildrenCountChange(SelectedChildren.Count);
                }
            
            }));
        }

        private static void OnSelectedItemChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender != null && sender is MusicListView)
            {
                MusicListView view = sender as MusicListView;
                view.SelectedItemChange(e);
            }
        }

        protected virtual void SelectedItemChange(DependencyPropertyChangedEventArgs e)
        {
            PlaylistItem selected = e.NewValue as PlaylistItem;
        }

        /// <summary>
        /// Highlights rows whose file is in SelectedChildren. FindResource throws if the
        /// PlaylistItem_On_Color resource cannot be found.
        /// </summary>
        private void RefreshSelectedItemStatus()
        {
            foreach(var item in this.Children)
            {
                MusicListItem musicItem = item as MusicListItem;
                if (musicItem != null)
                {
                    if (SelectedChildren.IndexOf(musicItem.mediaFileInfo) >= 0)
                    {
                        musicItem.Background = (Brush)FindResource("PlaylistItem_On_Color");
                    }
                    else
                    {
                        musicItem.Background = Brushes.Transparent;
                    }
                }
            }
        }

        /// <summary>
        /// Called from outside when the playing file changes; it clears every row's icon and then
        /// shows it again under the same rule used when building rows.
        /// </summary>
        public void RefreshPlayingState()
        {
            foreach(var item in this.Children)
            {
                MusicListItem musicItem = item as MusicListItem;
                if (musicItem != null)
                {
                    musicItem.PlayingImg.Visibility = Visibility.Collapsed;
                    if (musicItem.mediaFileInfo != null && musicItem.mediaFileInfo.Path.Equals(PublicStaticParams.GlobalPlayingFilePath) && !PublicStaticParams.IsSenderPlayer)
                    {
                        musicItem.PlayingImg.Visibility = Visibility.Visible;
                    }
                }
            }
        }


        /// <summary>
        /// 收藏状态刷新
        /// </summary>
        /// <param name="path"></param>
        public void RefreshFavoriteStatus(string path)
        {
            // Does nothing unless this view shows the playlist that is playing globally; only the
            // first row with a matching path is updated.
            if (PublicStaticParams.GlobalPlayingPlayList != ItemSource)
            {
                return;
            }
            foreach (var item in this.Children)
            {
                MusicListItem musicItem = item as MusicListItem;
                if (musicItem != null && musicItem.mediaFileInfo != null)
                {
                    if (musicItem.mediaFileInfo.Path.Equals(path))
                    {
                        musicItem.FavoriteImage.Style = musicItem.mediaFileInfo.Favorite > 0 ? (Style)FindResource("Favorite_On") : (Style)FindResource("Favorite_Nor");
                        musicItem.FavoriteImage.Visibility = Visibility.Visible;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Ctrl toggles the clicked file, Shift selects a range, and a plain click makes a single
        /// selection. Only the plain click sets SelectedItem. Any exception is logged rather than
        /// thrown.
        /// </summary>
        private void MusicItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                MusicListItem item = sender as MusicListItem;

                if (item == null)
                {
                    return;
                }

                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    ShiftKeyDown = false;
                    #region 多选
                    if (SelectedChildren.IndexOf(item.mediaFileInfo) >= 0)
                    {
                        SelectedChildren.Remove(item.mediaFileInfo);
                    }
                    else
                    {
                        SelectedChildren.Add(item.mediaFileInfo);
                    }
                    RefreshSelectedItemStatus();
                    #endregion
                }
                else if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    ShiftMultiSelectChildren(item.mediaFileInfo);
                    RefreshSelectedItemStatus();
                    ShiftKeyDown = true;
                }
                else
                {
                    ShiftKeyDown = false;
                    #region 单选
                    // A plain click on the one file already selected leaves SelectedChildren as it
                    // is; in every other case the selection becomes just this file.
                    if (SelectedChildren.Count > 1)
                    {
                        SelectedChildren.Clear();
                        SelectedChildren.Add(item.mediaFileInfo);
                    }
                    else if (SelectedChildren.IndexOf(item.mediaFileInfo) < 0)
                    {
                        SelectedChildren.Clear();
                        SelectedChildren.Add(item.mediaFileInfo);
                    }
                    SelectedItem = item.mediaFileInfo;
                    RefreshSelectedItemStatus();
                    #endregion
                }

                #region 更新选中数量
                if (SelectedChildrenCountChange != null)
                {
                    SelectedChildrenCountChange(SelectedChildren.Count);
                }
                #endregion
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("Error in function MusicItem_MouseDown, {0}", ex.Message));
            }
        }

        /// <summary>
        /// shift点击列表进行多选（只选择第一个点击和点击的项）
        /// 并且，不能和第一次选择的项相同。
        /// </summary>
        /// <param name="currentMedia"></param>
        private void ShiftMultiSelectChildren(MediaFileInfo currentMedia)
        {
            // Builds a range of LocalAudioPlaylistItemlist indexes and replaces the selection with
            // it. For example, after a plain click on index 4, a Shift click on index 9 selects 4
            // to 9. A second Shift click on index 2 then selects 2 to 9, because ShiftKeyDown
            // keeps the far end fixed.
            int start = -1;
            int end = -1;

            // With no selection, the range runs from the top of the list down to the clicked item.
            if (SelectedChildren.Count == 0)
            {
                start = 0;
                int i = 0;
                foreach (PlaylistItem item in LocalAudioPlaylistItemlist)
                {
                    if (item.mediaFile == currentMedia)
                    {
                        end = i;
                        break;
                    }
                    i++;
                }
                AddToSelectedChildren(start, end);
            }
            else
            {
                int startChild = -1;
                int endChild = -1;
                int currentChild = -1;
                int i = 0;
                foreach (PlaylistItem item in LocalAudioPlaylistItemlist)
                {
                    // The index of the first file in SelectedChildren; after an earlier range it
                    // is the lowest index, because AddToSelectedChildren adds in list order.
                    if (item.mediaFile == SelectedChildren[0])
                    {
                        startChild = i;
                        break;
                    }
                    i++;
                }
                i = 0;
                foreach (PlaylistItem item in LocalAudioPlaylistItemlist)
                {
                    if (item.mediaFile == SelectedChildren[SelectedChildren.Count - 1])
                    {
                        endChild = i;
                        break;
                    }
                    i++;
                }

                i = 0;
                foreach (PlaylistItem item in LocalAudioPlaylistItemlist)
                {
                    if (item.mediaFile == currentMedia)
                    {
                        currentChild = i;
                        break;
                    }
                    i++;
                }

                // If either end of the current selection is no longer in the display list, the
                // click leaves the selection unchanged.
                if (startChild < 0 || endChild < 0)
                {
                    return;
                }

                // Ctrl clicks can add files in any order, so the two ends are swapped to keep
                // startChild at or above endChild in the list.
                if (startChild > endChild)
                {
                    int tempValue = startChild;
                    startChild = endChild;
                    endChild = tempValue;
                }

                if (currentChild < startChild)
                {
                    // After a Shift click the whole old range is kept and extended upward; after
                    // any other click the range runs from the clicked item to the top of the old
                    // selection only.
                    if (ShiftKeyDown)
                    {
                        AddToSelectedChildren(currentChild, endChild);
                    }
                    else
                    {
                        AddToSelectedChildren(currentChild, startChild);
                    }
                }
                else if (currentChild > endChild)
                {
                    if (ShiftKeyDown)
                    {
                        AddToSelectedChildren(startChild, currentChild);
                    }
                    else
                    {
                        AddToSelectedChildren(endChild, currentChild);
                    }
                }
                else
                {
                    // A click inside the current range shrinks it to run from its top down to the
                    // clicked item.
                    AddToSelectedChildren(startChild, currentChild);
                }
            }
        }

        /// <summary>
        /// Replaces the selection with the inclusive index range start..end of the display list;
        /// when start is greater than end, the selection ends up empty.
        /// </summary>
        private void AddToSelectedChildren(int start, int end)
        {
            SelectedChildren.Clear();

            for (int i = start; i <= end; i++)
            {
                SelectedChildren.Add(LocalAudioPlaylistItemlist[i].mediaFile);
            }
        }

        public void SelectedAllChildren()
        {
            if (LocalAudioPlaylistItemlist != null && LocalAudioPlaylistItemlist.Count > 0)
            {
                // Selects every entry in the display list, including entries beyond
                // DisplayItemNumber that have no row yet.
                AddToSelectedChildren(0, LocalAudioPlaylistItemlist.Count - 1);
            }

            RefreshSelectedItemStatus();
            #region 更新选中数量
            if (SelectedChildrenCountChange != null)
            {
                SelectedChildrenCountChange(SelectedChildren.Count);
            }
            #endregion
        }

        /// <summary>
        /// 双击播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            #region 双击事件
            // The event carries no item, so listeners must read SelectedItem or SelectedChildren
            // to know what to play.
            if (sender == null)
            {
                return;
            }
            MusicListItem item = sender as MusicListItem;
            if (item != null && MusicItemDoubleClick != null)
            {
                MusicItemDoubleClick();
            }
            #endregion
        }

        /// <summary>
        /// item收藏按钮点击事件处理
        /// </summary>
        /// <param name="mediaFile"></param>
        private void FavoritePath_Click(MediaFileInfo mediaFile)
        {
            // Forwards the row's favourite click to this panel's listeners together with the row's
            // file.
            if (ItemFavoriteClick != null)
            {
                ItemFavoriteClick(mediaFile);
            }
        }

        /// <summary>
        /// Returns true when the viewport ends exactly at the extent, or whenever the vertical bar
        /// is disabled or hidden. An offset of 0 counts as not at the bottom, so an unscrolled list
        /// whose content fits does not page on its own.
        /// </summary>
        private bool IsScrListVerticalScrollBarAtBottom()
        {
            bool result = false;
            double verticalOffSet = ParentSViewer.VerticalOffset;
            double viewportHeight = ParentSViewer.ViewportHeight;
            double extentHeight = ParentSViewer.ExtentHeight;

            if (verticalOffSet != 0)
            {
                if ((verticalOffSet + viewportHeight) == extentHeight)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            if (ParentSViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled || ParentSViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// ScrollChanged is also raised when the extent or viewport changes, so adding rows that
        /// leave the list still at the bottom adds another page. This repeats until the rows
        /// overflow the viewport or DisplayItemNumber reaches the playlist count.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (IsScrListVerticalScrollBarAtBottom())
            {
                DisplayItemNumberNext();
                DisplayItemsChildren();
            }
        }

        /// <summary>
        /// A resize first raises DisplayItemNumber to at least the current row count, then adds one
        /// viewport of rows once content has a height.
        /// </summary>
        private void ScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshDisplayItemNumber();
            if (ParentSViewer.ExtentHeight > 0)
            {
                DisplayItemNumberNext();
                DisplayItemsChildren();
            }
        }

        /// <summary>
        /// 变更item显示数量
        /// </summary>
        private void DisplayItemNumberNext()
        {
            // Adds as many whole rows as fit in the ScrollViewer's ActualHeight. For example, with
            // ActualHeight 410, a row height of 40 and a current value of 11, the result is 21,
            // capped at the playlist count.
            if (ParentSViewer == null || ItemSource == null || ItemSource.Count <= 0)
            {
                return;
            }

            double realViewportHeight = ParentSViewer.ActualHeight;
            int MaxDisplayItemNumber = (int)(realViewportHeight / PublicStaticParams.ListMusicHeight);
            DisplayItemNumber += MaxDisplayItemNumber;
            if (DisplayItemNumber > ItemSource.Count)
            {
                DisplayItemNumber = ItemSource.Count;
            }
        }

        /// <summary>
        /// With no children, the page is set to fit the viewport; otherwise DisplayItemNumber never
        /// drops below the number of rows already shown.
        /// </summary>
        private void RefreshDisplayItemNumber()
        {
            if (ParentSViewer == null || ItemSource == null)
            {
                return;
            }

            if (this.InternalChildren.Count <= 0)
            {
                InitDisplayItemNumber();
            }
            else
            {
                DisplayItemNumber = this.InternalChildren.Count >= DisplayItemNumber ? this.InternalChildren.Count : DisplayItemNumber;
            }
        }

        private void InitDisplayItemNumber()
        {
            double viewportHeight = ParentSViewer.ViewportHeight;
            // Ceiling division, so a partly visible last row still counts: 410 / 40 gives 11 and
            // 400 / 40 gives 10. A viewport of 0, as before the first layout, falls back to
            // ListRecordDisplayCount.
            int defaultDisplayItemNumber = (((int)viewportHeight) % ((int)PublicStaticParams.ListMusicHeight)) == 0 ? ((int)viewportHeight) / ((int)PublicStaticParams.ListMusicHeight) : ((int)viewportHeight) / ((int)PublicStaticParams.ListMusicHeight) + 1;
            DisplayItemNumber = defaultDisplayItemNumber <= 0 ? PublicStaticParams.ListRecordDisplayCount : defaultDisplayItemNumber;
        }

        /// <summary>
        /// Reports the total height of all rows, count times ListMusicHeight, so the parent
        /// ScrollViewer can work out the scroll extent. The desired width stays 0, and the children
        /// are not measured here.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            Size size = new Size();
            if (this.InternalChildren.Count <= 0)
            {
                size.Height = 0;
                return size;  
            }
            
            Rows = this.InternalChildren.Count;
            size.Height = (Rows) * PublicStaticParams.ListMusicHeight;
            return size;
        }

        /// <summary>
        /// Stacks every child top to bottom at the fixed row height, each stretched to the full
        /// arranged width.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double top = 0;
            foreach (UIElement item in this.InternalChildren)
            {
                item.Arrange(new Rect(0, top, finalSize.Width, PublicStaticParams.ListMusicHeight));
                top = top + PublicStaticParams.ListMusicHeight;
            }
            return finalSize;
        }
        #endregion
    }
}
