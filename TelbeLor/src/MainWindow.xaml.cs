/*
 * Runs the main player window. The constructor applies a one-time language setting, loads the
 * language resources, builds the XAML, hooks up button, menu, drag-drop and window events, and
 * then runs a fixed sequence of initialisers. Two dependency properties drive the UI. A change to
 * PlayingWindowType picks which grid is visible, sets the opacity of this window and of the
 * companion ControlWin, and may reset the window size. A change to VlcMediaState updates the
 * play/pause button, returns to the default view on stop, loops or stops at the end of an item,
 * and shows or hides the animated pause overlay. WindowTypeChange stores PreviousWindowType so a
 * later Playing state can restore the view that a stop replaced.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using TelbeLor.global;
using TelbeLor.style;
using TelbeLor.youtube;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using NewPlaylist;
using System.Security.Policy;
using LibAirplayWrapper;
using clrVerification;
using Upgrade;
using Declarations;

namespace TelbeLor
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Companion control window. WindowTypeChange sets its opacity and MediaStateChange swaps
        /// its PlayButton style, both without a null check, so it must be assigned before either
        /// dependency property changes.
        /// </summary>
        public ControlWindow ControlWin;

        private AutoUpgradeWindow DownloadWindow;
        private readonly int cornerWidth = 5;

        private System.Windows.Point mousePoint = new System.Windows.Point();
        public Airplay airPlay;
        public PlaylistManager playlistManager;
        public NewPlaylist.Playlist SelectedPlaylist;
        public MediaFileInfo SelectedMediaFileInfo;

        private IntPtr OwnerHandle = IntPtr.Zero;
        private IntPtr Handle = IntPtr.Zero;

        private SettingConfigXml XmlInstance;
        private UpgradeHelper UpgradeTd;
        private VlcPlayer vlcPlayer;

        private List<YDThreading> YDThreadingDownloadingList;
        private List<YDThreadingWaiting> YDThreadingWaitingList;

        private object SyncObject = new Object();

        private bool NeedChangeToDefaultUI = true;
        /// <summary>
        /// Marked volatile so that a write made on one thread is seen by reads on other threads
        /// without taking a lock.
        /// </summary>
        private volatile bool PlaylistInitFinish;
        /// <summary>
        /// Read when an item ends or fails. Only when this is true and the loop mode is not Default
        /// does playback continue with LoopPlay instead of stopping.
        /// </summary>
        private bool PlayMediaFromList;

        public bool LibraryGridVisibility;

        public string ParaFilePath = string.Empty;
        public bool InitFinish;
        private string AudioTitleInfo = string.Empty;
        public double MediaWidth;
        public double MediaHeight;
        public double MediaAspectRatio;
        private System.Drawing.Image AudioImageSource;
        public IntPtr PlayerHandle = IntPtr.Zero;
        private PublicStaticParams.PlayListItemTypeEnum PlayListItemType = PublicStaticParams.PlayListItemTypeEnum.Playlists;
        private bool YouTubeAnalysing;
        private List<string> AirplayingPathList = new List<string>();
        private bool UpdateWindowShow;
        private bool StopByUser;
        /// <summary>
        /// Holds the window type that was active before the most recent PlayingWindowType change.
        /// MediaStateChange uses it to leave the Default view when playback resumes.
        /// </summary>
        private PublicStaticParams.PlayingWindowTypeEnum PreviousWindowType;

        public delegate void WindowPlayingStateChangeEvent();

        public WindowPlayingStateChangeEvent WindowPlayingStateChange;

        public delegate void InitVlcEvent();

        public InitVlcEvent InitVlc;
        private DispatcherTimer initTimer;
        private DispatcherTimer staticTimer;
        private int TitleClickCount;
        private System.Timers.Timer TitleClickTimer;
        private Rect BeforeFullScreenWinRect;


        private PublicStaticParams.WindowSizeStyle PreviousWinStyle;

        private DispatcherTimer loadingFontTimer;

        private bool IsYoutubeAudioList = false;

        private DispatcherTimer airplayitTimer;
        private Sender m_sender;
        private DispatcherTimer airSenderTimer;
        private System.Threading.Thread airSenderStopThread;
        private DispatcherTimer audioSenderTimer;
        private int LastWidth;
        private int LastHeight;
        private int LastCX = int.MaxValue;
        private int LastCY = int.MaxValue;
        private bool IsCorner;
        private Win32.POINT lastMousePoint = new Win32.POINT();
        [DllImport("user32.dll", EntryPoint = "WindowFromPoint", SetLastError = true)]
        private static extern IntPtr WindowFromPoint(int xPoint, int yPoint);
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetParent(IntPtr hWnd);
        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int processId);
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetAncestor(IntPtr hWnd, int flags);
        private DispatcherTimer opacityTimer;
        private DispatcherTimer mouseMoveTimer;
        private Storyboard storyboard;
        private Hook hook;
        /// <summary>
        /// Win32 message that a window receives when it leaves its modal move or resize loop.
        /// </summary>
        private const int WM_EXITSIZEMOVE = 0x232;
        public delegate void WindowPlayingTypeChangeEvent();

        public WindowPlayingTypeChangeEvent WindowPlayingTypeChange;

        public delegate void LanguageChangeEvent();

        public LanguageChangeEvent WindowLanguageChange;
        private int pid;

        /// <summary>
        /// Reads and writes go through PlayingWindowTypeProperty. The static
        /// PlayingWindowTypeChange passes change notifications on to WindowTypeChange.
        /// </summary>
        public PublicStaticParams.PlayingWindowTypeEnum PlayingWindowType
        {
            get { return (PublicStaticParams.PlayingWindowTypeEnum)GetValue(PlayingWindowTypeProperty); }
            set { SetValue(PlayingWindowTypeProperty, value); }
        }

        /// <summary>
        /// Player state stored in VlcMediaStateProperty. The static VlcMediaStateChange passes
        /// changes on to MediaStateChange.
        /// </summary>
        public Declarations.MediaState VlcMediaState
        {
            get { return (Declarations.MediaState)GetValue(VlcMediaStateProperty); }
            set { SetValue(VlcMediaStateProperty, value); }
        }

        public bool IsSenderPlayer
        {
            get { return (bool)GetValue(isSenderPlayerProperty); }
            set { SetValue(isSenderPlayerProperty, value); }
        }

        public event System.Windows.Forms.KeyEventHandler OnKeyDownEvent;

        public event System.Windows.Forms.KeyEventHandler OnLWinKeyDownEvent;

        /// <summary>
        /// Language resources are loaded before InitializeComponent. InitializeRelatedEvents must
        /// run after InitializeComponent, because it subscribes to named controls that only exist
        /// once the XAML has been loaded.
        /// </summary>
        public MainWindow()
        {
            XmlInstance = SettingConfigXml.GetInstance();
            UpgradeTd = UpgradeHelper.GetUpgradeHelper();

            // If the language ini file exists, its index overrides the stored language, and the
            // file is then deleted so the override is applied only once. Text that is not numeric
            // makes Convert.ToInt32 throw, so the constructor fails before the delete runs and the
            // file is kept.
            string configPath = General.GetConfigPath() + "langauge.ini";
            if (System.IO.File.Exists(configPath))
            {
              
               string langIndex= PublicStaticParams.ReadIniData("SysConfig", "langauge", "0", configPath);
               XmlInstance.LanguageIndex = Convert.ToInt32(langIndex);
                   
               
                System.IO.File.Delete(configPath);
            }

            // Loads the language resources for the stored index, which may have just been replaced
            // from the ini file.
            if (XmlInstance != null)
                LoadLanguageFile(XmlInstance.LanguageIndex);  //放置Language

            InitializeComponent();
            InitializeRelatedEvents(); //初始化相关事件
        }

        /// <summary>
        /// Ignores senders that are not a MainWindow. Otherwise it forwards the change to the
        /// virtual WindowTypeChange, which a subclass can override.
        /// </summary>
        private static void PlayingWindowTypeChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender != null && sender is MainWindow)
            {
                (sender as MainWindow).WindowTypeChange(e);
            }
        }

        /// <summary>
        /// Each window type sets the same group of values: whether the opacity timer is on, the
        /// opacity of this window, MainGrid and ControlWin, and which of the sender, audio and
        /// video grids is visible. It then calls the UI setup for that type. Values that no case
        /// matches change nothing, but the type-change delegate is still raised.
        /// </summary>
        protected virtual void WindowTypeChange(DependencyPropertyChangedEventArgs e)
        {
            // Recorded before anything else so that MediaStateChange can return to this view if
            // playback starts again while the window is in Default.
            PreviousWindowType = (PublicStaticParams.PlayingWindowTypeEnum)e.OldValue;
            switch ((PublicStaticParams.PlayingWindowTypeEnum)e.NewValue)
            {
                // Default shows the library at full opacity, hides all three playback grids, turns
                // off the fade timer, gives the control window its transparent opacity, rebuilds
                // the main UI and restores the initial window size.
                case PublicStaticParams.PlayingWindowTypeEnum.Default:
                    if (opacityTimer != null)
                    {
                        opacityTimer.IsEnabled = false;
                    }

                    this.Opacity = 1;
                    MainGrid.Opacity = 1;
                    AirSenderGrid.Visibility = System.Windows.Visibility.Hidden;
                    VlcAudioGrid.Visibility = System.Windows.Visibility.Hidden;
                    VlcVideoGrid.Visibility = System.Windows.Visibility.Hidden;

                    ControlWin.Opacity = PublicStaticParams.TransparentWindowOpacity;

                    MainInitUI();

                    SetOtherGridUI();
                    InitSoftPara();
                    SetDefaultWindowSize();
                    break;
                // Video-like types (Local_Video, DvD, AirSender, Airplay_Video) turn the opacity
                // timer on. Audio types turn it off. MainGrid is faded to 0 rather than collapsed,
                // so it keeps its place in the layout.
                case PublicStaticParams.PlayingWindowTypeEnum.Local_Video:
                    if (opacityTimer != null)
                    {
                        opacityTimer.IsEnabled = true;
                    }

                    this.Opacity = 1;

                    ControlWin.Opacity = 1;

                    MainGrid.Opacity = 0;
                    AirSenderGrid.Visibility = System.Windows.Visibility.Hidden;
                    VlcAudioGrid.Visibility = System.Windows.Visibility.Hidden;
                    VlcVideoGrid.Visibility = System.Windows.Visibility.Visible;

                    MainVlcPlayingUI();

                    break;
                case PublicStaticParams.PlayingWindowTypeEnum.Local_Audio:
                    if (opacityTimer != null)
                    {
                        opacityTimer.IsEnabled = false;
                    }

                    this.Opacity = 1;

                    ControlWin.Opacity = 1;

                    MainGrid.Opacity = 0;
                    AirSenderGrid.Visibility = System.Windows.Visibility.Hidden;
                    VlcAudioGrid.Visibility = System.Windows.Visibility.Visible;
                    VlcVideoGrid.Visibility = System.Windows.Visibility.Hidden;

                    MainVlcAudioPlayingUI();

                    // Local_Audio resets the size only when the window is not full screen. Radio
                    // and Airplay_Audio always call SetDefaultWindowSize, which itself leaves full
                    // screen.
                    if (PublicStaticParams.WinSizeStyle != PublicStaticParams.WindowSizeStyle.FullScreen)
                    {
                        SetDefaultWindowSize();
                    }
                    break;
                case PublicStaticParams.PlayingWindowTypeEnum.DvD:
                    if (opacityTimer != null)
                    {
                        opacityTimer.IsEnabled = true;
                    }


                    this.Opacity = 1;

                    ControlWin.Opacity = 1;

                    MainGrid.Opacity = 0;
                    AirSenderGrid.Visibility = System.Windows.Visibility.Hidden;
                    VlcAudioGrid.Visibility = System.Windows.Visibility.Hidden;
                    VlcVideoGrid.Visibility = System.Windows.Visibility.Visible;

                    MainVlcPlayingUI();

                    break;
                case PublicStaticParams.PlayingWindowTypeEnum.Radio:
                    {
                        opacityTimer.IsEnabled = false;

                        this.Opacity = 1;
                        ControlWin.Opacity = 1;

                        MainGrid.Opacity = 0;
                        AirSenderGrid.Visibility = System.Windows.Visibility.Hidden;
                        VlcAudioGrid.Visibility = System.Windows.Visibility.Visible;
                        VlcVideoGrid.Visibility = System.Windows.Visibility.Hidden;

                        MainVlcAudioPlayingUI();

                        SetDefaultWindowSize();

                        break;
                    }
                case PublicStaticParams.PlayingWindowTypeEnum.AirSender:
                    opacityTimer.IsEnabled = true;

                    this.Opacity = 1;
                    ControlWin.Opacity = 1;

                    MainGrid.Opacity = 0;
                    AirSenderGrid.Visibility = System.Windows.Visibility.Visible;
                    VlcAudioGrid.Visibility = System.Windows.Visibility.Hidden;
                    VlcVideoGrid.Visibility = System.Windows.Visibility.Hidden;

                    MainAirSenderUI();
                    break;
                case PublicStaticParams.PlayingWindowTypeEnum.Airplay_Video:
                    opacityTimer.IsEnabled = true;
                    this.Opacity = 1;
                    ControlWin.Opacity = 1;

                    MainGrid.Opacity = 0;
                    AirSenderGrid.Visibility = System.Windows.Visibility.Hidden;
                    VlcAudioGrid.Visibility = System.Windows.Visibility.Hidden;
                    VlcVideoGrid.Visibility = System.Windows.Visibility.Visible;

                    MainVlcPlayingUI();
                    // Airplay_Video is the only type that also calls ShowDefaultUI after building
                    // the video UI.
                    ShowDefaultUI();
                    break;
                case PublicStaticParams.PlayingWindowTypeEnum.Airplay_Audio:
                    opacityTimer.IsEnabled = false;
                    this.Opacity = 1;
                    ControlWin.Opacity = 1;

                    MainGrid.Opacity = 0;
                    AirSenderGrid.Visibility = System.Windows.Visibility.Hidden;
                    VlcAudioGrid.Visibility = System.Windows.Visibility.Visible;
                    VlcVideoGrid.Visibility = System.Windows.Visibility.Hidden;

                    MainVlcAudioPlayingUI();

                    SetDefaultWindowSize();
                    break;
            }

              // Raised after the switch, so listeners see the grids and opacities that the new
              // type has already set.
              if (WindowPlayingTypeChange != null)
                  WindowPlayingTypeChange.Invoke();
        }

        /// <summary>
        /// Ignores senders that are not a MainWindow and otherwise forwards the change to the
        /// virtual MediaStateChange.
        /// </summary>
        private static void VlcMediaStateChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender != null && sender is MainWindow)
            {
                (sender as MainWindow).MediaStateChange(e);
            }
        }
        /// <summary>
        /// 根据媒体播放状态 进行处理
        /// </summary>
        /// <param name="e"></param>
        protected virtual void MediaStateChange(DependencyPropertyChangedEventArgs e)
        {
            switch ((Declarations.MediaState)e.NewValue)
            {
                case Declarations.MediaState.Playing:
                    // Restores the view that a stop replaced. Example: Local_Video is stopped, so
                    // the type becomes Default and PreviousWindowType becomes Local_Video. On
                    // Playing the type returns to Local_Video, and PreviousWindowType then becomes
                    // Default.
                    if (PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Default)
                    {
                        PlayingWindowType = PreviousWindowType;
                    }

                    ControlWin.PlayButton.Style = (Style)FindResource("Pause_Button_Style");
                    break;
                case Declarations.MediaState.Paused:
                    ControlWin.PlayButton.Style = (Style)FindResource("Play_Button_Style");
                    break;
                case Declarations.MediaState.Stopped:
                    // Airplay_Audio and AirSender keep their view when stopped. Every other type
                    // falls back to Default, and the global playing path is cleared before
                    // RefreshPlayingState runs.
                    if (PlayingWindowType != PublicStaticParams.PlayingWindowTypeEnum.Airplay_Audio && PlayingWindowType != PublicStaticParams.PlayingWindowTypeEnum.AirSender)
                    {
                        PlayingWindowType = PublicStaticParams.PlayingWindowTypeEnum.Default;
                    }

                    PublicStaticParams.GlobalPlayingFilePath = string.Empty;
                    RefreshPlayingState();

                    break;
                case Declarations.MediaState.Ended:
                case Declarations.MediaState.Error:
                    // Error is handled like Ended, so a failed item also moves on. Looping happens
                    // only when playback started from a list and the mode is not Default. Otherwise
                    // playback stops.
                    if (PublicStaticParams.PlaylistModeType != PublicStaticParams.EnumLoopType.Default && PlayMediaFromList)
                        LoopPlay();
                    else
                        Stop();

                    break;
            }

            // Raised after the handling for each state, so listeners see any window type change
            // that it made.
            if (WindowPlayingStateChange != null)
                WindowPlayingStateChange.Invoke();

            // Paused brings the pause overlay to the front, makes both windows fully opaque and
            // starts the storyboard. Any other state hides the overlay and stops the storyboard.
            // The storyboard is used without a null check, so it must be created before the first
            // state change.
            if ((Declarations.MediaState)e.NewValue == Declarations.MediaState.Paused)
            {
                 BringToFront(PauseGrid);
                PauseGrid.Visibility = Visibility.Visible;
                this.Opacity = 1;
                ControlWin.Opacity = 1;
                storyboard.Begin();
            }
            else
            {
                PauseGrid.Visibility = Visibility.Hidden;
                storyboard.Stop();
            }
        }

        /// <summary>
        /// Does nothing while the window is minimized or while the library grid is marked visible.
        /// Otherwise it moves and resizes the window to the initial width and height.
        /// </summary>
        private void SetDefaultWindowSize()
        {
            if(WindowState == System.Windows.WindowState.Minimized)
            {
                return;
            }

            if (!LibraryGridVisibility)
            {
                Screen screen = System.Windows.Forms.Screen.FromHandle(Handle);
                double top;
                double left;
                // Leaving full screen switches the style back to Normal and centres the initial
                // size in the working area of the screen that holds the window, scaled by DpiX and
                // DpiY. Example: a working area with Left 0 and Width 1920, DpiX 1 and an initial
                // width of 800 gives left = 0 + (1920 - 800) / 2 = 560.
                if (PublicStaticParams.WinSizeStyle == PublicStaticParams.WindowSizeStyle.FullScreen)
                {

                    PublicStaticParams.WinSizeStyle = PublicStaticParams.WindowSizeStyle.Normal;
                    double y = screen.WorkingArea.Top * PublicStaticParams.DpiY;
                    double x = screen.WorkingArea.Left * PublicStaticParams.DpiX;
                    double dy = screen.WorkingArea.Height * PublicStaticParams.DpiY;
                    double dx = screen.WorkingArea.Width * PublicStaticParams.DpiX;
                    top = y + (dy - PublicStaticParams.InitWindowHeight) / 2;
                    left = x + (dx - PublicStaticParams.InitWindowWidth) / 2;
                }
                else
                {
                    // Keeps the current centre. With Left 100, Width 1200 and an initial width of
                    // 800, the new Left is 300. left and top hold the new Left and
                    // Top, not a size.
                    left = Left + (this.Width - PublicStaticParams.InitWindowWidth) / 2;
                    top = Top + (this.Height - PublicStaticParams.InitWindowHeight) / 2;
                }

                // Position is set before size. Both come from the left and top values worked out
                // above.
                this.Left = left;
                this.Top = top;
                this.Width = PublicStaticParams.InitWindowWidth;
                this.Height = PublicStaticParams.InitWindowHeight;
            }
        }

        /// <summary>
        /// The native window handle exists only once SourceInitialized fires, so this is the
        /// earliest point at which WndProc can be attached to receive the window's Win32 messages.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            HwndSource main = (HwndSource)HwndSource.FromVisual((Window)sender);
            main.AddHook(WndProc);
        }
        /// <summary>
        /// Each control event is bound to a single handler. VlcStopBtn, VlcAudioCloseBtn and
        /// PauseClostBtn share VlcStop_Click, and the sort menu items share SortMenu_Click.
        /// </summary>
        private void InitializeRelatedEvents()
        {
            //Title event
            MinBtn.Click += MinBtn_Click;
            MaxBtn.Click += MaxBtn_Click;
            CloseBtn.Click += CloseBtn_Click;

            AirplayerBtn.Click += AirplayerBtn_Click;

            PlayerBtn.Click += PlayerTab_Click;
            LibraryBtn.Click += LibraryTab_Click;

            ChaptersBtn.Click += ChaptersBtn_Click;
            AudioBtn.Click += AudioBtn_Click;
            SubtitleBtn.Click += SubtitleBtn_Click;

            AddFileBtn.Click += AddFileBtn_Click;
            DeleteFileBtn.Click += DeleteFileBtn_Click;
            CycleBtn.Click += CycleBtn_Click;

            VideoBtn.Click += VideoBtn_Click;
            DvdBtn.Click += DvdBtn_Click;
            MusicBtn.Click += MusicBtn_Click;
            RadioBtn.Click += RadioBtn_Click;
            YoutubeBtn.Click += YoutubeBtn_Click;
            AirplayBtn.Click += AirplayBtn_Click;


            AirSenderClostBtn.Click += AirSenderClostBtn_Click;
            SearchTxt.SearchEvent += Search_Click;
            FavoriateImage.MouseDown += FavoriateImage_MouseDown;
            PauseButton.Click += PauseButton_Click;
            VlcStopBtn.Click += VlcStop_Click;
            VlcAudioCloseBtn.Click += VlcStop_Click;
            PauseClostBtn.Click += VlcStop_Click;


            //Playlist EnumGrid
            EnumBlockButton.Click += (param0, param1) =>
            {
                if (SortMenu != null)
                {
                    SortMenu.Resources = System.Windows.Application.Current.Resources.MergedDictionaries[0];
                    SortMenu.IsOpen = true;
                }
            };

            // All six source buttons share one MouseEnter handler.
            VideoBtn.MouseEnter += MainButton_MouseEnter;
            DvdBtn.MouseEnter += MainButton_MouseEnter;
            MusicBtn.MouseEnter += MainButton_MouseEnter;
            RadioBtn.MouseEnter += MainButton_MouseEnter;
            YoutubeBtn.MouseEnter += MainButton_MouseEnter;
            AirplayBtn.MouseEnter += MainButton_MouseEnter;
            PasteAnalyzeBtn.Click += PasteAnalyzeBtn_Click;
            AnalyzeBtn.Click += AnalyzeBtn_Click;


            //MainMenu
            computerMenu.Click += AirSender_MenuClick;
            updateMenu.Click += updateMenu_Click;
            registerMenu.Click += registerMenu_Click;
            helpMenu.Click += helpMenu_MenuClick;
            feedbackMenu.Click += feedbackMenu_MenuClick;

            //SortMenu
            TitleSortMenu.Click += SortMenu_Click;
            ArtistSortMenu.Click += SortMenu_Click;
            DateSortMenu.Click += SortMenu_Click;
            ListSortMenu.Click += SortMenu_Click;
            IconsSortMenu.Click += SortMenu_Click;

            // Both language menu items are handled by LanguageChange.
            enMenu.Click += LanguageChange;
            jpMenu.Click += LanguageChange;

            // The title bar and the pause overlay share FullScreen_MouseDown.
            TitleGrid.MouseDown += FullScreen_MouseDown;
            PauseGrid.MouseDown += FullScreen_MouseDown;


            ItemWrap.Drop += ItemWrap_Drop;
            MusicGrid.Drop += MusicGrid_Drop;
            UrlText.TextChanged += UrlText_TextChanged;
            MinBtn.MouseEnter += Button_MouseEnter;
            MaxBtn.MouseEnter += Button_MouseEnter;
            CloseBtn.MouseEnter += Button_MouseEnter;
            SettingsBtn.MouseEnter += Button_MouseEnter;

            MinBtn.MouseLeave += Button_MouseLeave;
            MaxBtn.MouseLeave += Button_MouseLeave;
            CloseBtn.MouseLeave += Button_MouseLeave;
            SettingsBtn.MouseLeave += Button_MouseLeave;

            SupportedSiteLink.RequestNavigate += SupportedSiteLink_RequestNavigate;
            // Subscribed here, during construction, so the handler is in place before the window's
            // handle is created.
            SourceInitialized += Window_SourceInitialized;
                         
            //Window event
            ContentRendered += Window_ContentRendered;          
            SizeChanged += Window_SizeChanged;
            LocationChanged += Window_LocationChanged;
            Closed += Window_Closed;
            MouseLeftButtonDown += Window_MouseLeftButtonDown;
            
            //Init parameters
            InitParas();
        }


        /// <summary>
        /// InitMember
        /// </summary>
        private void InitParas()
        {
            InitDpi();
            InitLanguage();
            InitPlaylist();
            InitHook();
            InitOpacityTimer();
            InitStaticTimer();
            InitMouseMoveTimer();
            InitWindowControlsStates();
            InitPauseStoryboard();

            // The window starts on the default grid, in front of the other grids.
            BringToFront(DefaultGrid);
            CheckConverterInstalled();
            // The control window is created last, after the timers and the pause storyboard have
            // been set up.
            CreateControlWindow();

        }
    }
}
