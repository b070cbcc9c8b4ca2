/*
 * Shows the media files of a Playlist as either thumbnail tiles in a wrapping grid (Block style)
 * or one full-width row per item (List style), picking the style from
 * PublicStaticParams.ListDisplayStyle each time it builds or refreshes. It creates child controls
 * in batches: DisplayItemNumber caps how many unfiltered entries get a control, that cap grows
 * when the parent ScrollViewer reaches its bottom or changes size, and DisplayItemsChildren adds
 * the missing controls. Playlist events subscribed in Init (load, add, remove, filter, reorder)
 * feed back into those same build paths, mostly through the dispatcher. Mouse handlers keep
 * SelectedChildren for plain, Ctrl and Shift selection and copy a single selection into
 * SelectedItem; in Block style that inserts a ListItemInfo detail control after the chosen tile,
 * and dragging the selection reorders the playlist. Panel_Loaded has to run before Init, because
 * Init uses the parent ScrollViewer and the SelectedChildren list that Panel_Loaded sets up.
 */
namespace TelbeLor.style
{
    using LogHelperNameSpace;
    using NewPlaylist;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// 自定义实现的类似于WrapPanel功能的控件
    /// 1）实现了媒体列表滚动到底部后自动加载剩余部分
    /// 2）实现了点击及多选操作
    /// 3）实现了Thumb的展开及收缩状态
    /// 4）实现了最后记录的播放path被选中
    /// </summary>
    class PlayerWrapPanel : VirtualizingPanel
    {
        /// <summary>
        /// Set by RefreshDisplayItemNumber and InitDisplayItemNumber to the number of whole
        /// thumbnails that fit across the ScrollViewer. A value of zero or less makes
        /// ArrangeOverride skip Block layout, and makes MeasureOverride count one row per child.
        /// </summary>
        private int _Columns;           // 每列的数量
        /// <summary>
        /// Overwritten by every MeasureOverride pass with the number of layout rows the children
        /// fill. Outside code can read it, but anything it writes here is lost at the next measure.
        /// </summary>
        public int _Rows;              // 每行的数量
        /// <summary>
        /// Upper bound on how many unfiltered playlist entries get a control. Panel_Loaded starts
        /// it at 0 and RefreshDisplayItemNumber only raises it. InitDisplayItemNumber replaces it
        /// outright, and DisplayItemNumberNext clamps it to the playlist count.
        /// </summary>
        public int _DisplayItemNumber; // 当前显示的项目数量

        /// <summary>
        /// Used only to pass favorite clicks on to UpdateFavorite. While it is null, favorite
        /// clicks from the children do nothing.
        /// </summary>
        public PlaylistManager playlistManager; // 数据源

        /// <summary>
        /// Comes from the logical Parent in Panel_Loaded, so the panel must sit directly inside a
        /// ScrollViewer. Scroll position, viewport size and width for every item-count calculation
        /// are all read from here.
        /// </summary>
        private ScrollViewer ParentSViewer; // PlayerWrapPanel的父容器

        // 记录已经选中的Child
        public List<MediaFileInfo> SelectedChildren;
        // 记录之前退出时视频的状态 这种方式还是有时序问题的，暂时不知道怎么解决。
        public MediaFileInfo RecordMediaInfo;

        // 创建特效按钮
        private bool HasListItemInfoControls;
        // 特殊多选处理
        private bool ShiftKeyDown;

        // 记录当前页面的UIelemts有多少行遗留的空白，在arrangeoverride里面重新赋值
        private double InterVal;


        /// <summary>
        /// Plain accessor over _Columns with no range check. Zero is accepted and switches both
        /// layout passes away from the tile grid.
        /// </summary>
        public int Columns {
            get {
                return this._Columns;
            }
            set {
                this._Columns = value;
            }
        }

