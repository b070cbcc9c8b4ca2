/*
 * Hosts the window holding the video panel, which sits under a separately created main window, and
 * ties the two together. It builds the main window and gives it the panel's handle. It routes the
 * main window's keys, menus and drops into handlers here, and mirrors its size and window state.
 * On load it wires events and menus, restores the recent-file list from the shared settings,
 * applies the stay-on-top setting and adds a tray icon. Player events from vlcPlayer are queued
 * onto the UI dispatcher to rebuild the track, subtitle, chapter and title menus of both windows,
 * and the MediaInitFinish flag makes that rebuild run once per media or title.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Interop;
using Declarations;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Declarations.Events;
using Declarations.Media;
using TelbeLor.@global;

using System.Threading;
using System.Windows.Threading;
using System.Linq;
using LogHelperNameSpace;

using NanQi.Controls;

using System.CodeDom;

using MenuItem = System.Windows.Controls.MenuItem;
using Application = System.Windows.Application;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using MediaState = Declarations.MediaState;
#endregion

namespace TelbeLor
{
    /// <summary>
    /// Interaction logic for PlayerWindow.xaml
    /// </summary>
    public partial class PlayerWindow
    {
        /// <summary>
        /// Settings singleton from SettingConfigXml.GetInstance. It holds the recent-file list, the
        /// stay-on-top mode and the screenshot and subtitle folders. It stays null if GetInstance
        /// throws in the constructor.
        /// </summary>
        private SettingConfigXml xmlInstance;

        /// <summary>
        /// Static, so the window built in CreateMainWindow can be reached through PlayerWindow from
        /// elsewhere. Nearly every handler here dereferences it, so it must be set before
        /// Window_Loaded wires events.
        /// </summary>
        public static MainWindow mainWin;

        /// <summary>
        /// The settings dialog currently open, or null. settingsMenu_Click creates it on demand and
        /// sets it back to null once the dialog has closed.
        /// </summary>
        private SettingWindow settingWin;

        /// <summary>
        /// Player singleton, fetched in InitVlcEvents when the main window raises InitVlc. The menu
        /// handlers that call into it assume that has already happened.
        /// </summary>
        private VlcPlayer vlcPlayer;

        /// <summary>
        /// Set once the per-media menu setup in Events_PlayerPositionChanged has been queued. Media
        /// and title changes clear it, so the next position event rebuilds the menus.
        /// </summary>
        private bool MediaInitFinish;

        /// <summary>
        /// True when one command-line argument equals -auto exactly. The window then starts
        /// collapsed and off the taskbar, and the main window is not shown.
        /// </summary>
        private bool IsAutoStart;

        /// <summary>
        /// True while a left-button drag on the video panel is moving the main window, from mouse
        /// down until mouse up.
        /// </summary>
        private bool MoveWindow;

        /// <summary>
        /// File named on the command line, forwarded to the main window. It stays empty unless
        /// there is exactly one argument after the executable.
        /// </summary>
        private string ParaFilePath = string.Empty;

        /// <summary>
        /// Last cursor position seen during a drag, in the units GetCursorPosDPI returns; each move
        /// is measured from it.
        /// </summary>
        private global.Win32.POINT targetPoint = default(global.Win32.POINT);

        public PlayerWindow()
        {
            InitializeComponent();

            // GetCommandLineArgs puts the executable at index 0, so a length of 2 means exactly
            // one user argument, which is taken as the file to open.
            string[] paras = System.Environment.GetCommandLineArgs();

            if(paras.Length ==2)
            {
                ParaFilePath = paras[1];
            }

            //Auto run when boot automatically
            foreach(string para in paras)
            {
                // The test is exact and case-sensitive, so -AUTO or --auto do not count as
                // auto-start.
                if (para.Equals("-auto"))
                {
                    IsAutoStart = true;
                    break;
                }
            }

            // Auto-start hides the taskbar button; ShowMainWindow turns it back on when the user
            // opens the window.
            ShowInTaskbar = !IsAutoStart;

            // A message hook needs the native window handle, which only exists from
            // SourceInitialized on, so the hook is added there.
            SourceInitialized += new EventHandler(Window_SourceInitialized);

            try
            {
                // The log lives in the config folder and DeleteLog runs first, so each start
                // begins a fresh log. A failure here only shows a message box, and construction
                // goes on.
                LogHelper.logFile = General.GetConfigPath() + "log.txt";
                LogHelper.DeleteLog();
                LogHelper.WriteLog(LogHelper.logFile);
            }
            catch(Exception e)
            {
                System.Windows.MessageBox.Show(string.Format("Error in LogHelper : {0}",e.Message));
            }

            try
            {
                xmlInstance = SettingConfigXml.GetInstance();

                // Loaded is subscribed only after GetInstance succeeds. If the settings can't be
                // read, Window_Loaded never runs and no main window is created.
                Loaded += new RoutedEventHandler(Window_Loaded);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(string.Format("Error in SettingConfigXml.GetInstance() : {0}", e.Message));
            }       
        }

        /// <summary>
        /// TaskBar notyIcon
        /// </summary>
        /// 
        NotifyIcon notifyIcon;

        /// <summary>
        /// Builds the tray icon from the executable's own icon, with a custom-rendered transparent
        /// menu of two entries and an exit entry below a separator. Each entry's Tag is a fixed key
        /// while its Text comes from a resource lookup, so notifyIcon_MouseClick can find the entry
        /// again and translate it afresh. Any failure is logged and the window runs without a tray
        /// icon.
        /// </summary>
        private void CreateNotifyIcon()
        {
            try
            {   
                notifyIcon = new NotifyIcon();
                notifyIcon.Text = "5KPlayer";
                notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                notifyIcon.Visible = true;
                notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(notifyIcon_MouseClick);

                ContextMenuStrip contextMenu = new ContextMenuStrip();
                contextMenu.Renderer = new global.MyRenderer();

                contextMenu.AllowTransparency = true;
                contextMenu.ShowCheckMargin = false;
                contextMenu.ShowImageMargin = false;
                contextMenu.DropShadowEnabled = false;
                contextMenu.BackColor = System.Drawing.Color.Transparent;
                
                ToolStripMenuItem showItem = new ToolStripMenuItem();
                showItem.Text = PublicStaticParams.FindSourceValue("Open_5K_Text");   //Open 5Kplayer;
                showItem.Tag = "Open 5Kplayer";
                showItem.Click += new EventHandler((object param0, EventArgs param1) =>
                {
                    ShowMainWindow();
                });
                contextMenu.Items.Add(showItem);

                ToolStripMenuItem settingsItem = new ToolStripMenuItem();
                settingsItem.Text = PublicStaticParams.FindSourceValue("Settings_Text");    //Settings...
                settingsItem.Tag = "Settings";
                // The tray entries reuse the WPF handlers with null sender and arguments;
                // settingsMenu_Click and exitMenu_Click use neither.
                settingsItem.Click += new EventHandler((object param0, EventArgs param1) => { settingsMenu_Click(null, null); });
                contextMenu.Items.Add(settingsItem);

                ToolStripSeparator separatorItem = new ToolStripSeparator();
                contextMenu.Items.Add(separatorItem);

                ToolStripMenuItem exitItem = new ToolStripMenuItem();
                exitItem.Text = PublicStaticParams.FindSourceValue("Exit_Text");  //Exit
                exitItem.Tag = "Exit";
                exitItem.Click += new EventHandler((object param0, EventArgs param1) => { exitMenu_Click(null, null); });
                contextMenu.Items.Add(exitItem);


                notifyIcon.ContextMenuStrip = contextMenu;
                notifyIcon.Visible = true;
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(string.Format("Create notify icon failed, {0}",e.Message));
            }   
            
        }

        /// <summary>
        /// A left click brings the window forward. A right click first rewrites every entry's Text
        /// from its Tag key, so a language switch made since the menu was built shows up. The
        /// separator is skipped by the as cast.
        /// </summary>
        private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                ShowMainWindow();
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                foreach(object obj in notifyIcon.ContextMenuStrip.Items)
                {
                    ToolStripMenuItem item = obj as ToolStripMenuItem;
                    if (item != null)
                    {
                        string text = item.Tag as string;
                        if (text.Equals("Open 5Kplayer"))
                        {
                            item.Text = PublicStaticParams.FindSourceValue("Open_5K_Text");  
                        }
                        else if (text.Equals("Settings"))
                        {
                            item.Text = PublicStaticParams.FindSourceValue("Settings_Text");  
                        }
                        else if (text.Equals("Exit"))
                        {
                            item.Text = PublicStaticParams.FindSourceValue("Exit_Text");  
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the collapsed state an auto-start leaves: both windows become visible and the
        /// taskbar button returns. The control window is shown only when the playing type is not
        /// Default. A minimized window is then restored and activated, so on an already visible
        /// window this just brings it forward.
        /// </summary>
        public void ShowMainWindow()
        {
            if (Visibility == System.Windows.Visibility.Collapsed)
            {
                ShowInTaskbar = true;
 
                Visibility = Visibility.Visible;

                mainWin.Visibility = Visibility.Visible;

                if (mainWin.ControlWin != null)
                {
                    mainWin.ControlWin.Visibility = mainWin.PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Default ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                }           
            }


            if (WindowState == System.Windows.WindowState.Minimized)
            {
                WindowState = System.Windows.WindowState.Normal;
            }

            Activate();
        }

        /// <summary>
        /// Hides the tray icon before closing so the icon does not stay in the tray; the close
        /// itself ends the process through the Closed handler.
        /// </summary>
        void Application_Exit(object sender, EventArgs e)
        {
            notifyIcon.Visible = false;

            Close();
        }

        #region Msg communication

        /// <summary>
        /// Adds WndProc to this window's native message source so WM_COPYDATA messages reach it.
        /// </summary>
        void Window_SourceInitialized(object sender, EventArgs e)
        {

            HwndSource source = (HwndSource)PresentationSource.FromVisual((System.Windows.Window)sender);
            source.AddHook(new HwndSourceHook(this.WndProc));
        }

        /// <summary>
        /// Runs the setup in a fixed order. CreateMainWindow comes first because the event wiring,
        /// menu wiring, recent list and top-most step all reach into mainWin. Everything sits in
        /// one try, so an exception in one step skips the rest, including the tray icon and the
        /// visibility choice, and is only logged.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                LogHelper.WriteLog(string.Format("Player Window loading"));

                CreateMainWindow();
                InitWindowEvents();
                InitPopMenuEvents();
                InitUIState();
                InitStayonTopMost();
                CreateNotifyIcon();

                //Delete the subtitle content
                string subtitlePath = General.GetConfigPath() + "subtitle\\";

                if (Directory.Exists(subtitlePath))
                {
                    global.Win32.CleanFolder(subtitlePath);
                }

                // Auto-start leaves this window collapsed. ShowMainWindow, or a WM_COPYDATA
                // message with no data, makes it visible again.
                if (IsAutoStart)
                {
                    Visibility = System.Windows.Visibility.Collapsed;

                    LogHelper.WriteLog(string.Format("Player Window loaded finish.\r\n\r\n"));
                }
                else
                {
                    Visibility = System.Windows.Visibility.Visible;

                    LogHelper.WriteLog(string.Format("Player Window loaded finish.\r\n\r\n"));
                }
            }
            catch (Exception e1)
            {
                LogHelper.WriteLog(string.Format("Player Window loaded failed, {0}", e1.Message));
            }
        }

        /// <summary>
        /// Keeps this window exactly the size of the main window: when its width or height changes
        /// to anything else, that dimension is set back to the main window's actual size. Setting
        /// Width or Height raises SizeChanged again, but the second pass finds equal values and
        /// stops there.
        /// </summary>
        void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
            if(e.WidthChanged)
            {
                Size size = e.NewSize;
                if(size.Width != mainWin.ActualWidth)
                {
                    Width = mainWin.ActualWidth;
                }               
            }
            if(e.HeightChanged)
            {
                Size size = e.NewSize;
                if(size.Height != mainWin.ActualHeight)
                {
                    Height = mainWin.ActualHeight;
                }
            }
        }
        #endregion

        #region Common Funcs

        /// <summary>
        /// Computes factors from device pixels to WPF units as DefaultDpi divided by the desktop's
        /// DPI. With a DefaultDpi of 96 and a screen reporting 144, the factor is about 0.667. The
        /// code here multiplies screen coordinates by DpiX and DpiY when placing windows.
        /// </summary>
        private void InitDpiPublicStaticParams()
        {
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                PublicStaticParams.DpiX = PublicStaticParams.DefaultDpi / graphics.DpiX;
                PublicStaticParams.DpiY = PublicStaticParams.DefaultDpi / graphics.DpiY;
            }
        }
        #endregion

        /// <summary>
        /// Creates the main window as a window owned by this one, which in WPF keeps it above its
        /// owner, and gives it playerPanel's handle to draw video into. Its state, key,
        /// playing-type, playing-state, language and InitVlc events are routed to handlers here.
        /// Outside auto-start it is shown at once; under auto-start only its init timer is started.
        /// Failures are only logged.
        /// </summary>
        private void CreateMainWindow()
        {
            try
            {
                mainWin = new MainWindow();
                mainWin.Owner = this;
                mainWin.PlayerHandle = playerPanel.Handle;
                mainWin.ParaFilePath = ParaFilePath;

                // The main window's minimize, maximize and restore are copied onto this window and
                // the control window by Window_StateChanged.
                mainWin.StateChanged += new EventHandler(Window_StateChanged);

                #region Main Window Events

                //Recall function key event in player window, after main window delegate action function  
                mainWin.OnKeyDownEvent += On_KeyDownEvent;
                // Key handlers run after the main window's own handling and cover shortcuts that
                // open dialogs or act on both windows.
                mainWin.OnLWinKeyDownEvent += On_LWinKeyDownEvent;

                //Recall Event at player window
                mainWin.WindowPlayingTypeChange += WindowPlayingTypeChange;

                mainWin.WindowPlayingStateChange += WindowPlayingStateChange;

                mainWin.WindowLanguageChange += LanguageChange;

                mainWin.InitVlc += InitVlcEvents;

                #endregion

                //Disable the wpf context menu event
                mainWin.SettingsBtn.ContextMenu = null;               
                // Clicking the button gives SettingMenu the first merged application resource
                // dictionary as its resources and opens it. If SettingMenu is null, nothing
                // happens.
                mainWin.SettingsBtn.Click += new RoutedEventHandler((object param0, RoutedEventArgs param1) =>
                {
                    if (mainWin.SettingMenu != null)
                    {
                        mainWin.SettingMenu.Resources = Application.Current.Resources.MergedDictionaries[0];
                        mainWin.SettingMenu.IsOpen = true;
                    }
                });

                if (IsAutoStart == false)
                {
                    mainWin.Show();
                }
                else
                {
                    mainWin.InitinitTimer();
                }               
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(string.Format("Create main window failed, {0}", e.Message));
            }
        }

        /// <summary>
        /// Hooks the drop and size handlers and the video panel's mouse handlers, and sets up
        /// closing. Closing disposes the tray icon. Closed then calls Environment.Exit(0), which
        /// ends the whole process, so closing this window also shuts every other window.
        /// </summary>
        private void InitWindowEvents()
        {
            try
            {
                Drop += Window_Drop;
                SizeChanged += Window_SizeChanged;

                Closing += new CancelEventHandler((object param0, CancelEventArgs param1) =>
                {
                    notifyIcon.Dispose();
                });

                //Close player window and exit program
                Closed += new EventHandler((object param0, EventArgs param1) =>
                {
                    Environment.Exit(0);
                });

                playerPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(playerPanel_MouseDown);

                playerPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(playerPanel_MouseUp);

                playerPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(playerPanel_MouseMove);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(string.Format("Init window events failed, {0}", e.Message));
            }
        }
                
        /// <summary>
        /// A double click calls mainWin.FullScreen. A single click starts a drag only in the Normal
        /// size style: it records the cursor position, sets MoveWindow and moves focus to the main
        /// window.
        /// </summary>
        private void playerPanel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (e.Clicks >= 2)
                {
                    mainWin.FullScreen();
                }
                else
                {
                    if (PublicStaticParams.WinSizeStyle == PublicStaticParams.WindowSizeStyle.Normal)
                    {
                        targetPoint = PublicStaticParams.GetCursorPosDPI();

                        MoveWindow = true;

                        mainWin.Focus();
                    }                 
                }              
            }
        }

        /// <summary>
        /// While dragging, moves the main window by the cursor's offset from the last recorded
        /// point, measured from this window's position. Moves of 2 units or less on both axes are
        /// ignored. targetPoint changes only when a move is applied, so small jitter adds up until
        /// it passes the threshold. Example: this.Top 100, targetPoint.Y 300 and cursor Y 310 give
        /// mainWin.Top 110, and the new targetPoint has Y 310.
        /// </summary>
        private void playerPanel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (MoveWindow)
                {
                    global.Win32.POINT point = PublicStaticParams.GetCursorPosDPI();

                    if (Math.Abs(targetPoint.X - point.X) > 2 || Math.Abs(targetPoint.Y - point.Y) > 2)
                    {
                        mainWin.Top = this.Top + (point.Y - targetPoint.Y);
                        mainWin.Left = this.Left + (point.X - targetPoint.X);
                        targetPoint = point;
                    }
                }
            }
        }

        /// <summary>
        /// The right button opens the pop-up menu after syncing the stay-on-top checks. A left
        /// release after a drag ends the drag and snaps the main window to a screen edge when the
        /// cursor is within 3 device pixels of it.
        /// </summary>
        private void playerPanel_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                InitStayontopMenu();
                MainMenu.Resources = Application.Current.Resources.MergedDictionaries[0];
                MainMenu.IsOpen = true;
                return;
            }

            if (MoveWindow)
            {
                MoveWindow = false;

                // GetCursorPos gives device pixels, unlike the scaled position used while
                // dragging. The edges below are device pixels too, and are converted with DpiX and
                // DpiY only when assigned to the window.
                global.Win32.POINT point = new global.Win32.POINT();
                global.Win32.GetCursorPos(ref point); 

                int offset = 3;
                double leftScreenX = double.MaxValue;
                double rightScreenX = 0;
                
                // rightScreenX sums the widths of all screens. leftScreenX becomes the smallest
                // working-area X, the left edge of the leftmost screen. The right limit is that
                // sum shifted by leftScreenX.
                foreach (Screen var in Screen.AllScreens)
                {
                    rightScreenX += var.Bounds.Width;
                    leftScreenX = leftScreenX > var.WorkingArea.X ? var.WorkingArea.X : leftScreenX;
                }

                // Example: two screens 1920 wide, with the leftmost working area at X 0, give
                // limits of 0 and 3840. With the leftmost screen at -1920, the limits are -1920
                // and 1920.
                rightScreenX += leftScreenX;

                // A cursor within offset of the left limit pins the window's left edge there.
                // Within offset of the right limit, the right edge is pinned by subtracting
                // ActualWidth, which Window_SizeChanged keeps equal to the main window's width.
                // With a right limit of 3840 and the cursor at 3838, 3838 >= 3837 triggers the
                // snap.
                if (point.X <= leftScreenX + offset)
                {
                    mainWin.Left = leftScreenX * PublicStaticParams.DpiX;
                }
                else if (point.X >= rightScreenX - offset)
                {
                    mainWin.Left = rightScreenX * PublicStaticParams.DpiX - ActualWidth;
                }

                // Vertical snapping uses only the working area of the screen holding this window,
                // so the taskbar is left clear. The top snaps to the working area's top, and the
                // bottom snaps so that the window ends at the working area's bottom.
                Screen screen = Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle);

                if (point.Y <= screen.WorkingArea.Y + offset)
                {
                    mainWin.Top = screen.WorkingArea.Y * PublicStaticParams.DpiY;
                }
                else if (point.Y >= screen.WorkingArea.Y + (screen.WorkingArea.Height) - offset)
                {
                    mainWin.Top = (screen.WorkingArea.Y + (screen.WorkingArea.Height)) * PublicStaticParams.DpiY - ActualHeight;
                }
            }          
        }

        /// <summary>
        /// Connects every pop-up menu entry to its handler. Entries that share a handler (the
        /// deinterlace, rotate, size, crop, stereo, equalizer and stay-on-top groups) are told
        /// apart by TabIndex, Header or Tag, so those values must match the cases in the handlers.
        /// The second half attaches the same handlers to the main window's own menus, buttons and
        /// grids, so both windows act the same way.
        /// </summary>
        private void InitPopMenuEvents()
        {

            //File
            fileMenu.Click += new RoutedEventHandler(openvideoMenu_Click);
            openvideoMenu.Click += new RoutedEventHandler(openvideoMenu_Click);
            opentsMenu.Click += new RoutedEventHandler(opentsMenu_Click);
            openmusicMenu.Click += new RoutedEventHandler(openmusicMenu_Click);
            opendvdMenu.Click += new RoutedEventHandler(opendvdMenu_Click);
            openrecentMenu.Click += new RoutedEventHandler(openrecentMenu_Click);
            clearMenu.Click += new RoutedEventHandler(clearMenu_Click);

            //Play
            pausePopmenu.Click += new RoutedEventHandler(pausePopmenu_Click);
            stopPopmenu.Click += new RoutedEventHandler(stopPopmenu_Click);
            previousPopmenu.Click += new RoutedEventHandler(previousPopmenu_Click);
            nextPopmenu.Click += new RoutedEventHandler(nextPopmenu_Click);

            //Video
            nonedeinterlaceMenu.Click += new RoutedEventHandler(DeinterlaceClick);
            dddeinterlaceMenu.Click += new RoutedEventHandler(DeinterlaceClick);
            bddeinterlaceMenu.Click += new RoutedEventHandler(DeinterlaceClick);
            mndeinterlaceMenu.Click += new RoutedEventHandler(DeinterlaceClick);
            bobdeinterlaceMenu.Click += new RoutedEventHandler(DeinterlaceClick);
            lrdeinterlaceMenu.Click += new RoutedEventHandler(DeinterlaceClick);
            xdeinterlaceMenu.Click += new RoutedEventHandler(DeinterlaceClick);
            yfdeinterlaceMenu.Click += new RoutedEventHandler(DeinterlaceClick);
            yfxdeinterlaceMenu.Click += new RoutedEventHandler(DeinterlaceClick);

            nonerotateMenu.Click += new RoutedEventHandler(RotateClick);
            leftrotateMenu.Click += new RoutedEventHandler(RotateClick);
            rightrotateMenu.Click += new RoutedEventHandler(RotateClick);
            flipHorMenu.Click += new RoutedEventHandler(RotateClick);
            flipVerMenu.Click += new RoutedEventHandler(RotateClick);

            size14Popmenu.Click += new RoutedEventHandler(SizeClick);
            size12Popmenu.Click += new RoutedEventHandler(SizeClick);
            size11Popmenu.Click += new RoutedEventHandler(SizeClick);
            size21Popmenu.Click += new RoutedEventHandler(SizeClick);

            defaultCropMenu.Click += new RoutedEventHandler(CropClick);
            default1610CropMenu.Click += new RoutedEventHandler(CropClick);
            default169CropMenu.Click += new RoutedEventHandler(CropClick);
            default53CropMenu.Click += new RoutedEventHandler(CropClick);
            default43CropMenu.Click += new RoutedEventHandler(CropClick);
            default54CropMenu.Click += new RoutedEventHandler(CropClick);
            default11CropMenu.Click += new RoutedEventHandler(CropClick);

            videoequalizerMenu.Click += new RoutedEventHandler(VideoEqualizerClick);

            //Audio
            defaultmodeMenu.Click += new RoutedEventHandler(StereoModeClick);
            leftmodeMenu.Click += new RoutedEventHandler(StereoModeClick);
            rightmodeMenu.Click += new RoutedEventHandler(StereoModeClick);
            reversemodeMenu.Click += new RoutedEventHandler(StereoModeClick);

            mutePopmenu.Click += new RoutedEventHandler(mutePopmenu_Click);
            volumeinsPopmenu.Click += new RoutedEventHandler(volumeinsPopmenu_Click);
            volumedesPopmenu.Click += new RoutedEventHandler(volumedesPopmenu_Click);

            //Audio Equalizer
            DefaultaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            FlataqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            ClassicalaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            ClubaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            DanceaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            FullbassaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            FbtaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            FtaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            HeadphonesaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            LhaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            LiveaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            PartyaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            PopaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            ReggaeaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            RockaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            SkaaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            SoftaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            SraqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);
            TechnoaqPopmenu.Click += new RoutedEventHandler(AudioEqualizer);

            //Subtitle
            synchronizationMenu.Click += new RoutedEventHandler(synchronizationMenu_Click);
            subtitlesloadMenu.Click += new RoutedEventHandler(subtitlesloadMenu_Click);

            //Stayontop
            alwaystopPopmenu.Click += new RoutedEventHandler(stayontopMenu_Click);
            nevertopPopmenu.Click += new RoutedEventHandler(stayontopMenu_Click);
            playingtopPopmenu.Click += new RoutedEventHandler(stayontopMenu_Click);

            //Other
            fullscreenPopmenu.Click += new RoutedEventHandler(fullscreenPopmenu_Click);
            screenshotPopmenu.Click += new RoutedEventHandler(screenshotPopmenu_Click);
            convertPopmenu.Click += new RoutedEventHandler(convertPopmenu_Click);
            settingsMenu.Click += new RoutedEventHandler(settingsMenu_Click);

            fileinfoPopmenu.Click += new RoutedEventHandler(fileinfoPopmenu_Click);


            //-----------
            mainWin.openvideoMenu.Click += new RoutedEventHandler(openvideoMenu_Click);
            mainWin.opentsMenu.Click += new RoutedEventHandler(opentsMenu_Click);
            mainWin.openmusicMenu.Click += new RoutedEventHandler(openmusicMenu_Click);
            mainWin.opendvdMenu.Click += new RoutedEventHandler(opendvdMenu_Click);
            mainWin.openrecentMenu.Click += new RoutedEventHandler(openrecentMenu_Click);

            mainWin.settingsMenu.Click += new RoutedEventHandler(settingsMenu_Click);

            mainWin.clearMenu.Click += new RoutedEventHandler(clearMenu_Click);

            mainWin.aboutMenu.Click += new RoutedEventHandler(aboutMenu_Click);
            mainWin.exitMenu.Click += new RoutedEventHandler(exitMenu_Click);

            mainWin.LeftRotateBtn.Click += new RoutedEventHandler(LeftRotateBtn_Click);
            mainWin.RigthRotateBtn.Click += new RoutedEventHandler(RigthRotateBtn_Click);

            //Main window event
            mainWin.VlcAudioGrid.MouseRightButtonUp += new MouseButtonEventHandler(MainRightButton_MouseUp);
            mainWin.MainGrid.MouseRightButtonUp += new MouseButtonEventHandler(MainRightButton_MouseUp);
            mainWin.PauseGrid.MouseRightButtonUp += new MouseButtonEventHandler(MainRightButton_MouseUp);
            mainWin.AirSenderGrid.MouseRightButtonUp += new MouseButtonEventHandler(MainRightButton_MouseUp);
            
            //File droped event
            mainWin.MainGrid.Drop += Window_Drop;
            mainWin.PauseGrid.Drop += Window_Drop;
            mainWin.VlcAudioGrid.Drop += Window_Drop;
            mainWin.AirSenderGrid.Drop += Window_Drop;
            mainWin.AirPlayitMusicGrid.Drop += Window_Drop;
        }

        /// <summary>
        /// Rebuilds the recent-file list from the saved one with duplicates removed. It keeps the
        /// first occurrence of each path and at most RecentFileCount entries, then fills the menus.
        /// With a cap of 3, the list a, b, a, c, d becomes a, b, c. AddToRecentMenus inserts at the
        /// top, so the list's last entry ends up first in the menu, as with AddToRecentFiles, which
        /// appends the newest path at the end.
        /// </summary>
        private void InitUIState()
        {
            if (xmlInstance != null && xmlInstance.RecentFileList != null)
            {
                List<string> _list = new List<string>();
                foreach (string path in xmlInstance.RecentFileList)
                {
                    if (_list.IndexOf(path) < 0)
                    {
                        _list.Add(path);
                        if (_list.Count >= PublicStaticParams.RecentFileCount )
                        {
                            break;
                        }
                    }
                }

                xmlInstance.RecentFileList.Clear();
                foreach (string path in _list)
                {
                    xmlInstance.RecentFileList.Add(path);
                }

                foreach (string path in xmlInstance.RecentFileList)
                {
                    AddToRecentMenus(path);
                }
            }
        }

        /// <summary>
        /// Copies the main window's minimize, maximize or restore onto this window and the control
        /// window. If the main window is restored to Normal while the size style is still
        /// FullScreen, it is stretched over the full Bounds of its screen, taskbar included,
        /// converted to WPF units with DpiX and DpiY.
        /// </summary>
        void Window_StateChanged(object sender, EventArgs e)
        {
            WindowState = mainWin.WindowState;
            mainWin.ControlWin.WindowState = mainWin.WindowState;
            if (mainWin.WindowState == WindowState.Normal && PublicStaticParams.WinSizeStyle == PublicStaticParams.WindowSizeStyle.FullScreen)
            {
                Screen screen = Screen.FromHandle(new WindowInteropHelper(mainWin).Handle);

                mainWin.Left = screen.Bounds.Left * PublicStaticParams.DpiX;
                mainWin.Top = screen.Bounds.Top * PublicStaticParams.DpiY;
                mainWin.Width = screen.Bounds.Width * PublicStaticParams.DpiX;
                mainWin.Height = screen.Bounds.Height * PublicStaticParams.DpiY;
            }

            Activate();
        }
      
        /// <summary>
        /// Only the first dropped path is opened, and any other files in the same drop are ignored.
        /// A drop without file data gives null and does nothing.
        /// </summary>
        void Window_Drop(object sender, System.Windows.DragEventArgs e)
        {
            string[] array = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop, false);
            if (array != null)
            {
                mainWin.Open(array[0]);
            }
        }
        #region Player Window Changed callBacks

        /// <summary>
        /// Picks the background of the video panel's host by playing type. The four types in the
        /// first case group get the Global_Color resource, and every other type, the default
        /// included, gets black.
        /// </summary>
        private void WindowPlayingTypeChange()
        {
            switch (mainWin.PlayingWindowType)
            {
                case PublicStaticParams.PlayingWindowTypeEnum.Default:
                case PublicStaticParams.PlayingWindowTypeEnum.Local_Audio:
                case PublicStaticParams.PlayingWindowTypeEnum.Radio:
                case PublicStaticParams.PlayingWindowTypeEnum.Airplay_Audio:
                    {
                        MainFormsHost.Background = this.FindResource("Global_Color") as System.Windows.Media.Brush;
                    }
                    break;
                case PublicStaticParams.PlayingWindowTypeEnum.Local_Video:
                case PublicStaticParams.PlayingWindowTypeEnum.DvD:
                case PublicStaticParams.PlayingWindowTypeEnum.Airplay_Video:
                    {
                        MainFormsHost.Background = System.Windows.Media.Brushes.Black;
                    }
                    break;
                case PublicStaticParams.PlayingWindowTypeEnum.AirSender:
                    MainFormsHost.Background = System.Windows.Media.Brushes.Black;
                    break;
                default:
                    {
                        MainFormsHost.Background = System.Windows.Media.Brushes.Black;
                    }
                    break;
            }
        }

        /// <summary>
        /// Re-evaluates stay-on-top when playback starts, stops, ends or fails, so the
        /// while-playing mode follows the player. Paused and any other state leave Topmost as it
        /// is.
        /// </summary>
        private void WindowPlayingStateChange()
        {
            switch (mainWin.VlcMediaState)
            {
                case MediaState.Playing:
                    {
                        InitStayonTopMost();
                    }
                    break;
                case MediaState.Error:
                case MediaState.Stopped:
                case MediaState.Ended:
                    {
                        InitStayonTopMost();
                    }
                    break;
                case MediaState.Paused:
                default:
                    {

                    }
                    break;
            }
        }

        #endregion

        #region Popmenu Events

        /// <summary>
        /// Opens this window's pop-up menu for right-clicks on the main window's grids, after
        /// syncing the stay-on-top check with the saved setting.
        /// </summary>
        private void MainRightButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            InitStayontopMenu();
            MainMenu.Resources = Application.Current.Resources.MergedDictionaries[0];
            MainMenu.IsOpen = true;
        }

        /// <summary>
        /// Checks the entry that matches the saved stay-on-top mode; only that item is set, and the
        /// others keep their state. Then it reapplies Topmost to both windows.
        /// </summary>
        private void InitStayontopMenu()
        {
            switch (xmlInstance.StayontopType)
            {
                case SettingConfigXml.StayonTopEnum.Always:
                    alwaystopPopmenu.IsChecked = true;
                    break;
                case SettingConfigXml.StayonTopEnum.Never:
                    nevertopPopmenu.IsChecked = true;
                    break;
                case SettingConfigXml.StayonTopEnum.WhilePlaing:
                    playingtopPopmenu.IsChecked = true;
                    break;
            }

            InitStayonTopMost();
        }

        /// <summary>
        /// Applies the saved stay-on-top mode to both windows. In the while-playing mode, both are
        /// top-most only while vlcPlayer reports Playing, and before the player exists that mode
        /// changes nothing. The method returns early when mainWin is null, which covers calls made
        /// before CreateMainWindow. Exceptions are swallowed.
        /// </summary>
        private void InitStayonTopMost()
        {
            try
            {
                if (mainWin == null)
                {
                    return;
                }

                switch (xmlInstance.StayontopType)
                {
                    case SettingConfigXml.StayonTopEnum.Always:
                        mainWin.Topmost = true;
                        Topmost = true;
                        break;
                    case SettingConfigXml.StayonTopEnum.Never:
                        mainWin.Topmost = false;
                        Topmost = false;
                        break;
                    case SettingConfigXml.StayonTopEnum.WhilePlaing:

                        if (vlcPlayer != null)
                        {
                            mainWin.Topmost = vlcPlayer.PlayingState == Declarations.MediaState.Playing ? true : false;
                            Topmost = vlcPlayer.PlayingState == Declarations.MediaState.Playing ? true : false;
                        }
                        break;
                }
            }
            catch
            {
 
            }
        }

        /// <summary>
        /// Disables the menus and main-window buttons that need an open media's tracks. The
        /// position-changed setup and the track builders enable them again for new media. Called on
        /// a media change, on stop, and for audio-like playing types.
        /// </summary>
        public void ResetComponentsState()
        {
            videoPopmenu.IsEnabled = false;
            audioPopmenu.IsEnabled = false;
            subtitlesPopmenu.IsEnabled = false;
            screenshotPopmenu.IsEnabled = false;
            synchronizationMenu.IsEnabled = false;
            fullscreenPopmenu.IsEnabled = false;
            fileinfoPopmenu.IsEnabled = false;

            mainWin.LeftRotateBtn.IsEnabled = false;
            mainWin.RigthRotateBtn.IsEnabled = false;
            mainWin.ChaptersBtn.IsEnabled = false;
            mainWin.SubtitleBtn.IsEnabled = false;
            mainWin.AudioBtn.IsEnabled = false;
        }

        /// <summary>
        /// Handles keys the main window passes on. It returns when none of the three windows is
        /// active; when ControlWin is null that test never returns. It also returns when neither
        /// this window nor the main window is visible. Modifiers are compared for equality, so
        /// Ctrl+Shift+O matches none of the Ctrl branches.
        /// </summary>
        private void On_KeyDownEvent(object sender, KeyEventArgs e)
        {
            if (!IsActive && !mainWin.IsActive && mainWin.ControlWin != null && !mainWin.ControlWin.IsActive)
            {
                return;
            }

            if (Visibility != System.Windows.Visibility.Visible && mainWin.Visibility != System.Windows.Visibility.Visible)
            {
                return;
            }

            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
            {
                if (e.KeyData == Keys.O || e.KeyData == Keys.F)
                {
                    openvideoMenu_Click(sender, null);
                }
                else if (e.KeyData == Keys.M)
                {
                    openmusicMenu_Click(sender, null);
                }
                else if (e.KeyData == Keys.D)
                {
                    opendvdMenu_Click(sender, null);
                }
                else if (e.KeyData == Keys.S)
                {
                    mainWin.Stop();
                }
                else if (e.KeyData == Keys.A && mainWin.LibraryGridVisibility)
                {
                    // Ctrl+A works only while the library grid is shown, and selects every item in
                    // whichever library list is visible.
                    if (mainWin.scrList.Visibility == System.Windows.Visibility.Visible)
                    {
                        mainWin.ItemWrap.SelectedAllChildren();
                    }
                    else if (mainWin.musicList.Visibility == System.Windows.Visibility.Visible)
                    {
                        mainWin.MusicGrid.SelectedAllChildren();
                    }
                }
            }
            else if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Alt)
            {
                if (e.KeyData == Keys.F4)
                {
                    mainWin.CloseBtn_Click(sender, null);
                }
            }
            else if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.None)
            {
                if (e.KeyData == Keys.F2)
                {
                    // F2 goes through BeginInvoke, so the modal settings dialog starts after this
                    // key handler has returned instead of inside it.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        settingsMenu_Click(null, null);
                    }));
                }
                else if (e.KeyData == Keys.F8)
                {
                    // F8 takes a screenshot only while that menu entry is enabled, which the
                    // position-changed setup ties to the media having video tracks.
                    if (screenshotPopmenu.IsEnabled)
                    {
                        screenshotPopmenu_Click(null, null);
                    }
                }
                else if (e.KeyData == Keys.Escape)
                {
                    // Escape calls mainWin.FullScreen only when the size style is FullScreen,
                    // while Enter and a double click call the same method in any style.
                    if (PublicStaticParams.WinSizeStyle == PublicStaticParams.WindowSizeStyle.FullScreen)
                    {
                        mainWin.FullScreen();
                    }
                }
                else if (e.KeyData == Keys.Space)
                {
                    // Space and Enter act only while the library grid is hidden, so they don't act
                    // on playback while the library is being browsed.
                    if (!mainWin.LibraryGridVisibility)
                    {
                        mainWin.Pause();
                    }
                }
                else if (e.KeyData == Keys.Return)
                {
                    if (!mainWin.LibraryGridVisibility)
                    {
                        mainWin.FullScreen();
                    }
                }
                else if (e.KeyData == Keys.Next)
                {
                    // Page Down and Page Up arrive as Keys.Next and Keys.Prior and step through
                    // the list with PlayNext and PlayPrev.
                    mainWin.PlayNext();
                }
                else if (e.KeyData == Keys.Prior)
                {
                    mainWin.PlayPrev();
                }
                else if (e.KeyData == Keys.Up)
                {
                    // Up and Down change the control window's volume slider by 20 per press while
                    // something plays. The slider coerces Value into its own Minimum to Maximum
                    // range.
                    if (mainWin.GetVlcPlaying())
                    {
                        mainWin.ControlWin.volumeSlider.Value += 20;
                    }
                }
                else if (e.KeyData == Keys.Down)
                {
                    if (mainWin.GetVlcPlaying())
                    {
                        mainWin.ControlWin.volumeSlider.Value -= 20;
                    }
                }
                else if (e.KeyData == Keys.Left)
                {
                    if (mainWin.GetVlcPlaying())
                    {
                        // Left and Right seek by 0.05 slider units: the new position is Value
                        // minus or plus 0.05, divided by the slider's span. With Minimum 0,
                        // Maximum 1 and Value 0.5, Left gives 0.45 and Right 0.55.
                        vlcPlayer.SetPosition((float)((mainWin.ControlWin.playProgressSlider.Value -0.05)/(mainWin.ControlWin.playProgressSlider.Maximum - mainWin.ControlWin.playProgressSlider.Minimum)));
                    }
                }
                else if (e.KeyData == Keys.Right)
                {
                    if (mainWin.GetVlcPlaying())
                    {
                        vlcPlayer.SetPosition((float)((mainWin.ControlWin.playProgressSlider.Value + 0.05 )/(mainWin.ControlWin.playProgressSlider.Maximum - mainWin.ControlWin.playProgressSlider.Minimum)));
                    }
                }
            }           
        }

        /// <summary>
        /// Handles the main window's LWin key event. Up goes full screen from the Normal style when
        /// the library isn't shown. Down calls FullScreen from the Max or FullScreen style, or
        /// minimizes from Normal. The minimize is queued with BeginInvoke, so it runs after the key
        /// handling has finished.
        /// </summary>
        private void On_LWinKeyDownEvent(object sender, KeyEventArgs e)
        {
            if (!IsActive && !mainWin.IsActive && !mainWin.ControlWin.IsActive)
            {
                return;
            }
            if (e.KeyData == Keys.Up)
            {
                if (PublicStaticParams.WinSizeStyle == PublicStaticParams.WindowSizeStyle.Normal && !mainWin.LibraryGridVisibility)
                {
                    mainWin.FullScreen();
                }
            }
            else if (e.KeyData == Keys.Down)
            {
                if (PublicStaticParams.WinSizeStyle == PublicStaticParams.WindowSizeStyle.Max || PublicStaticParams.WinSizeStyle == PublicStaticParams.WindowSizeStyle.FullScreen)
                {
                    if (!mainWin.LibraryGridVisibility)
                    {
                        mainWin.FullScreen();
                    }
                }
                else if (PublicStaticParams.WinSizeStyle == PublicStaticParams.WindowSizeStyle.Normal)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        mainWin.WindowState = System.Windows.WindowState.Minimized;
                    }));
                }
            }
        }

        #endregion

        /// <summary>
        /// Message hook for this window. WM_COPYDATA is read as a CopyDataStruct. A non-null lpData
        /// is read as a UTF-16 path of cbData / 2 characters, so 20 bytes give 10 characters. That
        /// path is either stored for the main window to open when it first shows, if it hasn't
        /// finished initialising, or opened at once. A message with no data instead shows both
        /// windows, restores the main window and switches to it. Errors are swallowed, and the
        /// message is always marked handled.
        /// </summary>
        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wideParam, IntPtr longParam, ref bool handled)
        {
            switch (msg)
            {
                case (int)global.Win32.MSGS.WM_COPYDATA:
                    {
                        global.Win32.CopyDataStruct cds = (global.Win32.CopyDataStruct)Marshal.PtrToStructure(longParam, typeof(global.Win32.CopyDataStruct));
                        try
                        {
                            if (cds.lpData != IntPtr.Zero)
                            {
                                string strPath = Marshal.PtrToStringUni(cds.lpData, cds.cbData / 2);

                                if (!string.IsNullOrEmpty(strPath))
                                {
                                    if (!mainWin.InitFinish)
                                    {
                                        mainWin.ParaFilePath = strPath;
                                        mainWin.Show();
                                    }
                                    else
                                    {
                                        mainWin.Open(strPath);
                                    }
                                }
                            }
                            else
                            {
                                this.Visibility = System.Windows.Visibility.Visible;
                                mainWin.Visibility = System.Windows.Visibility.Visible;
                                IntPtr hwndPtr = new WindowInteropHelper(mainWin).Handle;
                                global.Win32.ShowWindow(hwndPtr, (int)global.Win32.EnumShowStyle.SW_RESTORE);
                                global.Win32.SwitchToThisWindow(hwndPtr, true);
                            }   
                        }
                        catch
                        {
                        }
                        handled = true;
                        break;
                    }
            }
            return hwnd;
        }

        /// <summary>
        /// Checks exactly the child whose TabIndex equals tabindex and unchecks all the others. In
        /// menus where each entry has its own TabIndex, this gives radio-button behaviour. Each
        /// child must be a MenuItem, because it is cast directly.
        /// </summary>
        private void SetMenuCheckState(MenuItem source, int tabindex)
        {
            for (int i = 0; i < source.Items.Count; i++)
            {
                MenuItem mitem = (MenuItem)source.Items[i];
                if (mitem != null)
                {
                    if (tabindex != mitem.TabIndex)
                    {
                        mitem.IsChecked = false;
                    }
                    else
                    {
                        mitem.IsChecked = true;
                    }
                }
            }
        }

        #region PlayerWindow PopMenu Event

        /// <summary>
        /// The open entries forward to the main window's own button handlers and pass this menu's
        /// sender and arguments through unchanged.
        /// </summary>
        private void openvideoMenu_Click(object sender, RoutedEventArgs e)
        {
            mainWin.VideoBtn_Click(sender, e);
        }

        private void opentsMenu_Click(object sender, RoutedEventArgs e)
        {
            mainWin.VIDEO_TS_Click(sender, e);
        }

        private void openmusicMenu_Click(object sender, RoutedEventArgs e)
        {
            mainWin.MusicBtn_Click(sender, e);
        }

        private void opendvdMenu_Click(object sender, RoutedEventArgs e)
        {
            mainWin.DvdBtn_Click(sender, e);
        }

        private void openrecentMenu_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Click handler for recent-file entries. The full path is kept in Tag, while Header shows
        /// only the file name.
        /// </summary>
        private void recentfilesMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                mainWin.Open(menuItem.Tag.ToString());
            }
        }

        private void pausePopmenu_Click(object sender, RoutedEventArgs e)
        {
            mainWin.PlayButton_Click(sender, e);
        }

        private void stopPopmenu_Click(object sender, RoutedEventArgs e)
        {
            mainWin.Stop();
        }

        private void previousPopmenu_Click(object sender, RoutedEventArgs e)
        {
            mainWin.PlayPrev();
        }

        private void nextPopmenu_Click(object sender, RoutedEventArgs e)
        {
            mainWin.PlayNext();
        }

        /// <summary>
        /// Maps the clicked entry's TabIndex to a deinterlace mode. 0 turns deinterlacing off, and
        /// 1 to 8 select Discard, Blend, Mean, Bob, Linear, X, Yadif and Yadif2x in that order. Any
        /// other TabIndex changes nothing in the player but still moves the check mark.
        /// </summary>
        private void DeinterlaceClick(object sender, RoutedEventArgs e)
        {
            MenuItem mitem = (MenuItem)sender;
            if (mitem != null)
            {
                switch (mitem.TabIndex)
                {
                    case 0:
                        vlcPlayer.DisableDeinterlace();
                        break;
                    case 1:
                        vlcPlayer.SetDeinterlace(DeinterlaceMode.Discard);
                        break;
                    case 2:
                        vlcPlayer.SetDeinterlace(DeinterlaceMode.Blend);
                        break;
                    case 3:
                        vlcPlayer.SetDeinterlace(DeinterlaceMode.Mean);
                        break;
                    case 4:
                        vlcPlayer.SetDeinterlace(DeinterlaceMode.Bob);
                        break;
                    case 5:
                        vlcPlayer.SetDeinterlace(DeinterlaceMode.Linear);
                        break;
                    case 6:
                        vlcPlayer.SetDeinterlace(DeinterlaceMode.X);
                        break;
                    case 7:
                        vlcPlayer.SetDeinterlace(DeinterlaceMode.Yadif);
                        break;
                    case 8:
                        vlcPlayer.SetDeinterlace(DeinterlaceMode.Yadif2x);
                        break;
                }
                SetMenuCheckState(deinterlaceMenu, mitem.TabIndex);
            }
        }

        /// <summary>
        /// The main window's rotate buttons reuse RotateClick by passing the matching menu item as
        /// sender, so that item's TabIndex (1 or 2) picks the direction.
        /// </summary>
        private void LeftRotateBtn_Click(object sender, RoutedEventArgs e)
        {
            RotateClick(leftrotateMenu, e);
        }
		
		private void RigthRotateBtn_Click(object sender, RoutedEventArgs e)
        {
            RotateClick(rightrotateMenu, e);
        }

        /// <summary>
        /// Updates the shared rotation in PublicStaticParams.VlcRotateType and applies it. TabIndex
        /// 1 steps counter-clockwise: Default, 270, 180, 90, back to Default. TabIndex 2 steps
        /// clockwise: Default, 90, 180, 270, Default. From a flip, either step restarts at 270 or
        /// 90. TabIndex 0 resets, and 3 and 4 set a horizontal or vertical flip rather than
        /// toggling one.
        /// </summary>
        private void RotateClick(object sender, RoutedEventArgs e)
        {
            PublicStaticParams.RotateType oldRotateType = PublicStaticParams.VlcRotateType;
            MenuItem mitem = (MenuItem)sender;
            if (mitem != null)
            {
                switch (mitem.TabIndex)
                {
                    case 0:
                        PublicStaticParams.VlcRotateType = PublicStaticParams.RotateType.Default;
                        break;
                    case 1:
                        switch (PublicStaticParams.VlcRotateType)
                        {
                            case PublicStaticParams.RotateType.Default:
                                PublicStaticParams.VlcRotateType = PublicStaticParams.RotateType.Transform270;
                                break;
                            case PublicStaticParams.RotateType.Transform90:
                                PublicStaticParams.VlcRotateType = PublicStaticParams.RotateType.Default;
                                break;
                            case PublicStaticParams.RotateType.Transform180:
                                PublicStaticParams.VlcRotateType = PublicStaticParams.RotateType.Transform90;
                                break;
                            case PublicStaticParams.RotateType.Transform270:
                                PublicStaticParams.VlcRotateType = PublicStaticParams.RotateType.Transform180;
                                break;
                            default:
                                PublicStaticParams.VlcRotateType = PublicStaticParams.RotateType.Transform270;
                                break;
                        }
                        break;
                    case 2:
                        switch (PublicStaticParams.VlcRotateType)
                        {
                            case PublicStaticParams.RotateType.Default:
                                PublicStaticParams.VlcRotateType = PublicStaticParams.RotateType.Transform90;
                                break;
                            case PublicStaticParams.RotateType.Transform90:
                                PublicStaticParams.VlcRotateType = PublicStaticParams.RotateType.Transform180;
                                break;
                            case PublicStaticParams.RotateType.Transform180:
                                PublicStaticParams.VlcRotateType = PublicStaticParams.RotateType.Transform270;
                                break;
                            case PublicStaticParams.RotateType.Transform270:
                                PublicStaticParams.VlcRotateType = PublicStaticParams.RotateType.Default;
                                break;
                            default:
                                PublicStaticParams.VlcRotateType = PublicStaticParams.RotateType.Transform90;
                                break;
                        }
                        break;
                    case 3:
                        PublicStaticParams.VlcRotateType = PublicStaticParams.RotateType.Hflip;
                        break;
                    case 4:
                        PublicStaticParams.VlcRotateType = PublicStaticParams.RotateType.Vflip;
                        break;
                }

                // Rotate reads the new value from PublicStaticParams, so it must be set before
                // this call. The media size is recomputed only when the change crosses between the
                // upright group (Default, 180, the flips) and the sideways group (90, 270), where
                // width and height swap: Default to 90 resizes, while Default to Hflip does not.
                vlcPlayer.Rotate();

                //Resize the meida size window
                if (oldRotateType == PublicStaticParams.RotateType.Default || oldRotateType == PublicStaticParams.RotateType.Transform180 
                    || oldRotateType == PublicStaticParams.RotateType.Hflip || oldRotateType == PublicStaticParams.RotateType.Vflip)
                {
                    if (PublicStaticParams.VlcRotateType == PublicStaticParams.RotateType.Transform270 || PublicStaticParams.VlcRotateType == PublicStaticParams.RotateType.Transform90)
                    {
                        mainWin.ChangeMediaSize();
                    }
                }
                else if (oldRotateType == PublicStaticParams.RotateType.Transform270 || oldRotateType == PublicStaticParams.RotateType.Transform90)
                {
                    if (PublicStaticParams.VlcRotateType == PublicStaticParams.RotateType.Default || PublicStaticParams.VlcRotateType == PublicStaticParams.RotateType.Transform180 
                        || PublicStaticParams.VlcRotateType == PublicStaticParams.RotateType.Hflip || PublicStaticParams.VlcRotateType == PublicStaticParams.RotateType.Vflip)
                    {
                        mainWin.ChangeMediaSize();
                    }
                }
            }
        }

        /// <summary>
        /// Scales the video window to a fraction or multiple of the media's size. TabIndex 0 to 3
        /// give 0.25, 0.5, 1 and 2, and any other index keeps 1. The uint cast truncates, so a 1366
        /// by 768 media at quarter size asks for 341 by 192.
        /// </summary>
        private void SizeClick(object sender, RoutedEventArgs e)
        {
            MenuItem mitem = (MenuItem)sender;
            if (mitem != null)
            {
                double scale = 1;
                switch (mitem.TabIndex)
                {
                    //Quarter Size
                    case 0:
                        scale = 0.25;
                        break;
                    //Half Size
                    case 1:
                        scale = 0.5;
                        break;
                    //Original Size
                    case 2:
                        scale = 1;
                        break;
                    //Double Size
                    case 3:
                        scale = 2;
                        break;
                }
                // InitMediaSize keeps the size it is given as the media's own, so the video's own
                // size is put back afterwards and the next choice scales from it again.
                double mediaWidth = mainWin.MediaWidth;
                double mediaHeight = mainWin.MediaHeight;
                mainWin.InitMediaSize((uint)(mediaWidth * scale), (uint)(mediaHeight * scale));
                mainWin.MediaWidth = mediaWidth;
                mainWin.MediaHeight = mediaHeight;
            }
        }

        /// <summary>
        /// TabIndex 0 clears the crop by passing null. Any other entry passes its Header text as
        /// the crop value, so headers must be in the form SetCrop accepts. The check mark then
        /// moves to the clicked entry in cropMenu.
        /// </summary>
        private void CropClick(object sender, RoutedEventArgs e)
        {
            MenuItem mitem = (MenuItem)sender;
            if (mitem != null)
            {
                int tabindex = mitem.TabIndex;
                if (tabindex == 0)
                {
                    vlcPlayer.SetCrop(null);
                }
                else
                {
                    vlcPlayer.SetCrop(mitem.Header.ToString());
                }
            }

            SetMenuCheckState(cropMenu, mitem.TabIndex);
        }

        /// <summary>
        /// An entry whose Header equals Dolby Surround sends channel 5, and every other entry sends
        /// its TabIndex. The check mark uses TabIndex in both cases.
        /// </summary>
        private void StereoModeClick(object sender, RoutedEventArgs e)
        {
            MenuItem mitem = (MenuItem)sender;
            if (mitem != null)
            {
                if (mitem.Header.Equals("Dolby Surround"))
                {
                    vlcPlayer.SetChannel(5);
                }
                else
                {
                    vlcPlayer.SetChannel(mitem.TabIndex);
                }
                SetMenuCheckState(channelsMenu, mitem.TabIndex);
            }
        }
            
        /// <summary>
        /// Both recent menus end with the clear entry. Counting down from Count - 2 removes every
        /// file entry and the separator above them, and keeps that last item. The saved list is
        /// emptied as well. Clearing stays disabled until AddToRecentMenus adds a file again, and
        /// the Count of 1 then makes it add the separator back.
        /// </summary>
        private void clearMenu_Click(object sender, RoutedEventArgs e)
        {
            for (int i = openrecentMenu.Items.Count - 2; i >= 0; i--)
            {
                openrecentMenu.Items.RemoveAt(i);
            }

            for (int i = mainWin.openrecentMenu.Items.Count - 2; i >= 0; i--)
            {
                mainWin.openrecentMenu.Items.RemoveAt(i);
            }

            xmlInstance.RecentFileList.Clear();
            clearMenu.IsEnabled = false;
            mainWin.clearMenu.IsEnabled = false;
        }

        /// <summary>
        /// Records the file that started playing, but only for the local audio, local video and
        /// Default types. A path already in the list moves to the end instead of being duplicated,
        /// and at the cap the oldest entry at index 0 is dropped. With a cap of 3 and a, b, c:
        /// playing d gives b, c, d, and playing a instead gives b, c, a.
        /// </summary>
        private void AddToRecentFiles(string path)
        {
            if (xmlInstance.RecentFileList == null)
            {
                return;
            }

            if (mainWin.PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Local_Audio || mainWin.PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Local_Video || mainWin.PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Default)
            {
                int index = xmlInstance.RecentFileList.IndexOf(path);
                if (index >= 0)
                {
                    xmlInstance.RecentFileList.RemoveAt(index);
                }

                if (xmlInstance.RecentFileList.Count >= PublicStaticParams.RecentFileCount)
                {
                    xmlInstance.RecentFileList.RemoveAt(0);
                }
                xmlInstance.RecentFileList.Add(path);

                AddToRecentMenus(path);
            }
        }

        /// <summary>
        /// Adds a path to the top of both recent menus, which are kept as mirrors: file entries,
        /// then a separator, then the clear entry. The first file added to a menu holding only the
        /// clear entry also brings the separator. A matching entry is removed at the same index in
        /// both menus, which relies on that mirroring. At Count of RecentFileCount + 2, the lowest
        /// file at Count - 3 is dropped: with a cap of 10 and 12 items, index 9 goes.
        /// </summary>
        private void AddToRecentMenus(string path)
        {
            if (openrecentMenu.Items.Count == 1)
            {
                Separator separator = new Separator();
                separator.Style = this.FindResource("MenuItemSeparatorStyle") as Style;
                openrecentMenu.Items.Insert(0, separator);

                Separator separator1 = new Separator();
                separator1.Style = this.FindResource("MenuItemSeparatorStyle") as Style;
                mainWin.openrecentMenu.Items.Insert(0, separator1);
            }

            for (int i = 0; i < openrecentMenu.Items.Count - 2; i++)
			{
				MenuItem mitem = openrecentMenu.Items[i] as MenuItem;
                if(mitem != null && mitem.Tag.ToString().Equals(path))
                {
                    openrecentMenu.Items.RemoveAt(i);
                    mainWin.openrecentMenu.Items.RemoveAt(i);

                    break;
                }			       
			}

            if (openrecentMenu.Items.Count >= PublicStaticParams.RecentFileCount + 2)
            {
                openrecentMenu.Items.RemoveAt(openrecentMenu.Items.Count - 3);
                mainWin.openrecentMenu.Items.RemoveAt(mainWin.openrecentMenu.Items.Count - 3);
            }

            MenuItem menuItem = new MenuItem();
            menuItem.Header = Path.GetFileName(path);
            menuItem.Tag = path;
            menuItem.Click += new RoutedEventHandler(recentfilesMenu_Click);
            openrecentMenu.Items.Insert(0, menuItem);

            MenuItem menuItem1 = new MenuItem();
            menuItem1.Header = Path.GetFileName(path);
            menuItem1.Tag = path;
            menuItem1.Click += new RoutedEventHandler(recentfilesMenu_Click);
            mainWin.openrecentMenu.Items.Insert(0, menuItem1);


            if (clearMenu.IsEnabled == false)
            {
                clearMenu.IsEnabled = true;
                mainWin.clearMenu.IsEnabled = true;
            }
        }

        /// <summary>
        /// Does nothing while the dialog is already visible. Otherwise it brings the windows
        /// forward, creates the dialog owned by the main window with mainWin.airPlay, and blocks in
        /// ShowDialog. Afterwards the window is hidden and closed, and the field is set back to
        /// null, so each opening builds a fresh dialog.
        /// </summary>
        private void settingsMenu_Click(object sender, RoutedEventArgs e)
        {

            if (settingWin != null && settingWin.Visibility == System.Windows.Visibility.Visible)
            {
                return;
            }

            ShowMainWindow();

            if (settingWin == null)
            {
                // The dialog is built with the main window's airPlay object each time, so it
                // always gets the current one.
                settingWin = new SettingWindow(mainWin.airPlay);
                settingWin.Owner = mainWin;
            }

            settingWin.ShowDialog();

            settingWin.Visibility = System.Windows.Visibility.Hidden; 
            settingWin.Close();
            settingWin = null;
        }

        /// <summary>
        /// Shows media information in a new modal dialog owned by this window. The dialog is closed
        /// and released once ShowDialog returns, as are the about, equalizer and synchronization
        /// dialogs below.
        /// </summary>
        private void fileinfoPopmenu_Click(object sender, RoutedEventArgs e)
        {
            MediaInfoWindow miw = new MediaInfoWindow();
            miw.Owner = this;

            miw.ShowDialog();
            miw.Close();
            miw = null;
        }

        private void aboutMenu_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow aw = new AboutWindow();
            aw.Owner = mainWin;
            aw.ShowDialog();
            aw.Close();
            aw = null;
        }

        /// <summary>
        /// Shared by the main window's exit entry and the tray menu; closing this window ends the
        /// process.
        /// </summary>
        private void exitMenu_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void VideoEqualizerClick(object sender, RoutedEventArgs e)
        {
            VideoEqualizerWindow veqw = new VideoEqualizerWindow();
            veqw.Owner = this;

            veqw.ShowDialog();
            veqw.Close();
        }

        /// <summary>
        /// The clicked entry's Tag is passed to the player's Equalizer call as the preset name, and
        /// its TabIndex moves the check mark in audioequalizerMenu.
        /// </summary>
        private void AudioEqualizer(object sender, RoutedEventArgs e)
        {
            MenuItem mitem = sender as MenuItem;
            if (mitem != null)
            {
                vlcPlayer.m_player.Equalizer(mitem.Tag.ToString());
                SetMenuCheckState(audioequalizerMenu, mitem.TabIndex);
            }
        }
        #endregion

        #region Advanced settings popmenu click event

        private void synchronizationMenu_Click(object sender, RoutedEventArgs e)
        {
            SynchronizationWindow sw = new SynchronizationWindow();
            sw.Owner = this;

            sw.ShowDialog();
            sw.Close();
        }

        /// <summary>
        /// Loads an external subtitle file chosen in a dialog and saves its folder in the settings.
        /// It adds a checked entry for the file to both subtitle menus, with TabIndex -2 and the
        /// full path as Tag. It then makes sure each menu starts with a Disable entry (TabIndex -1)
        /// and moves the check marks to the new file.
        /// </summary>
        private void subtitlesloadMenu_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = GeneralDialog.NewOpenSubtitlesFileOpenDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                xmlInstance.OpenSubtitleDir = Path.GetDirectoryName(dialog.FileName);

                vlcPlayer.SetSubtitleFile(dialog.FileName);

                    string strFileName = Path.GetFileName(dialog.FileName);

                    MenuItem menuItemEx = new MenuItem();
                    menuItemEx.TabIndex = -2;
                    menuItemEx.Header = strFileName;
                    menuItemEx.Tag = dialog.FileName;
                    menuItemEx.IsChecked = true;
                    menuItemEx.Click += new RoutedEventHandler(Extern_SubtitleTrack_Change);
                    subtitlestrackMenu.Items.Add(menuItemEx);

                    MenuItem menuItemEx1 = new MenuItem();
                    menuItemEx1.TabIndex = -2;
                    menuItemEx1.Header = strFileName;
                    menuItemEx1.Tag = dialog.FileName;
                    menuItemEx1.IsChecked = true;
                    menuItemEx1.Click += new RoutedEventHandler(Extern_SubtitleTrack_Change);

                    // The main window's subtitle menu ends with a separator and the load entry.
                    // When only the load entry is there, the separator and then the file entry are
                    // both inserted at the top. Otherwise the file entry goes just before the
                    // separator, at Count - 2.
                    if (mainWin.SubtitleMenu.Items.Count == 1)
                    {
                        Separator separator = new Separator();
                        separator.Style = this.FindResource("MenuItemSeparatorStyle") as Style;
                        mainWin.SubtitleMenu.Items.Insert(0, separator);
                        mainWin.SubtitleMenu.Items.Insert(0, menuItemEx1);
                    }
                    else
                    {
                        mainWin.SubtitleMenu.Items.Insert(mainWin.SubtitleMenu.Items.Count - 2, menuItemEx1);
                    }

                    if (subtitlestrackMenu.Items.Count > 0)
                    {
                        MenuItem menuItem = subtitlestrackMenu.Items[0] as MenuItem;
                        // A Disable entry is recognised by a Tag equal to DisableTrackName. One is
                        // inserted at the top only when the first item isn't one already, so
                        // repeated loads don't stack them.
                        if (!PublicStaticParams.DisableTrackName.Equals(menuItem.Tag))
                        {
                            MenuItem DisableMenuItemEx = new MenuItem();
                            DisableMenuItemEx.TabIndex = -1;
                            DisableMenuItemEx.Header = PublicStaticParams.FindSourceValue("Disable_Text");   	//"Track Disable";
                            DisableMenuItemEx.Tag = PublicStaticParams.DisableTrackName;
                            DisableMenuItemEx.IsChecked = false;
                            DisableMenuItemEx.Click += new RoutedEventHandler(SubtitleTrack_Change);
                            subtitlestrackMenu.Items.Insert(0, DisableMenuItemEx);
                        }
                    }

                    if (mainWin.SubtitleMenu.Items.Count > 0)
                    {
                        MenuItem menuItem = mainWin.SubtitleMenu.Items[0] as MenuItem;
                        if (!PublicStaticParams.DisableTrackName.Equals(menuItem.Tag))
                        {
                            MenuItem menuItemEx2 = new MenuItem();
                            menuItemEx2.TabIndex = -1;
                            menuItemEx2.Header = PublicStaticParams.FindSourceValue("Disable_Text");    	//"Track Disable";
                            menuItemEx2.Tag = PublicStaticParams.DisableTrackName;
                            menuItemEx2.IsChecked = false;
                            menuItemEx2.Click += new RoutedEventHandler(SubtitleTrack_Change);
                            mainWin.SubtitleMenu.Items.Insert(0, menuItemEx2);
                        }
                    }

                    // Checks the new file's entries in both menus and unchecks every other entry,
                    // matching on TabIndex -2 together with the Tag.
                    Refresh_Subtitle_MenuItem(menuItemEx);
            }
        }

        /// <summary>
        /// Volume steps of 20 on the control window's slider, the same step the Up and Down keys
        /// use.
        /// </summary>
        private void volumeinsPopmenu_Click(object sender, RoutedEventArgs e)
        {
            mainWin.ControlWin.volumeSlider.Value += 20;
        }

        private void volumedesPopmenu_Click(object sender, RoutedEventArgs e)
        {
            mainWin.ControlWin.volumeSlider.Value -= 20;
        }

        private void mutePopmenu_Click(Object sender, RoutedEventArgs e)
        {
            mainWin.ControlWin.MuteButton_Click(sender, e);
        }

        /// <summary>
        /// TabIndex 0, 1 and 2 map to Always, Never and WhilePlaing. The choice is written to the
        /// settings, checked in stayontopMenu and applied to both windows at once.
        /// </summary>
        public void stayontopMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mitem = (MenuItem)sender;
            if (mitem != null && xmlInstance != null)
            {
                switch (mitem.TabIndex)
                {
                    case 0:
                        xmlInstance.StayontopType = SettingConfigXml.StayonTopEnum.Always;
                        break;
                    case 1:
                        xmlInstance.StayontopType = SettingConfigXml.StayonTopEnum.Never;
                        break;
                    case 2:
                        xmlInstance.StayontopType = SettingConfigXml.StayonTopEnum.WhilePlaing;
                        break;
                }

                SetMenuCheckState(stayontopMenu, mitem.TabIndex);

                InitStayonTopMost();
            }
        }

        private void fullscreenPopmenu_Click(Object sender, RoutedEventArgs e)
        {
            mainWin.FullScreen();
        }

        /// <summary>
        /// Runs on its own thread so the UI doesn't wait while the snapshot is written.
        /// </summary>
        private void ScreenShotThread(string path)
        {
            vlcPlayer.SnapShot(path);
        }

        private void screenshotPopmenu_Click(Object sender, RoutedEventArgs e)
        {
            // The file name is the screenshot folder plus a timestamp down to milliseconds
            // (yyyyMMddHHmmssfff) and .png, so shots taken in different milliseconds get different
            // names.
            string strPath = string.Format(@"{0}\{1}.png", xmlInstance.ScreenShotPath, DateTime.Now.ToString("yyyyMMddHHmmssfff"));

            Thread screenShotThreadDelegate = new System.Threading.Thread(new ThreadStart(() => { ScreenShotThread(strPath); }));

            screenShotThreadDelegate.Start();
        }

        /// <summary>
        /// Opens a web page whose address is the Player_Url3 resource plus a suffix chosen by
        /// playing type. For the video types, a playing file with an .iso extension in any letter
        /// case uses the ISO suffix in place of the video suffix. Default and any unlisted type use
        /// StaticName.
        /// </summary>
        private void convertPopmenu_Click(Object sender, RoutedEventArgs e)
        {
            switch (mainWin.PlayingWindowType)
            {
                case PublicStaticParams.PlayingWindowTypeEnum.Default:
                    {
                        PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url3") + PublicStaticParams.StaticName);
                    }
                    break;
                case PublicStaticParams.PlayingWindowTypeEnum.AirSender:
                    {
                        PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url3") + PublicStaticParams.UrlTrack_AppTv);
                    }
                    break;
                case PublicStaticParams.PlayingWindowTypeEnum.Local_Audio:
                case PublicStaticParams.PlayingWindowTypeEnum.Radio:
                case PublicStaticParams.PlayingWindowTypeEnum.Airplay_Audio:
                    {
                        PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url3") + PublicStaticParams.UrlTrack_Play_Audio);
                    }
                    break;
                case PublicStaticParams.PlayingWindowTypeEnum.Local_Video:
                case PublicStaticParams.PlayingWindowTypeEnum.Airplay_Video:
                    string strTrack = PublicStaticParams.UrlTrack_Play_Video;
                    if(Path.GetExtension(PublicStaticParams.GlobalPlayingFilePath).ToUpper().Equals(".ISO"))
                    {
                        strTrack = PublicStaticParams.UrlTrack_Play_Iso;
                    }
                    
                    PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url3") + strTrack);

                    break;
                case PublicStaticParams.PlayingWindowTypeEnum.DvD:
                    {
                        PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url3") + PublicStaticParams.UrlTrack_Play_Dvd);
                    }
                    break;
                default:
                    {
                        PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url3") + PublicStaticParams.StaticName);
                    }
                    break;
            }
        }
        
        #endregion

        #region Menus Operation
        /// <summary>
        /// Checks the given entry and unchecks every other entry in videotrackMenu, comparing by
        /// TabIndex.
        /// </summary>
        private void Refresh_Video_MenuItem(MenuItem item)
        {
            if (item == null)
            {
                return;
            }

            item.IsChecked = true;

            foreach (MenuItem menuItem in videotrackMenu.Items)
            {
                if (menuItem.TabIndex != item.TabIndex)
                {
                    menuItem.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Moves the check mark by TabIndex in both audio menus, this window's and the main
        /// window's, so a choice made in either one shows in both.
        /// </summary>
        private void Refresh_Audio_MenuItem(MenuItem item)
        {
            if (item == null)
            {
                return;
            }

            foreach (MenuItem menuItem in mainWin.AudioMenu.Items)
            {
                if (menuItem.TabIndex != item.TabIndex)
                {
                    menuItem.IsChecked = false;
                }
                else
                {
                    menuItem.IsChecked = true;
                }
            }

            foreach (MenuItem menuItem in audiotrackMenu.Items)
            {
                if (menuItem.TabIndex != item.TabIndex)
                {
                    menuItem.IsChecked = false;
                }
                else
                {
                    menuItem.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Subtitle entries are matched on TabIndex and Tag together, because external files all
        /// share TabIndex -2 and differ only by the path in Tag.
        /// </summary>
        private void Refresh_Subtitle_MenuItem(MenuItem item)
        {
            if (item == null)
            {
                return;
            }

            item.IsChecked = true;  

            for (int i = 0; i < mainWin.SubtitleMenu.Items.Count; i++)
            {
                MenuItem menuItem = mainWin.SubtitleMenu.Items[i] as MenuItem;
                if (menuItem != null)
                {
                    if (menuItem.TabIndex == item.TabIndex && menuItem.Tag == item.Tag)
                    {
                        menuItem.IsChecked = true;
                    }
                    else
                    {
                        menuItem.IsChecked = false;
                    }
                }
            }

            for (int i = 0; i < subtitlestrackMenu.Items.Count; i++)
            {
                MenuItem menuItem = subtitlestrackMenu.Items[i] as MenuItem;
                if (menuItem != null)
                {
                    if (menuItem.TabIndex == item.TabIndex && menuItem.Tag == item.Tag)
                    {
                        menuItem.IsChecked = true;
                    }
                    else
                    {
                        menuItem.IsChecked = false;
                    }
                }
            }
        }

        private void Refresh_Title_MenuItem(MenuItem item)
        {
            if (item == null)
            {
                return;
            }

            item.IsChecked = true;

            foreach (MenuItem menuItem in titleMenu.Items)
            {
                if (menuItem.TabIndex != item.TabIndex)
                {
                    menuItem.IsChecked = false;
                }
                else
                {
                    menuItem.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Moves the chapter check mark within mainWin.ChaptersMenu, the menu VideoChapter builds.
        /// </summary>
        private void Refresh_Chapter_MenuItem(MenuItem item)
        {
            if (item == null)
            {
                return;
            }

            item.IsChecked = true;

            foreach (MenuItem menuItem in mainWin.ChaptersMenu.Items)
            {
                if (menuItem.TabIndex != item.TabIndex)
                {
                    menuItem.IsChecked = false;
                }
                else
                {
                    menuItem.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// The track, subtitle, chapter and title handlers share one pattern. Clicking an already
        /// checked entry does nothing. Otherwise the entry's TabIndex, which holds the player's id
        /// for that track, is sent to the player and the check marks are moved. Errors are logged
        /// and not raised.
        /// </summary>
        private void VideoTrack_Change(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mitem = (MenuItem)sender;
                if (mitem != null)
                {
                    if (!mitem.IsChecked)
                    {
                        vlcPlayer.SetVideoTrack(mitem.TabIndex);
                        Refresh_Video_MenuItem(mitem);
                    }
                }
            }
            catch (Exception e1)
            {
                LogHelper.WriteLog(string.Format("Error in function VideoTrack_Change, {0}",e1.Message));
            }
        }

        private void AudioTrack_Change(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mitem = (MenuItem)sender;
                if (mitem != null)
                {
                    if (!mitem.IsChecked)
                    {
                        vlcPlayer.SetAudioTrack(mitem.TabIndex);
                        Refresh_Audio_MenuItem(mitem);
                    }
                }
            }
            catch (Exception e1)
            {
                LogHelper.WriteLog(string.Format("Error in function AudioTrack_Change, {0}", e1.Message));
            }
        }

        private void SubtitleTrack_Change(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mitem = (MenuItem)sender;
                if (mitem != null)
                {
                    if (!mitem.IsChecked)
                    {
                        vlcPlayer.SetSubtitleTrack(mitem.TabIndex);
                        Refresh_Subtitle_MenuItem(mitem);
                    }
                }
            }
            catch (Exception e1)
            {
                LogHelper.WriteLog(string.Format("Error in function SubtitleTrack_Change, {0}", e1.Message));
            }
        }

        /// <summary>
        /// External subtitle entries reload their file from the path in Tag instead of choosing a
        /// track id, because their TabIndex is the shared -2.
        /// </summary>
        private void Extern_SubtitleTrack_Change(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mitem = (MenuItem)sender;
                if (mitem != null)
                {
                    if (!mitem.IsChecked)
                    {
                        if (mitem.Tag != null)
                        {
                            vlcPlayer.SetSubtitleFile(mitem.Tag.ToString());
                        }

                        Refresh_Subtitle_MenuItem(mitem);
                    }
                }
            }
            catch (Exception e1)
            {
                LogHelper.WriteLog(string.Format("Error in function SubtitleTrack_Change, {0}", e1.Message));
            }
        }

        /// <summary>
        /// Rebuilds the main window's chapter menu for the current title. The chapters button is
        /// enabled only when at least one chapter description comes back. With no chapters or a
        /// negative title, the menu stays empty and the button stays disabled.
        /// </summary>
        private void VideoChapter()
        {
            mainWin.ChaptersMenu.Items.Clear();
            mainWin.ChaptersBtn.IsEnabled = false;

            if (vlcPlayer.m_player.ChapterCount > 0 && vlcPlayer.m_player.Title >= 0)
            {
                IEnumerable<TrackDescription> barr = vlcPlayer.m_player.GetChapterDescription(vlcPlayer.m_player.Title).ToArray();

                foreach (TrackDescription t in barr)
                {
                    string s = General.CheckStringCode(t.Name);
                    MenuItem mitem = new MenuItem();

                    mitem.TabIndex = t.Id;
                    // Header shows translated Disable or Track text, while Tag keeps the
                    // untranslated string so RefreshMenuItem can translate it again after a
                    // language change.
                    mitem.Header = s.Equals(PublicStaticParams.DisableTrackName) ? PublicStaticParams.FindSourceValue("Disable_Text") : (s.IndexOf("Track") >= 0 ? s.Replace("Track", PublicStaticParams.FindSourceValue("Track_Text")) : s);
                    mitem.Tag = s;
                    // The entry whose id equals the player's current Chapter starts out checked,
                    // which Event_DurationChanged later keeps in step.
                    mitem.IsChecked = vlcPlayer.m_player.Chapter == t.Id ? true : false;
                    mitem.Click += new RoutedEventHandler(ChapterTrack_Click);

                  
                    mainWin.ChaptersMenu.Items.Add(mitem);
                }

                mainWin.ChaptersBtn.IsEnabled = barr.Count() > 0 ? true : false;
            }
        }

        /// <summary>
        /// Rebuilds both windows' subtitle menus from the player's subtitle tracks, naming unnamed
        /// ones Track1, Track2 and so on by position. While subtitles are enabled, the main
        /// window's menu also gets a separator (only if tracks exist) and a Load subtitle file...
        /// entry. That gives the layout subtitlesloadMenu_Click inserts into.
        /// </summary>
        private void SubtitleTrack()
        {
            int i = 1;
            subtitlestrackMenu.Items.Clear();
            mainWin.SubtitleMenu.Items.Clear();
            IEnumerable<TrackDescription> sarr = vlcPlayer.m_player.SubtitleTracksInfo.ToArray();

            foreach (TrackDescription t in sarr)
            {
                string s = General.CheckStringCode(t.Name);
                if (string.IsNullOrEmpty(s))
                {
                    s = string.Format("Track{0}", i);                  
                }

                MenuItem mitem = new MenuItem();
                mitem.TabIndex = t.Id;
                mitem.Header = s.Equals(PublicStaticParams.DisableTrackName) ? PublicStaticParams.FindSourceValue("Disable_Text") : (s.IndexOf("Track") >= 0 ? s.Replace("Track", PublicStaticParams.FindSourceValue("Track_Text")) : s);
                mitem.Tag = s;
                mitem.IsChecked = vlcPlayer.m_player.SubTitle == t.Id ? true : false;
                mitem.Click += new RoutedEventHandler(SubtitleTrack_Change);
                mainWin.SubtitleMenu.Items.Add(mitem);


                MenuItem mitem1 = new MenuItem();
                mitem1.TabIndex = t.Id;
                mitem1.Header = s.Equals(PublicStaticParams.DisableTrackName) ? PublicStaticParams.FindSourceValue("Disable_Text") : (s.IndexOf("Track") >= 0 ? s.Replace("Track", PublicStaticParams.FindSourceValue("Track_Text")) : s);
                mitem1.Tag = s;
                mitem1.IsChecked = vlcPlayer.m_player.SubTitle == t.Id ? true : false;
                mitem1.Click += new RoutedEventHandler(SubtitleTrack_Change);

                subtitlestrackMenu.Items.Add(mitem1);
                i++;
            }              

            // The subtitle button follows subtitlesPopmenu, which the position-changed setup
            // enables when the media has video tracks.
            mainWin.SubtitleBtn.IsEnabled = subtitlesPopmenu.IsEnabled ? true : false;

            if(subtitlesPopmenu.IsEnabled)
            {
                if (mainWin.SubtitleMenu.Items.Count > 0)
                {
                    Separator separator = new Separator();
                    separator.Style = this.FindResource("MenuItemSeparatorStyle") as Style;
                    mainWin.SubtitleMenu.Items.Add(separator);
                }
                MenuItem menuItem = new MenuItem();
                menuItem.Header = PublicStaticParams.FindSourceValue("Load_Subtitles_Text");    //"Load subtitle file...";
                menuItem.Tag = "Load subtitle file...";
                menuItem.Click += new RoutedEventHandler(subtitlesloadMenu_Click);

                mainWin.SubtitleMenu.Items.Add(menuItem);
            }
        }

        /// <summary>
        /// Rebuilds both audio menus from the player's audio tracks, naming unnamed ones by
        /// position. The audio button and menu are enabled only when there is at least one track.
        /// </summary>
        private void AudioTrack()
        {
            int i = 1;
            audiotrackMenu.Items.Clear();
            mainWin.AudioMenu.Items.Clear();
            IEnumerable<TrackDescription> barr = vlcPlayer.m_player.AudioTracksInfo.ToArray();

            foreach (TrackDescription t in barr)
            {
                string s = General.CheckStringCode(t.Name);
                if (string.IsNullOrEmpty(s))
                {
                    s = string.Format("Track{0}", i);
                }

                MenuItem mitem = new MenuItem();
                mitem.TabIndex = t.Id;
                mitem.Header = s.Equals(PublicStaticParams.DisableTrackName) ? PublicStaticParams.FindSourceValue("Disable_Text") : (s.IndexOf("Track") >= 0 ? s.Replace("Track", PublicStaticParams.FindSourceValue("Track_Text")) : s);
                mitem.Tag = s;
                mitem.IsChecked = vlcPlayer.m_player.AudioTrack == t.Id ? true : false;
                mitem.Click += new RoutedEventHandler(AudioTrack_Change);           
                mainWin.AudioMenu.Items.Add(mitem);


                MenuItem mitem1 = new MenuItem();
                mitem1.TabIndex = t.Id;
                mitem1.Header = s.Equals(PublicStaticParams.DisableTrackName) ? PublicStaticParams.FindSourceValue("Disable_Text") : (s.IndexOf("Track") >= 0 ? s.Replace("Track", PublicStaticParams.FindSourceValue("Track_Text")) : s);
                mitem1.Tag = s;
                mitem1.IsChecked = vlcPlayer.m_player.AudioTrack == t.Id ? true : false;
                mitem1.Click += new RoutedEventHandler(AudioTrack_Change);
                audiotrackMenu.Items.Add(mitem1);
                i++;

            }
            mainWin.AudioBtn.IsEnabled = barr.Count() > 0 ? true : false;
            audioPopmenu.IsEnabled = barr.Count() > 0 ? true : false;
        }

        private void ChapterTrack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mitem = (MenuItem)sender;
                if (mitem != null)
                {
                    if (!mitem.IsChecked)
                    {
                        vlcPlayer.SetChapter(mitem.TabIndex);
                        Refresh_Chapter_MenuItem(mitem);
                    }
                }
            }
            catch (Exception e1)
            {
                LogHelper.WriteLog(string.Format("Error in function ChapterTrack_Click, {0}", e1.Message));
            }
        }

        private void TitleTrack_Change(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mitem = (MenuItem)sender;
                if (mitem != null)
                {
                    if (!mitem.IsChecked)
                    {
                        vlcPlayer.SetTitleTrack(mitem.TabIndex);
                        Refresh_Title_MenuItem(mitem);
                    }
                }
            }
            catch (Exception e1)
            {
                LogHelper.WriteLog(string.Format("Error in function TitleTrack_Change, {0}", e1.Message));
            }
        }

        #endregion
     
        #region Vlc events

        /// <summary>
        /// Runs when the main window raises InitVlc. The null check means the singleton is fetched
        /// and its events subscribed only once, however often InitVlc fires. Most of the handlers
        /// subscribed here queue their work on this window's dispatcher before touching any
        /// controls.
        /// </summary>
        private void InitVlcEvents()
        {
            try
            {
                if (vlcPlayer == null)
                {
                    vlcPlayer = VlcPlayer.GetInstance();

                    vlcPlayer.m_player.Events.MediaChanged += new EventHandler<MediaPlayerMediaChanged>(Event_MediaChanged);
                    vlcPlayer.m_player.Events.PlayerPositionChanged += new EventHandler<MediaPlayerPositionChanged>(Events_PlayerPositionChanged);
                    vlcPlayer.m_player.Events.PlayerTitleChanged += new EventHandler<MediaPlayerTitleChanged>(Events_PlayerTitleChanged);
                    vlcPlayer.DurationChanged += new EventHandler<MediaDurationChange>(Event_DurationChanged);

                    vlcPlayer.m_player.Events.PlayerPlaying += new EventHandler(Events_PlayerPlaying);
                    vlcPlayer.m_player.Events.PlayerStopped += new EventHandler(Events_PlayerStopped);
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(string.Format("Init vlc events failed in player window, {0}",e.Message));
            }
        }

        /// <summary>
        /// On new media: clears the known size and aspect ratio, and clears MediaInitFinish so the
        /// next position change rebuilds the menus. It also repositions the control window,
        /// disables the per-media controls and records the file in the recent list.
        /// </summary>
        void Event_MediaChanged(object sender, MediaPlayerMediaChanged e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                mainWin.MediaAspectRatio = 0;
                mainWin.MediaWidth = 0;
                mainWin.MediaHeight = 0;

                MediaInitFinish = false;

                mainWin.SetControlWindowPosition();

                ResetComponentsState();

                AddToRecentFiles(PublicStaticParams.GlobalPlayingFilePath);

            }));
        }

        private void Events_DurationChanged(object sender, MediaDurationChange e)
        {
            MediaInitFinish = false;          
        }

        /// <summary>
        /// A title change forgets the media size and clears MediaInitFinish, so the next position
        /// change measures the new title and rebuilds its menus.
        /// </summary>
        void Events_PlayerTitleChanged(object sender, MediaPlayerTitleChanged e)
        {
            mainWin.MediaWidth = 0;
            mainWin.MediaHeight = 0;
            MediaInitFinish = false;
        }

        /// <summary>
        /// Queued on the dispatcher when the duration changes. It checks the current title in
        /// titleMenu if it isn't checked yet. If the chapter menu's item count no longer equals
        /// ChapterCount, it rebuilds that menu and returns at once; otherwise it moves the chapter
        /// check. The subtitle and audio menus are rebuilt only when it doesn't return there.
        /// </summary>
        private void Event_DurationChanged(object sender, MediaDurationChange e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                //titleMenu   change
                if (vlcPlayer.m_player.TitleCount > 0)
                {
                    foreach (MenuItem item in titleMenu.Items)
                    {
                        if (item.TabIndex == vlcPlayer.m_player.Title && !item.IsChecked)
                        {
                            Refresh_Title_MenuItem(item);
                            break;
                        }
                    }
                }

                //chaptersMenu change
                if (vlcPlayer.m_player.ChapterCount > 0)
                {
                    if (vlcPlayer.m_player.ChapterCount != mainWin.ChaptersMenu.Items.Count)
                    {
                        VideoChapter();
                        return;
                    }
                    else
                    {
                        foreach (MenuItem item in mainWin.ChaptersMenu.Items)
                        {
                            if (item.TabIndex == vlcPlayer.m_player.Chapter && !item.IsChecked)
                            {
                                Refresh_Chapter_MenuItem(item);
                                break;
                            }
                        }
                    }
                }

                SubtitleTrack();

                AudioTrack();
            }));        
        }

        /// <summary>
        /// Per-media setup, run once after each reset of MediaInitFinish. The flag is set before
        /// queuing, so position events that arrive before the queued work runs return at once. The
        /// four audio-like types in the first test only disable the per-media controls. Of those
        /// four, the two in the inner test keep file info enabled.
        /// </summary>
        private void Events_PlayerPositionChanged(object sender, MediaPlayerPositionChanged e)
        {
            if (MediaInitFinish)
            {
                return;
            }

            MediaInitFinish = true;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mainWin.PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Local_Audio
                    || mainWin.PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Radio
                    || mainWin.PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.AirSender
                    || mainWin.PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Airplay_Audio
                )
                {
                    ResetComponentsState();

                    if(mainWin.PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Local_Audio
                        || mainWin.PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Airplay_Audio)
                    {
                        fileinfoPopmenu.IsEnabled = true;
                    }
                    return;
                }

                // For the other types, it builds the video track menu and enables the video,
                // subtitle, sync, screenshot and full-screen entries only when there is at least
                // one video track. Then it rebuilds the audio, subtitle, chapter and title menus.
                fileinfoPopmenu.IsEnabled = true;

                int i = 1;
                videotrackMenu.Items.Clear();
                IEnumerable<TrackDescription> barr = vlcPlayer.m_player.VideoTracksInfo.ToArray();

                foreach (TrackDescription t in barr)
                {
                    string s = General.CheckStringCode(t.Name);
                    if (string.IsNullOrEmpty(s))
                    {
                        s = string.Format("Track{0}", i);                       
                    }

                    MenuItem mitem = new MenuItem();
                    mitem.TabIndex = t.Id;
                    mitem.Header = s.Equals(PublicStaticParams.DisableTrackName) ? PublicStaticParams.FindSourceValue("Disable_Text") : (s.IndexOf("Track") >= 0 ? s.Replace("Track", PublicStaticParams.FindSourceValue("Track_Text")) : s);
                    mitem.Tag = s;
                    mitem.IsChecked = vlcPlayer.m_player.VideoTrack == t.Id ? true : false;
                    mitem.Click += new RoutedEventHandler(VideoTrack_Change);
                    videotrackMenu.Items.Add(mitem);
                    i++;
                }

                videoPopmenu.IsEnabled = barr.Count() > 0 ? true : false;

                subtitlesPopmenu.IsEnabled = barr.Count() > 0 ? true : false;

                synchronizationMenu.IsEnabled = videoPopmenu.IsEnabled;

                screenshotPopmenu.IsEnabled = videoPopmenu.IsEnabled;

                fullscreenPopmenu.IsEnabled = videoPopmenu.IsEnabled;

                AudioTrack();

                SubtitleTrack();

                VideoChapter();

                titleMenu.Items.Clear();
                IEnumerable<TrackDescription> titleArr = vlcPlayer.m_player.TitleInfo.ToArray();

                foreach (TrackDescription t in titleArr)
                {
                    MenuItem mitem = new MenuItem();
                    mitem.TabIndex = t.Id;
                    mitem.Header = General.CheckStringCode(t.Name);
                    mitem.IsChecked = vlcPlayer.m_player.Title == t.Id ? true : false;
                    mitem.Click += new RoutedEventHandler(TitleTrack_Change);
                    titleMenu.Items.Add(mitem);
                }

                MediaTrack[] totalTrackInfo = null;

                // If the media's track details can't be read, the setup stops here and the media
                // size and rotate buttons stay as they were. MediaInitFinish is already true, so
                // this is not retried for the same media.
                try
                {
                    totalTrackInfo = vlcPlayer.m_media.TracksInfoEx;
                }
                catch
                {
                    return;
                }


                // Finds the current video track's position in the track list and steps back one,
                // then uses that number as an index among the video entries of TracksInfoEx. If
                // the current track is the second entry, iPos ends at 1 and becomes 0, and the
                // first video MediaTrack sizes the window. If it is the first entry, iPos becomes
                // -1 and the method returns.
                int iPos = -1;
                foreach (TrackDescription t in barr)
                {
                    iPos++;
                    if (t.Id == vlcPlayer.m_player.VideoTrack)
                    {
                        break;
                    }
                }
                iPos--;

                if (iPos < 0 || iPos >= barr.Count())
                {
                    return;
                }

                int iIndex = 0;
                foreach (MediaTrack trackInfo in totalTrackInfo)
                {
                    if (trackInfo.TrackType == TrackType.Video && iIndex++ == iPos)
                    {
                        VideoTrack vTrackInfo = trackInfo as VideoTrack;
                        // The selected track's own width and height become the main window's media
                        // size, which SizeClick later scales from.
                        mainWin.InitMediaSize(vTrackInfo.Width, vTrackInfo.Height, false);                

                        break;
                    }
                }

                mainWin.LeftRotateBtn.IsEnabled = barr.Count() > 0 ? true : false;
                mainWin.RigthRotateBtn.IsEnabled = barr.Count() > 0 ? true : false;

                mainWin.TrackPanel.Margin = barr.Count() > 0 ? new Thickness(109, 0, 0, 0) : new Thickness(20, 0, 0, 0);

                MediaInitFinish = true;
            }));
        }

        /// <summary>
        /// The play entry is enabled on Playing and disabled on Stopped, both through the
        /// dispatcher; Stopped also disables the per-media controls.
        /// </summary>
        private void Events_PlayerPlaying(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                playPopmenu.IsEnabled = true;
            }));
        }

        private void Events_PlayerStopped(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                playPopmenu.IsEnabled = false;

                ResetComponentsState();
            }));
        }

        /// <summary>
        /// Translates the headers again in the track, subtitle, chapter and audio menus of both
        /// windows after a language switch; titleMenu is not included. Does nothing when no
        /// settings were loaded.
        /// </summary>
        private void LanguageChange()
        {
            if (xmlInstance == null)
            {
                return;
            }

            //Set popmenu language
            RefreshMenuItem(videotrackMenu.Items);
            RefreshMenuItem(audiotrackMenu.Items);
            RefreshMenuItem(subtitlestrackMenu.Items);
            RefreshMenuItem(mainWin.ChaptersMenu.Items);
            RefreshMenuItem(mainWin.SubtitleMenu.Items);
            RefreshMenuItem(mainWin.AudioMenu.Items);
        }


        /// <summary>
        /// Rewrites headers from each item's Tag. DisableTrackName becomes the Disable text. Any
        /// Tag containing Track has that word replaced, so Track2 becomes the Track text followed
        /// by 2. The load entry gets the load text. Other Tags, missing Tags and separators are
        /// left alone. A Tag equal to DisableTrackName is tested before the Track substring.
        /// </summary>
        private void RefreshMenuItem(ItemCollection collection)
        {
            if (collection == null || collection.Count <= 0)
            {
                return;
            }

            foreach (object obj in collection)
            {
                MenuItem mi = obj as MenuItem;
                if (mi != null)
                {
                    string strMark = mi.Tag as string;
                    if (!string.IsNullOrWhiteSpace(strMark))
                    {
                        if (strMark.Equals(PublicStaticParams.DisableTrackName))
                        {
                            mi.Header = PublicStaticParams.FindSourceValue("Disable_Text");
                        }
                        else if (strMark.IndexOf("Track") >= 0)
                        {
                            mi.Header = strMark.Replace("Track", PublicStaticParams.FindSourceValue("Track_Text"));
                        }
                        else if (strMark.Equals("Load subtitle file..."))
                        {
                            mi.Header = PublicStaticParams.FindSourceValue("Load_Subtitles_Text");
                        }
                    }
                }
            }
        }
        #endregion
    }
}
