/*
 * Runs a floating playback control bar over its owner window. It mirrors player time, duration,
 * position and state into a progress slider and time labels, and sends slider drags and volume
 * changes back to the player. Player events are marshalled through the Dispatcher before they
 * touch controls or the time fields. The owner feeds moves and resizes in through
 * Owner_LocationChanged and Owner_SizeChanged, and a window-procedure hook keeps any move inside
 * the owner and forwards mouse-wheel messages to it. A three-second timer armed on Opening, and
 * the Stopped state, report a playback failure when no playing time was seen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using TelbeLor.global;

namespace TelbeLor
{
    /// <summary>
    /// ControlWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ControlWindow : Window
    {
        /// <summary>
        /// Win32 message sent before a window's size or position changes; lParam points to a
        /// WINDOWPOS that the hook may rewrite.
        /// </summary>
        private const int WM_WINDOWPOSCHANGING = 0x0046;
        private const int WM_MOUSEWHEEL = 0x020A;
        /// <summary>
        /// WINDOWPOS flag meaning the x and y fields are to be ignored.
        /// </summary>
        private const int SWP_NOMOVE = 0x0002;

        private SettingConfigXml xmlInstance = null;

        private VlcPlayer vlcPlayer = null;
        /// <summary>
        /// Owner's Left as of the last sync; Owner_LocationChanged shifts this window by the
        /// difference from it.
        /// </summary>
        private double OwnerLeft = 0;

        /// <summary>
        /// Playback time in milliseconds, written by TimeChanged on the UI thread; the slider
        /// handler measures seek distance against it.
        /// </summary>
        private long currentTime = 0; //记录当前时间
        /// <summary>
        /// Media length in milliseconds; it stays 0 until DurationChanged reports one, and 0
        /// selects the unknown-duration seek path.
        /// </summary>
        private long mediaDuration = 0;

        /// <summary>
        /// True between DragStarted and DragCompleted, so position events don't move the thumb
        /// while the user drags it.
        /// </summary>
        private volatile bool m_isDrag = false;    //进度条拖动状态
        public ProgressBarValueChangedEvent ProgressBarValueChanged = null;
        public delegate void ProgressBarValueChangedEvent();

        DispatcherTimer failTimer = null;                                  //监测是否播放失败的定时器
        /// <summary>
        /// Latest playback time in milliseconds; it is reset to 0 on Opening and by each failure
        /// check, so 0 means no TimeChanged arrived in between.
        /// </summary>
        private Int64 PlayingTime = 0;

        public ControlWindow()
        {
            InitializeComponent();

            // The HWND exists only after SourceInitialized, so the hook is attached there and not
            // in the constructor.
            SourceInitialized += new EventHandler(Window_SourceInitialized);
            Loaded += new RoutedEventHandler(Window_Loaded);
        }

        private void Window_SourceInitialized(object sender, EventArgs ea)
        {
            HwndSource hwndSource = (HwndSource)PresentationSource.FromVisual((Window)sender);
            hwndSource.AddHook(WndProc);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            xmlInstance = SettingConfigXml.GetInstance();

            if (null != Owner)
            {
                OwnerLeft = Owner.Left;
            }
            // OwnerHandle receives the forwarded mouse-wheel messages; it stays IntPtr.Zero when
            // there is no owner.
            if (Owner != null)
            {
                HwndSource source = PresentationSource.FromVisual(Owner) as HwndSource;
                OwnerHandle = source.Handle;
            }

            this.MouseLeftButtonDown += Window_MouseLeftButtonDown;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove returns once the button is released, so the gap measured next is where the
            // user dropped the bar: its bottom's distance above the owner's bottom, kept on later
            // owner moves.
            DragMove();
            if (Owner != null)
            {
                HeightInterval = Owner.Top + Owner.ActualHeight - this.Top - this.Height;
            }
        }

        /// <summary>
        /// Gap between this window's bottom edge and the owner's bottom edge; starts at 10, and
        /// RefreshOwnerLeftAndTop restores 10.
        /// </summary>
        private double HeightInterval = 10; //高度偏差
        private IntPtr OwnerHandle = IntPtr.Zero;

        //初始化vlc
        public void InitVlc()
        {
            // Guarded so repeated calls don't attach the event handlers twice.
            if (null == vlcPlayer)
            {
                vlcPlayer = VlcPlayer.GetInstance();
                // Applies the slider's current volume here, because volumeSlider_ValueChanged does
                // nothing until vlcPlayer is set.
                vlcPlayer.m_player.Volume = Convert.ToInt32(volumeSlider.Value);
                vlcPlayer.StateChanged += Vlc_StateChanged;
                vlcPlayer.m_player.Events.PlayerPositionChanged += Event_PlayerPositionChanged;
                vlcPlayer.m_player.Events.TimeChanged += Event_TimeChanged;
                vlcPlayer.DurationChanged += Event_DurationChanged;
            }
        }

        public void MuteButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting the value raises volumeSlider_ValueChanged, which passes the volume to the
            // player.
            volumeSlider.Value = volumeSlider.Minimum;
        }

        public void VolumeButton_Click(object sender, RoutedEventArgs e)
        {
            volumeSlider.Value = volumeSlider.Maximum;
        }

        //拖动进度条开始
        private void playProgressSlider_DragStarted(object sender, DragStartedEventArgs e)
        {
            m_isDrag = true;
        }
        //拖动进度条结束
        private void playProgressSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            m_isDrag = false;
        }

        private void playProgressSlider_MouseMove(object sender, MouseEventArgs e)
        {
            // Seeks only while the left button is held over the slider.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (ProgressBarValueChanged != null)
                {
                    ProgressBarValueChanged();
                }

                //设置播放时间
                if (mediaDuration > 0) //已知
                {
                    if (vlcPlayer.PlayingState == Declarations.MediaState.Paused || vlcPlayer.PlayingState == Declarations.MediaState.Playing)
                    {
                        // Maps the slider value to milliseconds, e.g. value 0.25 on a 0 to 1
                        // slider with a 200000 ms duration gives 50000 ms.
                        double valueTime = mediaDuration * playProgressSlider.Value / (playProgressSlider.Maximum - playProgressSlider.Minimum);
                        double goTime = Math.Abs(valueTime - currentTime);
                        // Moves within 2000 ms of the current time are ignored, so small mouse
                        // jitter doesn't issue a seek on every MouseMove.
                        if (goTime > 2000)
                        {
                            // TimeSpan.ToString starts with hh:mm:ss; the first 8 characters drop
                            // any fractional part.
                            currentLength.Text = TimeSpan.FromMilliseconds(valueTime).ToString().Substring(0, 8);
                            vlcPlayer.SetPosition((float)playProgressSlider.Value);
                        }
                    }
                }
                else //未知
                {
                    // With no known duration the value is normalised to a fraction of the slider
                    // range before seeking, and no label is updated.
                    vlcPlayer.SetPosition((float)(playProgressSlider.Value / (playProgressSlider.Maximum - playProgressSlider.Minimum)));
                }
            }
        }

        private void Event_PlayerPositionChanged(object sender, Declarations.Events.MediaPlayerPositionChanged e)
        {
            //拖动状态不改变进度条
            if (m_isDrag == true)
            {
                return;
            }

            // BeginInvoke queues the slider update on the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                playProgressSlider.Value = e.NewPosition;
            }));
        }

        private void Event_TimeChanged(object sender, Declarations.Events.MediaPlayerTimeChanged e)
        {
            // Both time fields and the label are written on the UI thread, where the slider
            // handler and failure check also read them.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                PlayingTime = e.NewTime;
                currentTime = e.NewTime;
                currentLength.Text = TimeSpan.FromMilliseconds(e.NewTime).ToString().Substring(0, 8);
            }));
        }

        private void Event_DurationChanged(object sender, Declarations.Events.MediaDurationChange e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                totalLength.Text = TimeSpan.FromMilliseconds(e.NewDuration).ToString().Substring(0, 8);
                mediaDuration = e.NewDuration;
            }));
        }

        //播放状态互动
        private void Vlc_StateChanged(object sender, Declarations.Events.MediaStateChange e)
        {
            // Opening arms the failure timer; Stopped checks at once, so stopping before any time
            // was reported counts as a failure. Other states are ignored.
            switch (e.NewState)
            {
                case Declarations.MediaState.Opening:
                    {
                        FailTimerStart();
                    }
                    break;
                case Declarations.MediaState.Stopped:
                    {
                        CheckPlayFileFailed();
                    }
                    break;
             }
        }

        private void volumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (null != vlcPlayer)
            {
                vlcPlayer.SetVolume(Convert.ToInt32(e.NewValue));
            }
        }

        /// <summary>
        /// Re-bases OwnerLeft so the next Owner_LocationChanged moves only by later owner motion,
        /// and restores the default bottom gap.
        /// </summary>
        public void RefreshOwnerLeftAndTop()
        {
            if (null != Owner)
            {
                OwnerLeft = Owner.Left;
            }

            HeightInterval = 10;
        }
        public void Owner_LocationChanged()
        {
            if (null == Owner)
                return;
            // Follows the owner horizontally by its movement, e.g. owner Left going from 100 to
            // 160 moves this window 60 right; vertically it is pinned HeightInterval above the
            // owner's bottom.
            Left += Owner.Left - OwnerLeft;
            Top = Owner.Top + Owner.ActualHeight - this.Height - HeightInterval;
            OwnerLeft = Owner.Left;
        }

        public void Owner_SizeChanged(System.Windows.SizeChangedEventArgs e)
        {
            // A hidden bar is not repositioned.
            if (Visibility != Visibility.Visible)
                return;
            if (null == Owner) return;
            if (e.WidthChanged)
            {
                // Keeps the bar centred by moving half the width change, e.g. owner growing from
                // 800 to 1000 wide moves Left 100 right; the result is then clamped inside the
                // owner's horizontal bounds.
                double temp = Convert.ToInt32(Left + (e.NewSize.Width - e.PreviousSize.Width) / 2);
                if ((temp + Width) > (Owner.Left + Owner.ActualWidth))
                {
                    temp = Owner.Left + Owner.ActualWidth - Width;
                }
                else if (temp < Owner.Left)
                {
                    temp = Owner.Left;
                }
                Left = temp;
            }
            if (e.HeightChanged)
            {
                // Uses the event's new height, because ActualHeight may not yet reflect the
                // resize.
                Top = Owner.Top + e.NewSize.Height - Height - HeightInterval;
            }
        }

        private void FailTimerStart()
        {
            // Cleared first so only TimeChanged events after Opening count as progress.
            PlayingTime = 0;

            // The timer is created once and reused by later Opening states.
            if (null == failTimer)
            {
                failTimer = new DispatcherTimer();
                failTimer.Interval = TimeSpan.FromSeconds(3);
                failTimer.Tick += new EventHandler(failTimer_Tick);
            }

            failTimer.IsEnabled = true;
        }

        private void failTimer_Tick(object sender, EventArgs e)
        {
            // Disabled first so each Opening leads to one timed check, not one every three
            // seconds.
            failTimer.IsEnabled = false;
            CheckPlayFileFailed();
        }

        private void CheckPlayFileFailed()
        {
            try
            {
                // A non-positive time means no TimeChanged since Opening or the last check; the
                // failure report carries the VLC version. Resetting afterwards makes each check
                // judge only the time reported since the previous one.
                if (PlayingTime <=0)
                {
                    Statistics.Instance.PlaybackFailed(GeneralDialog.GetVlcVersion()); //播放失败，反馈
                }

                PlayingTime = 0;
            }
            catch (Exception ex) { }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_MOUSEWHEEL:
                    {
                        // Passes the wheel message to the owner window, so wheel input over the
                        // bar reaches the owner.
                        Win32.SendMessage(OwnerHandle, WM_MOUSEWHEEL, wParam, lParam);
                        break;
                    }

                //强制控制窗口的边界处于主窗口的边界之内
                case WM_WINDOWPOSCHANGING:
                    {
                        if (null == Owner)
                        {
                            return IntPtr.Zero;
                        }

                        // Copies the WINDOWPOS out of lParam; the clamped values are written back
                        // at the end.
                        Win32.WINDOWPOS windowPos = (Win32.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(Win32.WINDOWPOS));
                        // Only changes that carry a position are clamped. Those flagged
                        // SWP_NOMOVE pass unchanged.
                        if ((windowPos.flags & SWP_NOMOVE) != 0)
                        {
                            return IntPtr.Zero;
                        }

                        HwndSource source = HwndSource.FromHwnd(hwnd);
                        if(null == source)
                        {
                            return IntPtr.Zero;
                        }

                        Window window = (Window)source.RootVisual;
                        if (window == null)
                            return IntPtr.Zero;

                        // Owner sizes are divided by the DPI factors to get the units of
                        // windowPos; ActualWidth or ActualHeight is 0 before layout, so the
                        // declared size is used then.
                        double ownerActualWidth = Owner.ActualWidth <= 0 ? Owner.Width / PublicStaticParams.DpiX : Owner.ActualWidth / PublicStaticParams.DpiX;
                        double ownerActualHeight = Owner.ActualHeight <= 0 ? Owner.Height / PublicStaticParams.DpiY : Owner.ActualHeight / PublicStaticParams.DpiY;
                        double ownerLeft = Owner.Left / PublicStaticParams.DpiX;
                        double ownerTop = Owner.Top / PublicStaticParams.DpiY;

                        // The top limit lies below the owner's title bar, so the bar can't cover
                        // it.
                        double titleHeight = PublicStaticParams.TitleWindowHeight / PublicStaticParams.DpiY;
                        double widthActual = this.Width / PublicStaticParams.DpiX;
                        double heightActual = this.Height / PublicStaticParams.DpiY;

                        // Clamps x: left of the owner goes to the owner's left, past the right
                        // edge goes to right edge minus this width, e.g. owner at 0 and 800 wide,
                        // bar 300 wide, x 600 becomes 500.
                        windowPos.x = windowPos.x < (int)ownerLeft ? (int)ownerLeft : ((windowPos.x + widthActual) > (ownerLeft + ownerActualWidth) ?
                            (int)(ownerLeft + ownerActualWidth - widthActual) : windowPos.x);

                        // Same clamp for y, between the bottom of the title bar and the owner's
                        // bottom.
                        windowPos.y = windowPos.y < (int)(ownerTop + titleHeight) ? (int)(ownerTop + titleHeight) : ((windowPos.y + heightActual) >
                            (ownerTop + ownerActualHeight) ? (int)(ownerTop + ownerActualHeight - heightActual) : windowPos.y);

                        // Writing the struct back makes Windows apply the clamped position;
                        // handled stays false, so default processing continues.
                        Marshal.StructureToPtr(windowPos, lParam, true);
                    }
                    break;
            }
            return IntPtr.Zero;
        }
    }
}