        /// <summary>
        /// Plain accessor over _Rows. MeasureOverride is the only writer in this class.
        /// </summary>
        public int Rows {
            get {
                return this._Rows;
            }
            set {
                this._Rows = value;
            }
        }
        /// <summary>
        /// Plain accessor over _DisplayItemNumber. The paging methods below go through this
        /// property rather than the field.
        /// </summary>
        public int DisplayItemNumber {
            get {
                return this._DisplayItemNumber;
            }
            set {
                this._DisplayItemNumber = value;
            }
        }
        // 依赖属性：数据源
        public static readonly DependencyProperty ItemSourceProperty = DependencyProperty.Register("ItemSource", typeof(Playlist), typeof(PlayerWrapPanel), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnItemSourceChange)));
        /// <summary>
        /// Setting a different value, directly or through SetItemSource, raises OnItemSourceChange
        /// and therefore Init. Assigning the value it already holds raises no callback.
        /// </summary>
        public Playlist ItemSource {
            get {
                return (Playlist)GetValue(ItemSourceProperty);
            }
            set { SetValue(ItemSourceProperty, value); }
        }
        // 依赖属性：选中项目
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(MediaFileInfo), typeof(PlayerWrapPanel), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnSelectedItemChange)));
        /// <summary>
        /// Every change runs SelectedItemChange. In Block style that removes any detail control
        /// and, for a non-null value with at most one selected child, inserts a new one.
        /// </summary>
        public MediaFileInfo SelectedItem {
            get {
                return (MediaFileInfo)GetValue(SelectedItemProperty);
            }
            set {
                SetValue(SelectedItemProperty, value);
            }
        }

        // 自定义Item双击事件
        public delegate void PlayListItemDoubleClickEvent();
        /// <summary>
        /// Raised with no arguments by Item_DoubleClick for a double click on a tile, a list row or
        /// the detail control.
        /// </summary>
        public PlayListItemDoubleClickEvent PlayListItemDoubleClick;
        // 自定义转换事件
        public delegate void ConvertToMusicFinishEvent(string outputPath, string source);
        /// <summary>
        /// Raised by ConvertToMusic right after it queues the reset of the matching child's convert
        /// controls. It can therefore run before that reset has taken effect on screen.
        /// </summary>
        public ConvertToMusicFinishEvent ConvertToMusicFinish;
        // 多选项目变化了
        public delegate void SelectedChildrenCountChangeEvent(int SelectedItemCount);
        /// <summary>
        /// Invoked with SelectedChildren.Count after clicks, removals, filtering, full refreshes
        /// and select-all. Listeners only get the count and must read SelectedChildren for the
        /// items.
        /// </summary>
        public SelectedChildrenCountChangeEvent SelectedChildrenCountChange;
        // 拖拽条目相关
        private bool Dragging;
        /// <summary>
        /// Cursor position relative to this panel when the left button went down.
        /// ListPreviewMouseMove measures the drag distance from this point.
        /// </summary>
        private Point MousePoint;
        // 获取鼠标所在的位置
        private delegate Point GetPositionDelegate(IInputElement element);

        /// <summary>
        /// The preview handlers are attached to the panel itself. Because preview events tunnel
        /// from the panel to the clicked child, they run before the child's MouseDown handlers for
        /// the same click.
        /// </summary>
        public PlayerWrapPanel()
        {
            // ScrollViewer lookup and selection setup are deferred to Loaded, because Parent is
            // not available while the constructor runs.
            this.Loaded += new RoutedEventHandler(Panel_Loaded);

            // 默认支持拖拽
            this.AllowDrop = true;
            // Arms Dragging and records the start point before Thumb_MouseDown or List_MouseDown
            // change the selection for the same press.
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ListPreviewMouseLeftButtonDown);
            // Runs on every left-button release inside the panel, including releases over empty
            // space. It turns the current SelectedChildren into SelectedItem.
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(ListPreviewMouseLeftButtonUp);
            // Starts a drag once the cursor has moved far enough with the button still held.
            this.PreviewMouseMove += new MouseEventHandler(ListPreviewMouseMove);
            // Drop reorders the playlist using the current selection and the control under the
            // cursor.
            this.Drop += new DragEventHandler(ListDrop);
        }

        #region Methods

        /// <summary>
        /// PlayerWrapPanel控件加载完成的时候绑定相关事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Panel_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching right away makes this setup run only once, even if the panel is unloaded
            // and loaded again.
            this.Loaded -= new RoutedEventHandler(Panel_Loaded);
            // The as cast gives null for any parent that is not a ScrollViewer, and the
            // subscriptions below then need a value.
            ParentSViewer = this.Parent as ScrollViewer; // 获取父容器
            // Scrolling feeds paging: reaching the bottom raises DisplayItemNumber and adds
            // controls.
            ParentSViewer.ScrollChanged += new ScrollChangedEventHandler(ScrollViewer_ScrollChanged);
            // Resizing recalculates the cap, because a larger viewport can show more rows than
            // have been created.
            ParentSViewer.SizeChanged += new SizeChangedEventHandler(ScrollViewer_SizeChanged);

            // Until this runs, SelectedChildren is null, so Init, ItemsRefresh and the mouse
            // handlers depend on Loaded having happened first.
            SelectedChildren = new List<MediaFileInfo>();
            DisplayItemNumber = 0;
            HasListItemInfoControls = false;
            ShiftKeyDown = false;
        }
        /// <summary>
        /// 设置绑定的源以及事件
        /// </summary>
        /// <param name="source">源</param>
        public void SetItemSource(Playlist source)
        {
            // Detaches the old playlist's events so it stops driving this panel. The new playlist
            // is subscribed in Init, through the property-changed callback.
            if (ItemSource != null)
            {
                ItemSource.OnLoad -= new Playlist.OnLoadMediaFileEventHandle(userPlaylist_OnLoad);
                ItemSource.OnAdd -= new Playlist.OnAddMediaFileEventHandle(userPlaylist_OnAdd);
                ItemSource.OnRemove -= new Playlist.OnRemoveMediaFileEventHandle(userPlaylist_OnRemove);
                ItemSource.OnFiltered -= new Playlist.OnFilteredEventHandle(userPlaylist_OnFiltered);
                ItemSource.OnUpdateOrder -= new Playlist.OnUpdateOrderEventHandle(userPlaylist_OnUpdateOrder);
            }

            // When the value changes, this assignment triggers OnItemSourceChange and so Init.
            ItemSource = source;
        }
        /// <summary>
        /// 绑定的数据源发生改变的时候：数据源的变化可能是切换列表，而不是在当前这个列表中进行播放。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnItemSourceChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by every instance, so the sender is checked before
            // the instance is used.
            if (sender != null && sender is PlayerWrapPanel)
            {
                PlayerWrapPanel panel = sender as PlayerWrapPanel;
                // Init takes care of both cases: a null source clears the panel, a real one
                // resubscribes and reloads.
                panel.Init();
            }
        }
        /// <summary>
        /// 初始化PlayerPanel控件的状态
        /// </summary>
        public void Init()
        {
            // With no source there is nothing to subscribe to. Clearing the children empties the
            // panel; the selection list is left as it is.
            if (ItemSource == null)
            {
                this.Children.Clear();
                return;
            }
            // 再重新添加事件
            ItemSource.OnLoad += new Playlist.OnLoadMediaFileEventHandle(userPlaylist_OnLoad);
            // These handlers are added on every change of source. SetItemSource removes them from
            // the old playlist first, so each playlist is subscribed once at a time.
            ItemSource.OnAdd += new Playlist.OnAddMediaFileEventHandle(userPlaylist_OnAdd);
            ItemSource.OnRemove += new Playlist.OnRemoveMediaFileEventHandle(userPlaylist_OnRemove);
            ItemSource.OnFiltered += new Playlist.OnFilteredEventHandle(userPlaylist_OnFiltered);
            ItemSource.OnUpdateOrder += new Playlist.OnUpdateOrderEventHandle(userPlaylist_OnUpdateOrder);
            //文件排序如名字排序、时间排序之后，Panel显示滚动条偏移，但是文件显示不全。(从近往前滑动正常显示)
            ParentSViewer.ScrollToTop();
            // Clearing the children before RefreshDisplayItemNumber is what routes it to
            // InitDisplayItemNumber. The cap is then worked out fresh from the viewport size
            // instead of being kept from the previous list.
            this.Children.Clear();
            SelectedChildren.Clear();
            // Must come after the clear above. With children still present, the cap would only be
            // able to grow from its old value.
            RefreshDisplayItemNumber();
            // Asks the playlist for all of its entries. Any OnLoad event this raises is handled by
            // userPlaylist_OnLoad, which creates no more controls than DisplayItemNumber allows.
            ItemSource.Load(0, ItemSource.Count);
            //搜索框清空的时候， 媒体文件列表也应该清空选中的状态
            SelectedItem = null;
        }
        /// <summary>
        /// 按照用户输入搜索文件
        /// </summary>
        /// <param name="search">输入的内容</param>
        public void Search(string search)
        {
            // Without a source there is nothing to filter, and drop permission stays unchanged.
            if (ItemSource == null)
            {
                return;
            }
            // Dropping is allowed only while the search text is blank, so drag reordering only
            // happens on the unfiltered list.
            AllowDrop = string.IsNullOrWhiteSpace(search);
            // Leading and trailing spaces are stripped before filtering. The panel is rebuilt
            // through the OnFiltered event, not here.
            ItemSource.SetFilter(search.Trim());
        }
        /// <summary>
        /// 刷新WrapPanel的内容
        /// isSort：是否是排序导致的列表内容的刷新 或者是收藏列表点击心形进行播放列表刷新
        /// </summary>
        public void ItemsRefresh(bool isSort = false)
        {
            // Rebuilds all children synchronously and always creates fresh controls, replacing
            // each entry's Viewer, whereas DisplayItemsChildren reuses existing ones. With isSort
            // the cap and scroll offset are kept, so a reorder shows as many items as before and
            // in the same place.
            try
            {
                // Children.Clear below removes any ListItemInfo, so the flag that layout and
                // paging read must be reset along with it.
                HasListItemInfoControls = false;
                this.Children.Clear();
                SelectedChildren.Clear();
                // Children and selection are already cleared at this point, so a missing source or
                // viewer leaves an empty panel rather than a stale one.
                if (ItemSource == null)
                {
                    return;
                }
                if (ParentSViewer == null)
                {
                    return;
                }
                // A full refresh recalculates the cap and returns to the top. A sort keeps both so
                // the user does not lose their place.
                if (!isSort)
                {
                    RefreshDisplayItemNumber();
                    ParentSViewer.ScrollToTop();
                }
                // Counts only the entries that get a control, so filtered or empty entries do not
                // use up the DisplayItemNumber budget.
                int i = 0;
                foreach (PlaylistItem item in ItemSource.MediaFiles)
                {
                    // Entries with no media file, and entries hidden by the current filter, get no
                    // control.
                    if (item.mediaFile != null && !item.Filtered)
                    {
                        if (i >= DisplayItemNumber) { break; }

                        // The display style is read for each entry, and it decides whether a tile
                        // or a row is created.
                        if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.Block)
                        {
                            ListItemThumb Viewer = new ListItemThumb();
                            Viewer.Width = PublicStaticParams.ListItemThumbWidth;
                            Viewer.Height = PublicStaticParams.ListItemThumbHeight;
                            Viewer.mediaFileInfo = item.mediaFile;
                            Viewer.MouseDown += new MouseButtonEventHandler(Thumb_MouseDown);
                            Viewer.MouseDoubleClick += new MouseButtonEventHandler(Item_DoubleClick);
                            Viewer.ItemFavoriteClick += new ListItemThumb.ItemFavoriteClickEvent(FavoritePath_Click);
                            // Back-reference from the media file to its control. OnRemove, Drop
                            // and DisplayItemsChildren use it to find the control for an entry.
                            Viewer.mediaFileInfo.Viewer = Viewer;
                            // 是新建列表播放或者是从其他列表切换到播放列表都需要刷新UI显示
                            if ((item.mediaFile.Path.Equals(PublicStaticParams.GlobalPlayingFilePath)) && (!PublicStaticParams.IsSenderPlayer))
                            {
                                // The playing marker appears only for the file whose path matches
                                // GlobalPlayingFilePath, and only while the panel is not in sender
                                // mode.
                                Viewer.PlayingImg.Visibility = Visibility.Visible;
                            }
                            // 防止重复
                            if (this.Children.IndexOf(Viewer) < 0)
                            {
                                this.Children.Add(Viewer);
                            }
                        }
                        else
                        {
                            // Only list rows hook ConvertToMusicFinish here. In Block style,
                            // conversion is reached through the ListItemInfo detail control.
                            ListStyleList list = new ListStyleList();
                            list.mediaFileInfo = item.mediaFile;
                            list.MouseDown += new MouseButtonEventHandler(List_MouseDown);
                            list.MouseDoubleClick += new MouseButtonEventHandler(Item_DoubleClick);
                            list.ItemFavoriteClick += new ListStyleList.ItemFavoriteClickEvent(FavoritePath_Click);
                            list.ConvertToMusicFinish += new ListStyleList.ConvertToMusicFinishEvent(ConvertToMusic);
                            list.mediaFileInfo.Viewer = list;

                            if ((item.mediaFile.Path.Equals(PublicStaticParams.GlobalPlayingFilePath)) && (!PublicStaticParams.IsSenderPlayer))
                            {
                                list.PlayingImg.Visibility = Visibility.Visible;
                            }

                            if (this.Children.IndexOf(list) < 0)
                            {
                                this.Children.Add(list);
                            }
                        }
                        // Incremented only for entries that passed the filter check, in line with
                        // the cap test at the top of the loop.
                        ++i;
                    }
                }
                // Asks the playlist for more when the children fall short by more than
                // IncreaseRecordStepCount. Example: 20 children, a step of 10 and DisplayItemNumber
                // 40 give 30 < 40, so Load(20, 30).
                if (this.Children.Count + PublicStaticParams.IncreaseRecordStepCount < DisplayItemNumber)
                {
                    ItemSource.Load(this.Children.Count, DisplayItemNumber - PublicStaticParams.IncreaseRecordStepCount);
                }
                if (SelectedChildrenCountChange != null)
                {
                    // The selection was cleared above, so listeners receive 0 here.
                    this.SelectedChildrenCountChange.Invoke(SelectedChildren.Count);
                }
            }
            catch (Exception exp)
            {
                // Errors are logged and swallowed, so a failure partway through leaves only the
                // controls created before it.
                LogHelper.WriteLog(string.Format("Error in function ItemsRefresh in PlayerWrapPanel, {0}", exp.Message));
            }
        }
        /// <summary>
        /// Determines whether the Scrollbar is at bottom in List<T>
        /// </summary>
        /// <returns>
        /// Returns <c>true</c> if the Scrollbar is enabled and at bottom; otherwise, <c>false</c>.
        /// </returns>
        private bool IsScrListVerticalScrollBarAtBottom()
        {
            //EnumListStyle.Block时ListItemThumb较为复杂，ScrollBar显示比较和谐
            bool isAtBottom = false;
            // The panel counts as at the bottom only when offset plus viewport equals the extent
            // exactly, as doubles. Example: offset 600 and viewport 400 against extent 1000 count
            // as bottom; against extent 1000.5 they do not. An offset of 0 never counts, unless
            // the visibility test below overrides it.
            double VerticalOffset = ParentSViewer.VerticalOffset;
            double ViewportHeight = ParentSViewer.ViewportHeight;
            double ExtentHeight = ParentSViewer.ExtentHeight;
            if (VerticalOffset != 0)
            {
                if (VerticalOffset + ViewportHeight == ExtentHeight)
                {
                    isAtBottom = true;
                }
                else
                {
                    isAtBottom = false;
                }
            }
            else//VerticalOffset为0，可能是滚动条没有滚动过或者文件不够滚动条不会显示
            {
                isAtBottom = false;
            }

            // 列表比较短，滚动条没有出现
            if (ParentSViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled || ParentSViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
            {
                isAtBottom = true;
            }
            return isAtBottom;
        }
        /// <summary>
        /// 滚动列表，按照当前的|个数 + 增加量|一次性滚动到最底端
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollChanged is also raised when the extent or viewport changes. Adding controls
            // can therefore bring this handler back, and that repeats until the bottom test fails
            // or DisplayItemNumberNext is clamped at the playlist count.
            if (IsScrListVerticalScrollBarAtBottom())
            {
                // The cap is raised first so that the queued DisplayItemsChildren sees the larger
                // number when it runs.
                DisplayItemNumberNext();
                DisplayItemsChildren();
            }
        }
        /// <summary>
        /// 滚动界面不会影响界面大小发生变化，界面大小变化和显示内容，滚动界面没有关系
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // 一段文字就可以说明外层的条目数量有变化，需要加载更多的项目，不仅仅是下滚动的时候
            RefreshDisplayItemNumber();

            // 大小改变了，之前内容被遮挡，现在多显示出来了，需要将之前被遮挡的显示出来
            // EnumListStyle.List(EnumListStyle.Block) && ExtentHeight > 0  当前列表已经加载了内容
            if ((ParentSViewer.ExtentHeight > 0) && (this.Children.Count < DisplayItemNumber))
            {
                //ScrollViewer滑动的时候仅仅只需要 遮挡内容显示出来即可，无需重新计算DisplayItemNumer
                DisplayItemNumberNext();
                // An ExtentHeight above zero means something is already laid out, so the empty
                // first load is left to Init and OnLoad. This step only fills in controls the new
                // size has room for.
                DisplayItemsChildren();
            }
        }
        /// <summary>
        /// 将ItemSource中的数据显示出来
        /// </summary>
        private void DisplayItemsChildren()
        {
            // Queued on the dispatcher, so it reads ItemSource and DisplayItemNumber when it runs,
            // not when it is called. Controls already in Children keep their position and missing
            // ones are appended, so Children follows playlist order only when the build starts
            // from an empty panel.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.Block)
                {
                    int i = 0;
                    // j walks every playlist entry and i counts only the shown ones. Example: with
                    // a cap of 6 and two filtered entries among the first eight, the loop stops at
                    // j = 8.
                    for (int j = 0; j < ItemSource.Count; ++j)
                    {
                        if (i >= DisplayItemNumber) { break; }
                        PlaylistItem item = ItemSource.MediaFiles[j];
                        if (item.mediaFile != null && !item.Filtered)
                        {
                            ++i;
                            // A viewer created for the other display style fails this cast.
                            // Switching style therefore creates a new tile and replaces the
                            // entry's Viewer.
                            ListItemThumb Viewer = item.mediaFile.Viewer as ListItemThumb;
                            if (Viewer == null)
                            {
                                Viewer = new ListItemThumb();
                                Viewer.Width = PublicStaticParams.ListItemThumbWidth;
                                Viewer.Height = PublicStaticParams.ListItemThumbHeight;
                                Viewer.mediaFileInfo = item.mediaFile;
                                Viewer.MouseDown += new MouseButtonEventHandler(Thumb_MouseDown);
                                Viewer.MouseDoubleClick += new MouseButtonEventHandler(Item_DoubleClick);
                                Viewer.ItemFavoriteClick += new ListItemThumb.ItemFavoriteClickEvent(FavoritePath_Click);
                                item.mediaFile.Viewer = Viewer;
                            }
                            //为防止单列、单行显示图标，刚开始不显示，数据完全加载之后彻底更新
                            Viewer.PlayingImg.Visibility = System.Windows.Visibility.Hidden;
                            // The marker is hidden first so that a reused tile that was marked
                            // earlier loses the mark unless it still matches the playing path.
                            if ((item.mediaFile.Path.Equals(PublicStaticParams.GlobalPlayingFilePath)) && (!PublicStaticParams.IsSenderPlayer))
                            {
                                Viewer.PlayingImg.Visibility = Visibility.Visible;
                            }
                            // A reused viewer may already be a child. WPF refuses to add an
                            // element that already has a logical parent, so it is added only when
                            // absent.
                            if (this.Children.IndexOf(Viewer) < 0)
                            {
                                this.Children.Add(Viewer);
                            }
                        }
                    }
                }
                else
                {
                    int i = 0;
                    for (int j = 0; j < ItemSource.Count; ++j)
                    {
                        if (i >= DisplayItemNumber) { break; }
                        PlaylistItem item = ItemSource.MediaFiles[j];
                        if (item.mediaFile != null && !item.Filtered)
                        {
                            ++i;
                            // Same reuse rule as the tile branch, keyed on ListStyleList instead.
                            ListStyleList Viewer = item.mediaFile.Viewer as ListStyleList;
                            if (Viewer == null)
                            {
                                Viewer = new ListStyleList();
                                Viewer.mediaFileInfo = item.mediaFile;
                                Viewer.MouseDown += new MouseButtonEventHandler(List_MouseDown);
                                Viewer.MouseDoubleClick += new MouseButtonEventHandler(Item_DoubleClick);
                                Viewer.ItemFavoriteClick += new ListStyleList.ItemFavoriteClickEvent(FavoritePath_Click);
                                Viewer.ConvertToMusicFinish += new ListStyleList.ConvertToMusicFinishEvent(ConvertToMusic);
                                item.mediaFile.Viewer = Viewer;
                            }
                            else
                            {
                                // A reused row has its convert button state refreshed. A new row
                                // gets no such call here.
                                Viewer.RefreshConvertButtonStatus();
                            }
                            //为防止单列、单行显示图标，刚开始不显示，数据完全加载之后彻底更新
                            Viewer.PlayingImg.Visibility = System.Windows.Visibility.Hidden;
                            if ((item.mediaFile.Path.Equals(PublicStaticParams.GlobalPlayingFilePath)) && (!PublicStaticParams.IsSenderPlayer))
                            {
                                Viewer.PlayingImg.Visibility = Visibility.Visible;
                            }
                            if (this.Children.IndexOf(Viewer) < 0)
                            {
                                this.Children.Add(Viewer);
                            }
                        }
                    }
                }
                // Controls that were just created or re-added show no selection or Airplay state
                // until these two passes apply it.
                RefreshSelectedItemStatus();
                RefreshAirplayGridStatus();
            }), new object[] { });
        }
        /// <summary>
        /// 设置播放源之后加载数据
        /// </summary>
        /// <param name="sender">Playlist</param>
        /// <param name="start">开始位置</param>
        /// <param name="count">数量</param>
        private void userPlaylist_OnLoad(object sender, int start, int count)
        {
            // The start and count from the event are ignored; the panel rebuilds from the first
            // entry up to its own cap. Both steps are queued, and DisplayItemsChildren queues
            // again, so the new controls appear two dispatcher turns after the event.
            if (!PublicStaticParams.IsFirstTimeLibraryClick)//首次点击Library由autoAddFiles操作进行添加，此处不需要添加
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RefreshDisplayItemNumber();
                    DisplayItemsChildren();
                }), new object[] { });
            }
        }

        /// <summary>
        /// 添加新节目到列表中：从ItemSource发出的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="mediaFile"></param>
        private void userPlaylist_OnAdd(object sender, MediaFileInfo mediaFile)
        {
            // The new control goes to index 0 whatever its position in the playlist, and
            // DisplayItemNumber is not checked. Children.Count can therefore be larger than the
            // cap.
            if (!PublicStaticParams.IsFirstTimeLibraryClick)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.Block)
                        {
                            ListItemThumb thum = new ListItemThumb();
                            thum.Width = PublicStaticParams.ListItemThumbWidth;
                            thum.Height = PublicStaticParams.ListItemThumbHeight;
                            thum.mediaFileInfo = mediaFile;
                            thum.MouseDown += new MouseButtonEventHandler(Thumb_MouseDown);
                            thum.MouseDoubleClick += new MouseButtonEventHandler(Item_DoubleClick);
                            thum.ItemFavoriteClick += new ListItemThumb.ItemFavoriteClickEvent(FavoritePath_Click);
                            mediaFile.Viewer = thum;
                            // For tiles, the playing marker also requires this panel's source to
                            // be the global playing playlist. The row branch below has no such
                            // condition.
                            if ((ItemSource == PublicStaticParams.GlobalPlayingPlayList) && 
                                (thum.mediaFileInfo.Path.Equals(PublicStaticParams.GlobalPlayingFilePath)) && 
                                (!PublicStaticParams.IsSenderPlayer))
                            {
                                thum.PlayingImg.Visibility = Visibility.Visible;
                            }
                            //每添加一个之后需要在最开始的位置插入
                            this.Children.Insert(0, thum);
                        }
                        else
                        {
                            ListStyleList list = new ListStyleList();
                            list.mediaFileInfo = mediaFile;
                            list.MouseDown += new MouseButtonEventHandler(List_MouseDown);
                            list.MouseDoubleClick += new MouseButtonEventHandler(Item_DoubleClick);
                            list.ItemFavoriteClick += new ListStyleList.ItemFavoriteClickEvent(FavoritePath_Click);
                            list.ConvertToMusicFinish += new ListStyleList.ConvertToMusicFinishEvent(ConvertToMusic);
                            mediaFile.Viewer = list;
                            if (list.mediaFileInfo.Path.Equals(PublicStaticParams.GlobalPlayingFilePath) && (!PublicStaticParams.IsSenderPlayer))
                            {
                                list.PlayingImg.Visibility = Visibility.Visible;
                            }
                            //每添加一个之后需要在最开始的位置插入
                            this.Children.Insert(0, list);
                        }

                        // 获取当前视频的时候需要更新一些别的状态
                        if (mediaFile == RecordMediaInfo)
                        {
                            // Cleared before use so the recorded item is matched at most once.
                            // SetUserVideoSelected then selects it as if it had been clicked
                            // without modifiers.
                            RecordMediaInfo = null;
                            SetUserVideoSelected(mediaFile);
                        }
                    }
                    catch (Exception exp)
                    {
                        // Errors while building the control are logged, and the item is simply
                        // left out of the panel.
                        LogHelper.WriteLog(string.Format("Error in function userPlaylist_OnAdd in PlayerWrapPanel, {0}", exp.Message));
                    }
                }), new object[] { });
            }
        }

        /// <summary>
        /// 移除节目到列表中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="mediaFile"></param>
        private void userPlaylist_OnRemove(object sender, MediaFileInfo mediaFile)
        {
            // Runs whether or not IsFirstTimeLibraryClick is set. Only a Viewer of the current
            // style is found and removed.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.Block)
                {
                    ListItemThumb Viewer = mediaFile.Viewer as ListItemThumb;
                    if (Viewer != null)
                    {
                        this.Children.Remove(Viewer);
                    }
                }
                else
                {
                    ListStyleList Viewer = mediaFile.Viewer as ListStyleList;
                    if (Viewer != null)
                    {
                        this.Children.Remove(Viewer);
                    }
                }
                // Setting SelectedItem to null runs SelectedItemChange, which removes the detail
                // control in Block style.
                if (SelectedItem == mediaFile)
                {
                    SelectedItem = null;
                }
                // The removed file is also taken out of the multi-selection so that listeners get
                // a correct count.
                if (SelectedChildren.IndexOf(mediaFile) >= 0)
                {
                    SelectedChildren.Remove(mediaFile);
                }
                if (SelectedChildrenCountChange != null)
                {
                    this.SelectedChildrenCountChange.Invoke(SelectedChildren.Count);
                }
                //可能删除之后，列表需要添加新的条目了
                if (this.Children.Count < DisplayItemNumber)
                {
                    // Raises the cap and appends the next unfiltered entries that have no control
                    // yet, so the panel fills up again after a removal.
                    DisplayItemNumberNext();
                    DisplayItemsChildren();
                }
            }), new object[] { });
        }
        /// <summary>
        /// 过滤播放列表：MediaFileInfo的Filter的值的变化会触发该函数
        /// </summary>
        /// <param name="sender"></param>
        private void userPlaylist_OnFiltered(object sender)
        {
            // Rebuilding from the top keeps the current cap. The controls themselves come from
            // whatever the Load call leads to, not from this handler.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ParentSViewer.ScrollToTop();
                this.Children.Clear();
                SelectedChildren.Clear();
                // Reloads from index 0 with the existing DisplayItemNumber, so a filtered view
                // starts with as many slots as were shown before.
                ItemSource.Load(0, DisplayItemNumber);
                if (SelectedChildrenCountChange != null)
                {
                    SelectedChildrenCountChange.Invoke(SelectedChildren.Count);
                }
            }), new object[] { });
        }

        /// <summary>
        /// The start and end indices are ignored. A sort-style full rebuild keeps the cap and
        /// scroll position, and it runs at once on the caller's thread rather than through the
        /// dispatcher.
        /// </summary>
        private void userPlaylist_OnUpdateOrder(object sender, int start, int end)
        {
            ItemsRefresh(true);
        }

        /// <summary>
        /// 自定义界面的SelectedItem依赖属性的动作
        /// 1) 播放列表中的状态改变了：显示徽标
        /// 2) 搜索列表中的视频的状态改变了：列表显示为绿色背影
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnSelectedItemChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Static callback shared by all instances. It only forwards to the instance method,
            // which subclasses can override.
            if (sender != null && sender is PlayerWrapPanel)
            {
                PlayerWrapPanel panel = sender as PlayerWrapPanel;
                // The event args carry the old and new values. Only the new value is used.
                panel.SelectedItemChange(e);
            }
        }
        /// <summary>
        /// 映射上述SelectedItem的值的改变
        /// </summary>
        /// <param name="e"></param>
        protected virtual void SelectedItemChange(DependencyPropertyChangedEventArgs e)
        {
            // In List style nothing happens for any value. Row highlighting is applied separately
            // by RefreshSelectedItemStatus.
            MediaFileInfo newMedia = e.NewValue as MediaFileInfo;
            if (newMedia == null)
            {
                if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.Block)
                {
                    // Clearing the selection removes the detail control, so the tiles close up
                    // again.
                    DeleteListItemInfo();
                }
                return;
            }
            // 需要显示详细信息的时候
            if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.Block)
            {
                // The old detail control is always removed first, which keeps at most one in
                // Children.
                DeleteListItemInfo();
                // With several items selected, no detail control is shown.
                if (SelectedChildren.Count > 1) { return; }
                // Counts every child, including any non-tile, until it reaches the tile for
                // SelectedItem. If no tile matches, index ends equal to Children.Count.
                int index = 0;
                foreach (var items in this.Children)
                {
                    if (items is ListItemThumb)
                    {
                        ListItemThumb curr = items as ListItemThumb;
                        if (curr.mediaFileInfo == SelectedItem)
                        {
                            break;
                        }
                    }
                    ++index;
                }
                // 在列表里面插入新的控件
                ListItemInfo info = new ListItemInfo();
                info.mediaFileInfo = newMedia;
                info.MouseDoubleClick += new MouseButtonEventHandler(Item_DoubleClick);
                info.ConvertToMusicFinish += new ListItemInfo.ConvertToMusicFinishEvent(ConvertToMusic);
                // 插入到当前条目的下一个位置处
                int i = index + 1 > this.Children.Count - 1 ? this.Children.Count : index + 1;
                // Inserts right after the matching tile, or appends. Example: with 5 children and
                // the tile at index 2, i is 3. With the tile at index 4, 5 exceeds 4, so i is 5.
                // With no match, index is 5 and i is 5. ArrangeOverride then draws the control
                // below that tile's row.
                this.Children.Insert(i, info);
                // MeasureOverride and RefreshDisplayItemNumber read this flag to leave the detail
                // control out of their row counts.
                HasListItemInfoControls = true;
            }
        }

        #region 鼠标事件

        /// <summary>
        /// With Ctrl, the clicked tile is toggled in or out of the selection. With Shift, a range
        /// is chosen. With no modifier, only this tile stays selected. Example: [A] clicked on A
        /// stays [A]; [A,B] clicked on A becomes [A]. The event args are never read, which allows
        /// SetUserVideoSelected to pass null.
        /// </summary>
        private void Thumb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ListItemThumb item = sender as ListItemThumb;
                if (item == null) { return; }
                // Ctrl takes priority over Shift when both are held.
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    ShiftKeyDown = false;
                    if (SelectedChildren.IndexOf(item.mediaFileInfo) >= 0)
                    {
                        SelectedChildren.Remove(item.mediaFileInfo);
                    }
                    else
                    {
                        SelectedChildren.Add(item.mediaFileInfo);
                    }
                }
                else if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    //shift是辅助键，需要丰富点击事件，与控件本身的响应动作没有关系
                    //之前点击的控件无论有多少条数不会被清空，但是如果没有点击控件仅仅是按下了Shift键 则之前选择的控件会被清空
                    ShiftMultiSelectChildren(item.mediaFileInfo);
                    // Set after the range is chosen, so the next Shift click knows the previous
                    // click also used Shift.
                    ShiftKeyDown = true;
                }
                else
                {
                    // 同时按下的不是上述两个键：表示新值仅仅选中这一个条目
                    ShiftKeyDown = false;
                    // An existing single selection of this same tile is left as it is, so the list
                    // is not rebuilt needlessly.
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
                }
                // Raised for every branch, including clicks that did not change the selection.
                if (SelectedChildrenCountChange != null)
                {
                    this.SelectedChildrenCountChange.Invoke(SelectedChildren.Count);
                }
            }
            catch (Exception exp)
            {
                LogHelper.WriteLog(string.Format("Error in function Thumb_MouseDown in PlayerWrapPanel, {0}", exp.Message));
            }
        }
        /// <summary>
        /// Applies the same Ctrl, Shift and plain-click rules as Thumb_MouseDown, for list rows.
        /// </summary>
        private void List_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ListStyleList item = sender as ListStyleList;
                if (item == null) { return; }
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    ShiftKeyDown = false;
                    if (SelectedChildren.IndexOf(item.mediaFileInfo) >= 0)
                    {
                        SelectedChildren.Remove(item.mediaFileInfo);
                    }
                    else
                    {
                        SelectedChildren.Add(item.mediaFileInfo);
                    }
                }
                else if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    ShiftMultiSelectChildren(item.mediaFileInfo);
                    ShiftKeyDown = true;
                }
                else
                {
                    ShiftKeyDown = false;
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
                }

                if (SelectedChildrenCountChange != null)
                {
                    this.SelectedChildrenCountChange.Invoke(SelectedChildren.Count);
                }

            }
            catch (Exception exp)
            {
                LogHelper.WriteLog(string.Format("Error in function List_MouseDown in PlayerWrapPanel, {0}", exp.Message));
            }
        }
        // 利用辅助键Shift的不重复时的选择
        private void ShiftMultiSelectChildren(MediaFileInfo currentMedia)
        {
            // Positions are indices into ItemSource.MediaFiles, so filtered and empty entries
            // count too. With nothing selected, the range runs from entry 0 to the clicked one. If
            // the clicked file is not found, end stays -1 and the selection stays empty.
            if (SelectedChildren.Count == 0)
            {
                int start = -1, end = -1;
                start = 0;
                int i = 0;
                foreach (var item in ItemSource.MediaFiles)
                {
                    if (item.mediaFile == currentMedia)
                    {
                        end = i;
                        break;
                    }
                    ++i;
                }
                AddToSelectedChildren(start, end);
                return;
            }
            // start1 and end1 locate the first and last entries of SelectedChildren in insertion
            // order, which after Ctrl clicks need not be the lowest and highest positions.
            int start1 = -1, end1 = -1, start2 = -1;
            int j = 0;
            foreach (var item in ItemSource.MediaFiles)
            {
                if (item.mediaFile == SelectedChildren[0])
                {
                    start1 = j;
                    break;
                }
                ++j;
            }
            j = 0;
            foreach (var item in ItemSource.MediaFiles)
            {
                if (item.mediaFile == SelectedChildren[SelectedChildren.Count - 1])
                {
                    end1 = j;
                    break;
                }
                ++j;
            }
            j = 0;
            foreach (var item in ItemSource.MediaFiles)
            {
                if (item.mediaFile == currentMedia)
                {
                    start2 = j;
                    break;
                }
                ++j;
            }

            int temp;
            // Puts the two ends in playlist order, so a range built from a later click back to an
            // earlier one works the same way.
            if (start1 > end1)
            {
                temp = start1;
                start1 = end1;
                end1 = temp;
            }

            // The click lies before the selection. Example: with [5..7] selected, a click on 2
            // gives 2..5, or 2..7 when the previous click also used Shift.
            if (start2 < start1)
            {
                if (ShiftKeyDown)
                {
                    AddToSelectedChildren(start2, end1);
                }
                else
                {
                    AddToSelectedChildren(start2, start1);
                }
                return;
            }
            // The click lies after the selection. Example: with [5..7] selected, a click on 9
            // gives 7..9, or 5..9 when the previous click also used Shift.
            if (start2 > end1)
            {
                if (ShiftKeyDown)
                {
                    AddToSelectedChildren(start1, start2);
                }
                else
                {
                    AddToSelectedChildren(end1, start2);
                }
                return;
            }
            // A click inside the range shrinks it to start..click. Example: with [5..7] selected,
            // a click on 6 gives 5..6.
            AddToSelectedChildren(start1, start2);
        }
        /// <summary>
        /// Replaces the whole selection with the inclusive run of playlist entries, including
        /// filtered ones. If start is greater than end, the selection is left empty.
        /// </summary>
        private void AddToSelectedChildren(int start, int end)
        {
            SelectedChildren.Clear();
            for (int i = start; i <= end; i++)
            {
                SelectedChildren.Add(ItemSource.MediaFiles[i].mediaFile);
            }
        }

        /// <summary>
        /// Selects every playlist entry, including filtered ones and entries that have no control
        /// yet. With no source or an empty list, the previous selection stays unchanged.
        /// </summary>
        public void SelectedAllChildren()
        {
            if ((ItemSource != null) && (ItemSource.Count > 0))
            {
                AddToSelectedChildren(0, ItemSource.Count - 1);
            }
            // Only a single item becomes SelectedItem, which in Block style shows its detail
            // control.
            if (SelectedChildren.Count == 1)
            {
                SelectedItem = SelectedChildren.Last();
            }
            else
            {
                SelectedItem = null;
            }
            RefreshSelectedItemStatus();
            if (SelectedChildrenCountChange != null)
            {
                this.SelectedChildrenCountChange.Invoke(SelectedChildren.Count);
            }
        }
        /// <summary>
        /// 刷新Thumb选择界面UI的显示：
        /// 在Children发生改变或者SelectedChildren发生改变的时候需要重新刷新状态
        /// </summary>
        private void RefreshSelectedItemStatus()
        {
            // Draws the selection state onto existing children. Block tiles get a border 4 units
            // larger than the image area, and list rows get a background brush. Only controls of
            // the current style are touched.
            if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.Block)
            {
                foreach (var item in this.Children)
                {
                    ListItemThumb currentItem = item as ListItemThumb;
                    if (currentItem != null)
                    {
                        if (SelectedChildren.IndexOf(currentItem.mediaFileInfo) >= 0)
                        {
                            // This checks for the shared Brushes.Black instance, by reference.
                            // When it matches, the border follows the image grid instead of the
                            // shot image.
                            if (currentItem.ImageGrid.Background == Brushes.Black)
                            {
                                currentItem.ShotBorder.Width = currentItem.ImageGrid.ActualWidth + 4;
                                currentItem.ShotBorder.Height = currentItem.ImageGrid.ActualHeight + 4;
                            }
                            else
                            {
                                currentItem.ShotBorder.Width = currentItem.ShotImage.ActualWidth + 4;
                                currentItem.ShotBorder.Height = currentItem.ShotImage.ActualHeight + 4;
                            }
                            currentItem.ShotBorder.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // Deselected tiles also get a transparent border background as well as
                            // being hidden.
                            currentItem.ShotBorder.Background = Brushes.Transparent;
                            currentItem.ShotBorder.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
            else
            {
                foreach (var item in this.Children)
                {
                    ListStyleList list = item as ListStyleList;
                    if (list != null)
                    {
                        if (SelectedChildren.IndexOf(list.mediaFileInfo) >= 0)
                        {
                            // The brush is looked up each time, and FindResource throws if the key
                            // cannot be found in the resource tree.
                            list.BackGrid.Background = (Brush)this.FindResource("PlaylistItem_Selected_Color");
                        }
                        else
                        {
                            list.BackGrid.Background = Brushes.Transparent;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Applies only in List style. A row shows its Airplay grid while sender mode is on and
        /// CheckAirSenderFile returns false for its path.
        /// </summary>
        private void RefreshAirplayGridStatus()
        {
            if (PublicStaticParams.ListDisplayStyle != PublicStaticParams.EnumListStyle.Block)
            {
                foreach (var item in this.Children)
                {
                    ListStyleList list = item as ListStyleList;
                    if (list != null)
                    {
                        if (PublicStaticParams.IsSenderPlayer && (!PublicStaticParams.CheckAirSenderFile(list.mediaFileInfo.Path)))
                        {
                            list.AirGrid.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            list.AirGrid.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
        }
        #endregion 鼠标事件

        /// <summary>
        /// 删除ListItemInfo控件
        /// </summary>
        private void DeleteListItemInfo()
        {
            // Removes the first ListItemInfo found. The loop stops right after the removal so it
            // does not go on over a collection that has just changed.
            foreach (var item in this.Children)
            {
                ListItemInfo info = item as ListItemInfo;
                if (info != null)
                {
                    this.Children.Remove(info);
                    this.HasListItemInfoControls = false;
                    break;
                }
            }
        }
        /// <summary>
        /// 收藏通知回调函数
        /// </summary>
        /// <param name="mediaFile"></param>
        private void FavoritePath_Click(MediaFileInfo mediaFile)
        {
            // Favorite clicks from tiles and rows end up here, and are passed on only when a
            // manager has been assigned.
            if (playlistManager != null)
            {
                playlistManager.UpdateFavorite(mediaFile);
            }
        }

        /// <summary>
        /// Airplay开关
        /// </summary>
        public void IsSenderPlayerChanged()
        {
            // In Block style only the ListItemInfo detail control has an Airplay grid to update,
            // and tiles are left alone. In List style every row is updated, the same way
            // RefreshAirplayGridStatus does.
            if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.Block)
            {
                if (!PublicStaticParams.IsSenderPlayer)
                {
                    foreach (var item in this.Children)
                    {
                        ListItemInfo list = item as ListItemInfo;
                        if (list != null)
                        {
                            list.AirGrid.Visibility = Visibility.Hidden;
                        }
                    }
                }
                else
                {
                    foreach (var item in this.Children)
                    {
                        ListItemInfo list = item as ListItemInfo;
                        if (list != null)
                        {
                            list.AirGrid.Visibility = Visibility.Visible;
                            // 在当前的Airplay的列表中，重复的条目不需要隐藏Airplay的Grid
                            if (PublicStaticParams.CheckAirSenderFile(list.mediaFileInfo.Path))
                            {
                                list.AirGrid.Visibility = Visibility.Hidden;
                                // There is at most one detail control, so stopping after it
                                // changes nothing else.
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                if (!PublicStaticParams.IsSenderPlayer)
                {
                    foreach (var item in this.Children)
                    {
                        ListStyleList list = item as ListStyleList;
                        if (list != null)
                        {
                            list.AirGrid.Visibility = Visibility.Hidden;
                        }
                    }
                }
                else
                {
                    foreach (var item in this.Children)
                    {
                        ListStyleList list = item as ListStyleList;
                        if (list != null)
                        {
                            list.AirGrid.Visibility = Visibility.Visible;
                            // 在当前的Airplay的列表中，重复的条目不需要隐藏Airplay的Grid
                            if (PublicStaticParams.CheckAirSenderFile(list.mediaFileInfo.Path))
                            {
                                list.AirGrid.Visibility = Visibility.Hidden;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// List Item 双击响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Tiles, rows and the detail control all raise the same event with no arguments. Any
            // other sender is ignored.
            if (sender == null) { return; }
            ListItemThumb thumb = sender as ListItemThumb;
            if (thumb != null)
            {
                if (PlayListItemDoubleClick != null)
                {
                    PlayListItemDoubleClick.Invoke();
                }
            }
            else
            {
                ListStyleList list = sender as ListStyleList;
                if (list != null)
                {
                    if (PlayListItemDoubleClick != null)
                    {
                        PlayListItemDoubleClick.Invoke();
                    }
                }
                else
                {
                    ListItemInfo info = sender as ListItemInfo;
                    if ((info != null) && (PlayListItemDoubleClick != null))
                    {
                        PlayListItemDoubleClick.Invoke();
                    }
                }
            }
        }
        /// <summary>
        /// 转换Music的回调函数
        /// </summary>
        /// <param name="media"></param>
        private void ConvertToMusic(MediaFileInfo media, string audOutput, string source)
        {
            // The UI reset is queued, but the outer event further down fires at once. Controls are
            // matched by PIN, and only the first match is reset.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (media == null) { return; }
                // In Block style only the detail control shows conversion progress, so the tiles
                // are not searched.
                if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.Block)
                {
                    foreach (var item in this.Children)
                    {
                        ListItemInfo info = item as ListItemInfo;
                        if ((info != null) && (info.mediaFileInfo.PIN == media.PIN))
                        {
                            info.ConverProgressBar.Visibility = Visibility.Hidden;
                            info.ConverButton.Visibility = Visibility.Visible;
                            info.ConverProgressBar.Value = 0;
                            break;
                        }
                    }
                }
                else
                {
                    foreach (var item in this.Children)
                    {
                        ListStyleList list = item as ListStyleList;
                        if ((list != null) && (list.mediaFileInfo.PIN == media.PIN))
                        {
                            list.ConvertThreadRunning = false;
                            list.ConverProgressBar.Value = 0;
                            list.ConverProgressBar.Visibility = Visibility.Hidden;
                            list.ConverButton.Visibility = Visibility.Visible;
                            // After a conversion the convert area stays visible only while the
                            // cursor is over the row.
                            list.ConvertGrid.Visibility = list.IsMouseIn ? Visibility.Visible : Visibility.Collapsed;
                            break;
                        }
                    }
                }
            }), new object[] { });
            // Called outside the queued action, so listeners are notified even when media is null.
            if (ConvertToMusicFinish != null)
            {
                ConvertToMusicFinish.Invoke(audOutput, source);
            }
        }

        /// <summary>
        /// 刷新play状态
        /// </summary>
        public void RefreshPlayingState()
        {
            // Only controls of the current style are updated. The style is read for every child,
            // but it is the same value for all of them.
            foreach (var item in this.Children)
            {
                if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.Block)
                {
                    ListItemThumb thumb = item as ListItemThumb;
                    if (thumb != null)
                    {
                        // Everything is hidden first, so a file that stopped playing loses its
                        // marker.
                        thumb.PlayingImg.Visibility = Visibility.Hidden;//默认不可见
                        if ((thumb.mediaFileInfo != null) && (thumb.mediaFileInfo.Path.Equals(PublicStaticParams.GlobalPlayingFilePath)) && (!PublicStaticParams.IsSenderPlayer))
                        {
                            thumb.PlayingImg.Visibility = Visibility.Visible;//只有播放文件才可见
                        }
                    }
                }
                else
                {
                    ListStyleList list = item as ListStyleList;
                    if (list != null)
                    {
                        list.PlayingImg.Visibility = Visibility.Hidden;//默认不可见
                        if ((list.mediaFileInfo != null) && (list.mediaFileInfo.Path.Equals(PublicStaticParams.GlobalPlayingFilePath)) && (!PublicStaticParams.IsSenderPlayer))
                        {
                            list.PlayingImg.Visibility = Visibility.Visible;//只有播放文件才可见
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 更新显示内容的条数：Block模式下增加三行，List模式下增加一屏的条目数
        /// </summary>
        private void DisplayItemNumberNext()
        {
            // 当前信息不足以支撑增加列表项目
            if ((ParentSViewer == null) || (ItemSource == null) || ItemSource.Count <= 0) { return; }
            // Block style adds three rows. Example: 4 columns and a cap of 12 give 24, or 21 when
            // the list holds 20 entries, since the clamp is count + 1. With 0 columns nothing is
            // added.
            if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.Block)
            {
                DisplayItemNumber += (Columns * 3);
                if (DisplayItemNumber > ItemSource.Count + 1) { DisplayItemNumber = ItemSource.Count + 1; }
            }
            else
            {
                //防止MainHeight>=100时展示的List items太少
                double mainheight = ParentSViewer.ActualHeight;
                // List style adds one screen of rows. Example: a viewer 500 high with rows 40 high
                // adds 12, since the division truncates.
                int visibleRows = (int)(mainheight/PublicStaticParams.ListStyleListHeight);
                DisplayItemNumber = (DisplayItemNumber + visibleRows);
                // The clamp uses ItemSource.Count, which includes filtered entries, so the cap can
                // stay above the number of rows actually shown.
                if (DisplayItemNumber > ItemSource.Count) { DisplayItemNumber = ItemSource.Count; }
            }
        }
        /// <summary>
        /// Update the next step count
        /// 也可以在数据源发生改变的时候调用，在布局大小发生变化的时候调用等这些涉及到界面布局的改变的情况
        /// </summary>
        private void RefreshDisplayItemNumber()
        {
            // With no viewer or no source there is nothing to measure, and the cap stays
            // unchanged.
            if ((ParentSViewer == null) || (ItemSource == null)) { return; }
            // An empty panel starts over from the viewport size, which can also lower the cap.
            if (this.InternalChildren.Count <= 0)
            {
                InitDisplayItemNumber(); return;
            }
            if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.Block)
            {
                // Whole columns only. Example: width 850 with 200-wide thumbs gives 4.
                Columns = (int)(ParentSViewer.ActualWidth / PublicStaticParams.ListItemThumbWidth); //计算当前列数

                double viewHeight = ParentSViewer.ViewportHeight;//Scroller Top定位点边界距离垂直方向ScrollViewer底部边界的距离
                // Rows needed to cover the viewport, rounded up. Example: 650 high with 200-high
                // thumbs gives 3 remainder 50, so 4. Both values are truncated to int before
                // dividing.
                int thumbRow = ((int)viewHeight % (int)PublicStaticParams.ListItemThumbHeight) == 0 ? ((int)viewHeight / (int)PublicStaticParams.ListItemThumbHeight) : ((int)viewHeight / (int)PublicStaticParams.ListItemThumbHeight + 1);
                // The tile count without the detail control, used only when that control is
                // present.
                int sum = this.InternalChildren.Count - 1;//恰好显示的Thumb出现了多余list的情况这对柑橘调整界面大小的时候的影响

                // Rows the existing children fill, rounded up. The ListItemInfo control is not a
                // tile, so one child is left out of the count while it is present. Example: 13
                // children including the info control and 4 columns give 12 tiles, so 3 rows;
                // without it, 13 tiles give 4 rows. A viewer narrower than one thumb has no
                // columns, so it has no rows and the integer modulo is skipped.
                int lastRow = (Columns <= 0) ? 0 : HasListItemInfoControls ? (((sum % Columns) == 0) ? (sum / Columns) : (sum / Columns + 1)) : (((this.InternalChildren.Count % Columns) == 0) ? (this.InternalChildren.Count / Columns) : (this.InternalChildren.Count / Columns + 1));

                // At least enough rows to fill the viewport, so a small first batch still fills
                // the screen.
                lastRow = (lastRow < thumbRow) ? thumbRow : lastRow; //最后以个判断天假是为了和initDisplayItemNumber函数配合初始化。

                int NumberItems = Columns * lastRow;
                // Never lowers the cap. Example: 4 columns and 4 rows give 16, which replaces a
                // cap of 12 but not one of 20.
                DisplayItemNumber = (NumberItems >= DisplayItemNumber) ? NumberItems : DisplayItemNumber;
            }
            else
            {
                //以ViewportHeight/ListStyleListhHeight得到的行数为基数显示条目
                double viewHeight = ParentSViewer.ViewportHeight;//Scroller Top定位点边界距离垂直方向ScrollViewer底部边界的距离                                              
                // Rows needed to cover the viewport, rounded up. Example: 410 high with rows 40
                // high gives 10 remainder 10, so 11.
                int thumbRow = ((int)viewHeight % (int)PublicStaticParams.ListStyleListHeight) == 0 ? 
                        ((int)viewHeight / (int)PublicStaticParams.ListStyleListHeight) : ((int)viewHeight / (int)PublicStaticParams.ListStyleListHeight + 1);
                // Takes the larger of the existing controls and the current cap. Rows added by
                // OnAdd beyond the cap are therefore kept in the count.
                int NumberItems = (this.InternalChildren.Count >= DisplayItemNumber) ? this.InternalChildren.Count : DisplayItemNumber;
                // Then makes sure at least one viewport of rows is allowed.
                DisplayItemNumber = (NumberItems < thumbRow) ? thumbRow : NumberItems;
            }
        }
        /// <summary>
        /// 初始化界面显示本次需要加载的控件数量，由函数调用初始化界面的显示方式。
        /// </summary>
        private void InitDisplayItemNumber()
        {            
            // Columns come from the viewer's total width, rows from its viewport height.
            double width = ParentSViewer.ActualWidth;
            double height = ParentSViewer.ViewportHeight;
            if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.Block)
            {
                Columns = (int)(width / PublicStaticParams.ListItemThumbWidth);
                // Rows rounded up. Example: 4 columns and a 650-high viewport with 200-high thumbs
                // give 4 rows, so a cap of 16.
                int row = (((int)height % (int)PublicStaticParams.ListItemThumbHeight) == 0) ? ((int)height / (int)PublicStaticParams.ListItemThumbHeight) : ((int)height / (int)PublicStaticParams.ListItemThumbHeight + 1);
                // A product of zero or less falls back to ThumbRecordDisplayCount. This happens
                // with a width below one thumb (0 columns) or a viewport not measured yet (0
                // rows).
                DisplayItemNumber = ((Columns * row) <= 0) ? PublicStaticParams.ThumbRecordDisplayCount : (Columns * row);
            }
            else
            {
                // Rows rounded up. Example: a 410-high viewport with rows 40 high gives 11.
                int row = (((int)height % (int)PublicStaticParams.ListStyleListHeight) == 0) ? ((int)height / (int)PublicStaticParams.ListStyleListHeight) : ((int)height / (int)PublicStaticParams.ListStyleListHeight + 1);
                // Same fallback for rows: a zero viewport height uses ListRecordDisplayCount.
                DisplayItemNumber = (row <= 0) ? PublicStaticParams.ListRecordDisplayCount : row;
            }
        }
        #region MeasureOverride：父容器算出来子控件需要的大小或者查询子项的还需要的空间
        /// <summary>
        /// 计算界面需要的显示的空间大小，一但这里发生变化界面也会自动的调整界面大小，但其实界面是还没有完全出来的
        /// </summary>
        /// <param name="constraint">父容器（或逻辑树中父容器）的怎样影响子项目度量</param>
        /// <returns>返回estimated尺寸</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // The result carries only a height, worked out from child counts and fixed item
            // heights. Children are not asked for their sizes, and the width stays 0.
            Size size = new Size();
            // 无子空间，无需在实现对应UI加载的元素
            if (InternalChildren.Count <= 0)
            {
                size.Height = 0;
                return size;
            }
            // Tile rows are used only in Block style with at least one column. Otherwise every
            // child counts as one list row.
            if ((PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.Block) && (Columns > 0))
            {
                if (HasListItemInfoControls)
                {
                    // The detail control is not a tile, so it is left out of the row count and
                    // adds its own fixed height. Example: 13 children including it, with 4
                    // columns, give 3 rows plus ListItemInfoHeight.
                    Rows = ((InternalChildren.Count - 1) % Columns) == 0 ? (InternalChildren.Count - 1) / Columns : (InternalChildren.Count - 1) / Columns + 1;
                    // 动态增加的窗口不会一行排满
                    size.Height = Rows * PublicStaticParams.ListItemThumbHeight + PublicStaticParams.ListItemInfoHeight;
                }
                else
                {
                    Rows = (InternalChildren.Count % Columns) == 0 ? (InternalChildren.Count) / Columns : (InternalChildren.Count) / Columns + 1;
                    // Rows rounded up. Example: 9 tiles in 4 columns give 3 rows.
                    size.Height = Rows * PublicStaticParams.ListItemThumbHeight;
                }
            }
            else
            {
                // Every child is one row. Example: 25 children with rows 40 high give 1000.
                Rows = InternalChildren.Count;
                size.Height = Rows * PublicStaticParams.ListStyleListHeight;
            }
            return size;
        }
        #endregion
        #region ArrangeOverride: 对子控件进行布局
        /// <summary>
        /// 当SelectedItem发生变化的时候可能被重新调用
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Reset on every pass because IsMouseOverTarget reads it during drag and drop, and a
            // stale gap would widen the hit area.
            InterVal = 0; //重新布局需要计算剩余空间，之前的数据不能保留，必须重新计算。
            // Stacks the rows top to bottom at full width.
            if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.List)
            {
                double yPos = 0;
                foreach (UIElement child in InternalChildren)
                {
                    // Rectangle children are skipped: they are neither arranged nor given space.
                    if (child as Rectangle != null)
                    {
                        continue;
                    }
                    child.Arrange(new Rect(0, yPos, finalSize.Width, PublicStaticParams.ListStyleListHeight));
                    yPos += PublicStaticParams.ListStyleListHeight;
                }
            }
            else
            {
                // Without a column count the tiles cannot be placed, so nothing is arranged.
                if (Columns <= 0) { return finalSize; }
                double curX = 0;
                double curY = 0;
                double pos = 0;

                // Spreads the spare width evenly as a gap after each tile. Example: width 850 with
                // 4 tiles 200 wide gives 50 / 4 = 12.5.
                InterVal = (finalSize.Width - Columns * PublicStaticParams.ListItemThumbWidth) / Columns;
                if (InternalChildren.Count <= Columns)
                {
                    // A single short row uses a fixed gap of 10 instead of stretching the tiles
                    // across the width.
                    InterVal = 10; //当前界面只有一行的时候设定间隔为10
                }
                foreach (UIElement child in InternalChildren)
                {
                    if (child as Rectangle != null)
                    {
                        continue;
                    }
                    ListItemInfo info = child as ListItemInfo;
                    if (info != null)
                    {
                        // The detail control goes below the row being filled, at full width. The
                        // non-zero pos tells the next row break to also step over the detail
                        // height.
                        pos = curY + PublicStaticParams.ListItemThumbHeight;
                        child.Arrange(new Rect(0, pos, finalSize.Width, PublicStaticParams.ListItemInfoHeight));
                    }
                    else
                    {
                        // Wraps when the next tile would run past the edge. Example: with 200-wide
                        // tiles and a 12.5 gap in 850, the fourth tile starts at 637.5 and fits,
                        // and the fifth would start at 850 and wraps.
                        if ((curX + PublicStaticParams.ListItemThumbWidth) > finalSize.Width) //判断还需要是节目，横向超过一行排列到下一行
                        {
                            if (pos > 0)//最后的设置回归0
                            {
                                // The row that holds the detail control is followed by that
                                // control's height before the next row starts, and pos is cleared
                                // so this happens only once.
                                curY += (PublicStaticParams.ListItemThumbHeight + PublicStaticParams.ListItemInfoHeight);
                                pos = 0;
                            }
                            else
                                curY += PublicStaticParams.ListItemThumbHeight;
                            curX = 0;
                        }
                        // Tiles keep their fixed size. Only the horizontal gap between them
                        // changes with the width.
                        child.Arrange(new Rect(curX, curY, PublicStaticParams.ListItemThumbWidth, PublicStaticParams.ListItemThumbHeight));
                        curX += (PublicStaticParams.ListItemThumbWidth + InterVal); //按照条目顺序，进行排列，可以考虑不用垂直方向的偏移，直接使用递增的方式进行排列。
                    }
                }
            }
            return finalSize;
        }
        #endregion
        #region 拖拽实现
        /// <summary>
        /// 拖拽函数：
        /// 1. dragDrop.DoDragDrop() 开始移动拖动，在执行过程中应用程序一直无响应，需要仔细考虑时机。直到拖拽释放为止
        /// 2. PreviewMouseLeftButtonDown、PreviewMouseLeftButtonUp 左键点击相关事件的处理，让txt内容不能被选中
        /// 3. PreviewMouseMove 鼠标移动的时候处理关键的逻辑，执行Dragdrop动作
        /// 4. Drop 响应拖拽释放之后需要执行的动作，比如：用户拖拽之后需要将列表顺序重新按照用户的需求进行调校
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListDrop(object sender, DragEventArgs e)
        {
            // Index is the position in Children under the cursor, or -1. toIndex is the playlist
            // index whose Viewer is that control. It stays -1 on empty space or on the detail
            // control, which is no entry's Viewer.
            int Index = GetCurrentIndex(new GetPositionDelegate(e.GetPosition));
            List<int> selectedIndex = new List<int>();
            int toIndex = -1;
            UserControl item = null;
            // 刷新拖拽释放之后的数据列表顺序
            if (Index >= 0)
            {
                // Children are read as UserControl, and anything else gives null, which leaves
                // toIndex at -1.
                item = this.Children[Index] as UserControl;
            }
            // Collects the selected entries' playlist indices in ascending order, whatever order
            // they were clicked in.
            for (int i = 0; i < ItemSource.MediaFiles.Count; i++)
            {
                if (ItemSource.MediaFiles[i].mediaFile != null)
                {
                    if (SelectedChildren.IndexOf(ItemSource.MediaFiles[i].mediaFile) >= 0)
                    {
                        selectedIndex.Add(i);
                    }
                    if ((item != null) && (ItemSource.MediaFiles[i].mediaFile.Viewer == item))
                    {
                        toIndex = i;
                    }
                }
            }
            if (selectedIndex.Count > 0)
            {
                // The move is done by the playlist. The panel is rebuilt only through the
                // OnUpdateOrder event, if the playlist raises it.
                ItemSource.UpdateIndex(selectedIndex.ToArray(), toIndex);
            }
            // Cleared so the next mouse move does not start another drag without a new button
            // press.
            Dragging = false;
        }
        /// <summary>
        /// 鼠标移动：主要用于执行拖拽函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // EnumListStyle.List情况下不执行拖拽
            if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.List)
            {
                return;
            }

            // 当前列表内容为空
            if (this.Children.Count <= 0)
            {
                return;
            }

            // Both conditions are needed: Dragging is armed by the preview press and cleared on
            // release or drop.
            if ((e.LeftButton == MouseButtonState.Pressed) && Dragging)
            {
                var position = e.GetPosition(this);
                var delta = position - MousePoint;
                // Uses the system drag thresholds, so a small jitter during a click does not start
                // a drag.
                if ((Math.Abs(delta.X) > SystemParameters.MinimumHorizontalDragDistance) || (Math.Abs(delta.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    // Clearing SelectedItem removes the detail control, which is not an entry, so
                    // it cannot be dragged or hit during the drag.
                    SelectedItem = null;
                    RefreshSelectedItemStatus();
                    var allowDrag = DragDropEffects.Move;
                    // The payload is the integer 0. ListDrop ignores it and reads what moves from
                    // SelectedChildren.
                    DragDrop.DoDragDrop(this, 0, allowDrag);
                }
            }
        }
        /// <summary>
        /// 鼠标释放：当移动距离不足以满足拖拽函数（DragDrop.DoDragDrop）要求的距离，直接进行选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Runs before the child's own handlers for the release, and uses the selection already
            // updated by the earlier MouseDown. Exactly one selected item becomes SelectedItem,
            // and any other count clears it.
            if (SelectedChildren.Count == 1)
            {
                SelectedItem = SelectedChildren.Last();
            }
            else
            {
                SelectedItem = null;
            }
            RefreshSelectedItemStatus();
            Dragging = false;
        }
        /// <summary>
        /// 鼠标按下：记录按下的位置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press position is stored in panel coordinates, the same space
            // ListPreviewMouseMove measures in.
            MousePoint = e.GetPosition(this);
            Dragging = true;
        }
        /// <summary>
        /// 拖拽执行过程中根据Index获取条目的UserControl
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private UserControl GetListViewItem(int index)
        {
            // Out-of-range indices and non-UserControl children both give null.
            if ((this.Children.Count <= index) || (index < 0))
            {
                return null;
            }
            return this.Children[index] as UserControl;
        }
        /// <summary>
        /// 拖拽执行过程中根据鼠标的当前位置找到对应的Index
        /// this.Children.Count是控件数量
        /// </summary>
        /// <param name="getPosition"></param>
        /// <returns></returns>
        private int GetCurrentIndex(GetPositionDelegate getPosition)
        {
            // Returns the first child, in Children order, whose widened bounds contain the cursor,
            // or -1 when none does.
            int index = -1;
            for (int i = 0; i < this.Children.Count; ++i)
            {
                UserControl item = this.GetListViewItem(i);
                if (this.IsMouseOverTarget(item, getPosition))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }
        /// <summary>
        /// 判断Point是不是在控件矩阵的范围内
        /// </summary>
        /// <param name="target"></param>
        /// <param name="getPosition"></param>
        /// <returns></returns>
        private bool IsMouseOverTarget(Visual target, GetPositionDelegate getPosition)
        {
            // Bounds are in the child's own coordinates, matching the position read relative to
            // it. Widening by InterVal makes the gap to the right of a tile count as that tile.
            Rect bounds = VisualTreeHelper.GetDescendantBounds(target);
            bounds.Width += InterVal;
            Point mousePos = getPosition((IInputElement)target);
            return bounds.Contains(mousePos);
        }
        #endregion
        #region Perspective Playlist

        // 让应用关闭之前选择的条目高亮显示
        public void SetUserVideoSelected(MediaFileInfo info)
        {
            // Finds the first control of the current style for this file and clicks it in code
            // with null args, which the click handlers never read. If no control exists, the
            // selection is left unchanged.
            foreach (var item in this.Children)
            {
                if (PublicStaticParams.ListDisplayStyle == PublicStaticParams.EnumListStyle.Block)
                {
                    ListItemThumb thumb = item as ListItemThumb;
                    if ((thumb == null) || (thumb.mediaFileInfo != info))
                    {
                        continue;
                    }
                    // A plain click replaces any other single or multiple selection with this one
                    // file.
                    Thumb_MouseDown(thumb, null);
                    break;
                }
                else
                {
                    ListStyleList list = item as ListStyleList;
                    if ((list != null) && (list.mediaFileInfo == info))
                    {
                        List_MouseDown(list, null);
                        break;
                    }
                }
            }
            // Applies the highlight at once, since no mouse release follows to do it.
            RefreshSelectedItemStatus();
        }
        #endregion
        #endregion
    }
}
