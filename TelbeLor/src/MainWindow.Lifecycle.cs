/*
 * Handles the main window's lifecycle alongside an owner window that it keeps at the same position
 * and size. Once content has rendered, it syncs the owner, records the handle and process id,
 * attaches the control window, arms a one-shot five-second init timer, may show a modal register
 * prompt, and only then sets InitFinish. Size and location events are mirrored onto Owner and then
 * passed to ControlWin. Deferred startup work runs from one-shot DispatcherTimers that disable
 * themselves on their first tick. Closing saves the settings and then shuts down AirPlay,
 * downloads, conversions, threads and other windows in a fixed order.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Declarations;
using Declarations.Events;
using Declarations.Media;
using Implementation;
using LibAirplayWrapper;
using Microsoft.Win32;
using NewPlaylist;
using Upgrade;
using TelbeLor.@global;
using TelbeLor.style;
using TelbeLor.youtube;
using Size = System.Windows.Size;

namespace TelbeLor
{
    public partial class MainWindow
    {
        /// <summary>
        /// Runs once the window has rendered, so native handles exist here. ShowRegisterWindow can
        /// block on a modal dialog, so PlayParaFile and InitFinish wait until that dialog closes.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if(Owner != null)
            {
                // The owner is moved and resized onto this window so the two start aligned.
                // SizeChanged and LocationChanged keep them in step after that.
                HwndSource source = (HwndSource)PresentationSource.FromVisual(Owner);
                OwnerHandle = source.Handle;
                Owner.Left = Left;
                Owner.Top = Top;
                Owner.Width = ActualWidth;
                Owner.Height = ActualHeight;
            }

            // WindowInteropHelper gives a nonzero handle here because the window has already been
            // shown and rendered.
            Handle = new WindowInteropHelper(this).Handle;
            pid = Process.GetCurrentProcess().Id;
            
            ControlWin.Owner = this;
            ControlWin.RefreshOwnerLeftAndTop();

            // InitinitTimer returns early if the timer already exists, so calling this again never
            // starts a second init run.
            InitinitTimer();

            ShowRegisterWindow();

            PlayParaFile();

            InitFinish = true;
        }

        /// <summary>
        /// Shows the register dialog at most once per calendar day. It returns without prompting
        /// when there are no settings, when the stored license is in LicenseCodeArr (the menu is
        /// hidden too), or when the skipped version equals the running exe's major version.
        /// </summary>
        private void ShowRegisterWindow()
        {
            if (XmlInstance == null)
                return;

            // Reset first so FreeRegister ends up true only when the license check below matches
            // or the dialog sets it.
            PublicStaticParams.FreeRegister = false;

            string ModnulePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            string MajorExeVersion = global::Upgrade.UpgradeConfig.GetMajorExeVersion(ModnulePath);

            if (!string.IsNullOrWhiteSpace(XmlInstance.RegisterLicense)
                && PublicStaticParams.LicenseCodeArr.Contains(XmlInstance.RegisterLicense))
            {
                PublicStaticParams.FreeRegister = true;
                registerMenu.Visibility = Visibility.Collapsed;
                return;
            }

            if (XmlInstance.LicenseSkipVersion.Equals(MajorExeVersion))
                return;

            // If the last prompt was on today's date, the gap is always under one day, so the
            // method returns. Example: prompted at 09:00, now 18:00 gives Days 0 and no prompt.
            // Prompted yesterday at 23:00, now 01:00 has a different date, so it prompts.
            if (DateTime.Now.Date == XmlInstance.LastRegisterDate.Date)
            {
                if ((DateTime.Now - XmlInstance.LastRegisterDate).Days < 1)
                    return;
            }

            registerMenu.Visibility = Visibility.Visible;

            // The prompt time is stored before the dialog opens, so this showing counts toward the
            // once-per-day rule however the dialog ends.
            XmlInstance.LastRegisterDate = DateTime.Now;
            RegisterWindow registerWin = new RegisterWindow();
            registerWin.Owner = this;
            registerWin.ShowDialog();

            // The dialog may set FreeRegister, so the menu's visibility is decided again after it
            // closes.
            registerMenu.Visibility = (PublicStaticParams.FreeRegister == true) ?
                Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// In Normal size style, width and height are capped at GetMaxWidth and GetMaxHeight. Setting
        /// Width or Height raises this event again, so the handler returns unless the other side
        /// changed too, and the re-raised event copies the capped value to the owner.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                if (PublicStaticParams.WinSizeStyle == PublicStaticParams.WindowSizeStyle.Normal)
                {
                    double MaxWidth = GetMaxWidth();
                    if (e.NewSize.Width > MaxWidth)
                    {
                        Width = MaxWidth;
                        if (!e.HeightChanged)
                        {
                            return;
                        }
                    }
                }
                // Reached when the width is within the cap, or when it was capped while the height
                // also changed. The owner takes the new width so both windows stay the same size.
                Owner.Width = e.NewSize.Width;
            }

            if (e.HeightChanged)
            {
                if (PublicStaticParams.WinSizeStyle == PublicStaticParams.WindowSizeStyle.Normal)
                {
                    double MaxHeight = GetMaxHeight();
                    if (e.NewSize.Height > MaxHeight)
                    {
                        Height = MaxHeight;
                        if (!e.WidthChanged)
                        {
                            return;
                        }
                    }
                }
                Owner.Height = e.NewSize.Height;
            }

            // ControlWin is told about the change only after the owner has been resized.
            if (ControlWin != null)
            {
                ControlWin.Owner_SizeChanged(e);
            }
        }

        /// <summary>
        /// Copies every move onto the owner so it stays under this window, then lets ControlWin
        /// follow.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            Owner.Left = this.Left;
            Owner.Top = this.Top;

            if (ControlWin != null)
            {
                ControlWin.Owner_LocationChanged();
            }
        }

        /// <summary>
        /// A one-shot timer. Its tick disables it before doing any work, so statistics and
        /// auto-upgrade start 500 ms after arming and run only once.
        /// </summary>
        private void InitStaticTimer()
        {
            staticTimer = new DispatcherTimer();
            staticTimer.Interval = TimeSpan.FromMilliseconds(500);
            staticTimer.Tick += new EventHandler(staticTimer_Tick);
            staticTimer.IsEnabled = true;
        }

        void staticTimer_Tick(object sender, EventArgs e)
        {
            staticTimer.IsEnabled = false;

            // Failures are logged and swallowed so neither call can break the UI thread that
            // DispatcherTimer ticks on.
            try
            {
                Statistics.Instance.Start();

                youtube.Upgrade.Instance.StartAutoUpgrade();
            }
            catch (Exception ex)
            {
                LogHelperNameSpace.LogHelper.WriteLog(string.Format("Error in function staticTimer_Tick, {0}", ex.Message));
            }
        }

        /// <summary>
        /// Arms a single five-second delay before the AirPlay and update work. The null check makes
        /// repeated calls harmless.
        /// </summary>
        public void InitinitTimer()
        {
            if (initTimer != null)
                return;

            initTimer = new DispatcherTimer();
            initTimer.Interval = TimeSpan.FromSeconds(5);
            initTimer.Tick += new EventHandler(initTimer_Tick);
            initTimer.IsEnabled = true;
        }

        void initTimer_Tick(object sender, EventArgs e)
        {
            // Disabled first so the setup below runs only once. The AirPlay receiver is
            // initialised before it is opened, then the sender is set up, and the timers start
            // after both.
            initTimer.IsEnabled = false;

            InitAirplayit();
            OpenAirplayit();

            InitAirSender();

            InitAirplayitTimer();
            InitAirSenderTimer();
            InitAudioSenderTimer();
            CheckForUpdates();
        }

        /// <summary>
        /// Restores the saved loop mode as a number and picks the matching button style. Any
        /// unknown stored value falls back to Default, the same as a stored Default.
        /// </summary>
        private void InitWindowControlsStates()
        {
            if(XmlInstance==null)
                return;

            switch (XmlInstance.NewPlaylistCycleType)
            {
                case (int)PublicStaticParams.EnumLoopType.Default:
                    PublicStaticParams.PlaylistModeType = PublicStaticParams.EnumLoopType.Default;
                    CycleBtn.Style = (Style)this.FindResource("Default_List_Button_Style");
                    break;
                case (int)PublicStaticParams.EnumLoopType.Single:
                    PublicStaticParams.PlaylistModeType = PublicStaticParams.EnumLoopType.Single;
                    CycleBtn.Style = (Style)this.FindResource("Single_Button_Style");
                    break;
                case (int)PublicStaticParams.EnumLoopType.Order:
                    PublicStaticParams.PlaylistModeType = PublicStaticParams.EnumLoopType.Order;
                    CycleBtn.Style = (Style)this.FindResource("Cycle_Button_Style");
                    break;
                case (int)PublicStaticParams.EnumLoopType.Random:
                    PublicStaticParams.PlaylistModeType = PublicStaticParams.EnumLoopType.Random;
                    CycleBtn.Style = (Style)this.FindResource("Random_Button_Style");

                    break;
                default:
                    PublicStaticParams.PlaylistModeType = PublicStaticParams.EnumLoopType.Default;
                    CycleBtn.Style = (Style)this.FindResource("Default_List_Button_Style");
                    break;
            }
        }

        /// <summary>
        /// The window can be dragged only in Normal size style.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (PublicStaticParams.WinSizeStyle == PublicStaticParams.WindowSizeStyle.Normal)
                this.DragMove();
        }

        #region Close
        /// <summary>
        /// Settings are saved first so later shutdown failures can't lose them. The mirror handler
        /// is unhooked before StopServer so the server no longer calls back into this window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            XmlInstance.SaveToXml();

            if (airPlay != null)
            {
                airPlay.ScreenMirrorStartHandle -= ScreenMirrorStart;
                airPlay.StopServer();
            }
            

            StopAllDownload();
            StopConvertThread();
            StopAllThread();
            CloseOthersWindows();

            UpgradeHelper.GetUpgradeHelper().Stop();
        }

        #endregion

        /// <summary>
        /// Detects a double click. Every click adds to the count and starts a 600 ms timer that
        /// resets it to 0 on a thread-pool thread; the previous click's timer is disposed, so only
        /// the latest one resets the count. Example: clicks at 0 ms and 400 ms give a count
        /// of 2 and toggle full screen. Clicks at 0 ms and 700 ms do not, because the count was
        /// reset at 600 ms.
        /// </summary>
        private void FullScreen_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TitleClickCount++;

            if (TitleClickTimer != null)
            {
                // Only the newest timer may reset the count, so the previous click's timer is
                // discarded.
                TitleClickTimer.Dispose();
            }
            System.Timers.Timer t = new System.Timers.Timer(600);
            TitleClickTimer = t;
            t.Interval = 600;
            t.Elapsed += (s, ee) =>
            {
                t.Enabled = false;
                TitleClickCount = 0;
            };
            t.Enabled = true;

            // An even count means the second click came within 600 ms. The timer is stopped and
            // the count is cleared, so a third quick click starts a new pair instead of toggling
            // again.
            if (TitleClickCount % 2 == 0)
            {
                t.Enabled = false;
                FullScreen();
                TitleClickCount = 0;
            }
        }

        /// <summary>
        /// Stores the ratio of DefaultDpi to the desktop's DPI, read through a Graphics object for
        /// the screen (FromHwnd(IntPtr.Zero)). For example, a DefaultDpi of 96 on a 120 DPI screen
        /// gives 0.8.
        /// </summary>
        private void InitDpi()
        {
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                PublicStaticParams.DpiX = PublicStaticParams.DefaultDpi/ graphics.DpiX;
                PublicStaticParams.DpiY = PublicStaticParams.DefaultDpi/ graphics.DpiY;
            }
        }

        /// <summary>
        /// OnInit is subscribed before Init so the event is caught even if Init raises it
        /// synchronously. Any exception is logged and the manager stays unsubscribed only if
        /// GetInstance itself fails.
        /// </summary>
        private void InitPlaylistManager()
        {
            try
            {
                playlistManager = PlaylistManager.GetInstance();
                playlistManager.OnInit += playlistManager_OnInit;
                playlistManager.Init();
            }
            catch (Exception ex)
            {
                LogHelperNameSpace.LogHelper.WriteLog(
                    string.Format("Init playlist manager failed, {0}", ex.Message));
            }
        }

        /// <summary>
        /// BeginInvoke queues the work on this window's dispatcher whatever thread raises OnInit.
        /// The views receive the manager before PlaylistLoad, and PlaylistInitFinish is set only
        /// after loading. Exceptions inside the queued action are raised on the dispatcher, not in
        /// this catch.
        /// </summary>
        void playlistManager_OnInit(object sender, bool success)
        {
            if (success)
            {
                try
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        playlistView.playlistManager = playlistManager;
                        ItemWrap.playlistManager = playlistManager;
                        MusicGrid.playlistManager = playlistManager;

                        playlistView.PlaylistLoad();

                        PlaylistInitFinish = true;
                    }));
                }
                catch (Exception ex)
                {
                    LogHelperNameSpace.LogHelper.WriteLog(
                        string.Format("Init listbox failed, {0}", ex.Message));
                }
            }
            else
            {
                // On failure the views never receive the manager, and PlaylistInitFinish is not
                // set here.
                LogHelperNameSpace.LogHelper.WriteLog(
                    string.Format("Create playlist failed"));
            }
        }

        /// <summary>
        /// Creates the shared VLC player only on the first call, so its handlers are never attached
        /// twice even though RadioBtn_Click calls this every time. ControlWin.InitVlc still runs on
        /// every call. Exceptions are logged, not rethrown.
        /// </summary>
        public void InitVlcPlayer()
        {
            try
            {
                if (vlcPlayer == null)
                {
                    vlcPlayer = VlcPlayer.GetInstance();
                    // The output handle is set before any handlers are attached and before InitVlc
                    // subscribers run.
                    vlcPlayer.SetHandle(PlayerHandle);
                    vlcPlayer.StateChanged += new EventHandler<MediaStateChange>(Vlc_StateChanged);
                    vlcPlayer.dialogHandler.StartProgressDialog +=
                     new Implementation.Dialogs.StartProgressDialogEventHandle(StartProgressDialog);
                    vlcPlayer.dialogHandler.DestrayProgressDialog +=
                        new Implementation.Dialogs.DestrayProgressDialogEventHandle(DestroyProgressDialog);

                    // InitVlc is raised only when the player is first created, and only if
                    // something has subscribed.
                    if (InitVlc != null)
                        InitVlc();
                }

                if (ControlWin != null)
                {
                    ControlWin.InitVlc();
                }
            }
            catch (Exception ex)
            {
                LogHelperNameSpace.LogHelper.WriteLog(
                    string.Format("Init vlc player failed, {0}", ex.Message));
            }
        }
    }
}
