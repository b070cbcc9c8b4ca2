/*
 * Sizes the main window to the media's aspect ratio, fades the window and its control bar while
 * video plays, and picks which content grid is shown for each playback type. Two dispatcher timers
 * work together: mouseMoveTimer polls the cursor every 500 ms. When the cursor moves over this
 * process, it restores full opacity; otherwise it arms opacityTimer, which waits DtTimerInterval
 * seconds and then steps the opacity of the window and ControlWin down every 50 ms. The
 * screen-state methods raise one grid with BringToFront, which sets its ZIndex above its siblings,
 * and SetOtherGridUI then shows or hides ControlWin sections and panels according to
 * PlayingWindowType. CheckForUpdates reads the saved upgrade status and either opens an upgrade
 * window or starts UpgradeTd on the schedule kept in XmlInstance. The sort and view menu items are
 * told apart by their TabIndex.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Controls;
using Microsoft.Win32;
using Declarations;
using MediaState = Declarations.MediaState;
using Declarations.Events;
using Declarations.Media;
using Declarations.Players;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Windows.Threading;
using TelbeLor.global;
using TelbeLor.style;
using Implementation;
using System.Windows.Data;
using NewPlaylist;
using System.Windows.Shapes;
using GifImageLib;
using NanQi.Controls;
using Upgrade;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using LibAirplayWrapper;
using System.Windows.Media.Imaging;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json.Linq;
using LogHelperNameSpace;

namespace TelbeLor
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 截图前的窗口

        /// <summary>
        /// Takes a proposed width and height by reference and clamps them between a minimum box and
        /// a maximum box, both reshaped to MediaAspectRatio. The maximum box is the monitor work
        /// area scaled by DpiX and DpiY, or three quarters of it when iFirst is true. Example:
        /// ratio 16/9, work area 1920x1040 at scale 1, not first: 1040*1.778 = 1849 is not over
        /// 1920, so maxWidth becomes 1849. A request of 2000x1200 is over both limits and becomes
        /// 1849x1040.
        /// </summary>
        private void ResizeWindowSize(ref double pWidth, ref double pHeight, bool iFirst = false)
        {
            // With no known aspect ratio (zero or negative), the sizes are left untouched. The
            // later divisions by MediaAspectRatio also rely on this early return.
            if (MediaAspectRatio <= 0) return;

            // Screen.FromHandle returns the monitor that holds the largest part of the window, so
            // the limits follow the monitor the window currently sits on.
            var curMonitor = System.Windows.Forms.Screen.FromHandle(this.Handle);
            double maxWidth, maxHeight;
            if (!iFirst)
            {
                maxWidth = curMonitor.WorkingArea.Width * PublicStaticParams.DpiX;
            }
            else
            {
                maxWidth = curMonitor.WorkingArea.Width * PublicStaticParams.DpiX * 3 / 4.0;
            }
            if (!iFirst)
            {
                maxHeight = curMonitor.WorkingArea.Height * PublicStaticParams.DpiY;
            }
            else
            {
                maxHeight = (curMonitor.WorkingArea.Height * PublicStaticParams.DpiY) * 3 / 4.0;
            }

            var gMinWidth = PublicStaticParams.MinWindowWidth;
            var gMinHeight = PublicStaticParams.MinWindowHeight;

            // Shrinks whichever maximum side is too long for the ratio, so the maximum box has the
            // media's shape and still fits inside the work area.
            if (maxHeight * MediaAspectRatio > maxWidth)
            {
                maxHeight = maxWidth / MediaAspectRatio;
            }
            else
            {
                maxWidth = maxHeight * MediaAspectRatio;
            }

            // The minimum box is grown instead: its short side is enlarged until the box has the
            // media's shape while meeting both MinWindow values. Example: min 400x300 with ratio
            // 16/9 gives 300*1.778 = 533, which is not under 400, so gMinWidth becomes 533.
            if (gMinHeight * MediaAspectRatio < gMinWidth)
            {
                gMinHeight = gMinWidth / MediaAspectRatio;
            }
            else
            {
                gMinWidth = gMinHeight * MediaAspectRatio;
            }

            // Handles three cases. If both sides are below the minimum, the minimum box is used.
            // If only the height is short, the height is raised and the width is derived from the
            // ratio. If only the width is short, the width is raised and the height is derived.
            // The comparisons are strict, so a side exactly equal to a limit falls through
            // unchanged.
            if (pWidth < gMinWidth && pHeight < gMinHeight)
            {
                pWidth = gMinWidth;
                pHeight = gMinHeight;
            }
            else if (pWidth > gMinWidth && pHeight < gMinHeight)
            {
                pHeight = gMinHeight;
                pWidth = pHeight * MediaAspectRatio;
            }
            else if (pWidth < gMinWidth && pHeight > gMinHeight)
            {
                pWidth = gMinWidth;
                pHeight = pWidth / MediaAspectRatio;
            }

            // Uses the same three-case pattern against the maximum box, deriving the other side
            // from the ratio when only one side is over its limit.
            if (pWidth > maxWidth && pHeight > maxHeight)
            {
                pWidth = maxWidth;
                pHeight = maxHeight;
            }
            else if (pWidth > maxWidth && pHeight < maxHeight)
            {
                pWidth = maxWidth;
                pHeight = pWidth / MediaAspectRatio;
            }
            else if (pWidth < maxWidth && pHeight > maxHeight)
            {
                pHeight = maxHeight;
                pWidth = pHeight * MediaAspectRatio;
            }

            // Acts as a final guard. A side derived from the ratio can drop below the fixed
            // minimum, so each side is clamped on its own here, even though this can break the
            // exact ratio.
            if (pWidth < PublicStaticParams.MinWindowWidth)
            {
                pWidth = PublicStaticParams.MinWindowWidth;
            }
            if (pHeight < PublicStaticParams.MinWindowHeight)
            {
                pHeight = PublicStaticParams.MinWindowHeight;
            }
        }

        /// <summary>
        /// 设置位置
        /// </summary>
        private void SetDefaultPosition()
        {
            // Maximized and full-screen windows keep their placement and are not centred.
            if (PublicStaticParams.WinSizeStyle == PublicStaticParams.WindowSizeStyle.Max || PublicStaticParams.WinSizeStyle == PublicStaticParams.WindowSizeStyle.FullScreen)
            {
                return;
            }

            // Reads ActualWidth and ActualHeight, so the centring is only correct once layout has
            // given the window its real size.
            var curMonitor = System.Windows.Forms.Screen.FromHandle(this.Handle);
            // Centred in the monitor's work area, scaled by DpiX and DpiY like Left and Top.
            Left = curMonitor.WorkingArea.X * PublicStaticParams.DpiX + (curMonitor.WorkingArea.Width * PublicStaticParams.DpiX - ActualWidth) / 2;
            Top = curMonitor.WorkingArea.Y * PublicStaticParams.DpiY + (curMonitor.WorkingArea.Height * PublicStaticParams.DpiY - ActualHeight) / 2;
        }

        /// <summary>
        /// 初始化计时器
        /// </summary>
        private void InitOpacityTimer()
        {
            // Created disabled. mouseMoveTimer enables it, and the first interval of
            // DtTimerInterval seconds acts as the delay before fading starts.
            opacityTimer = new System.Windows.Threading.DispatcherTimer();
            opacityTimer.Interval = TimeSpan.FromSeconds(PublicStaticParams.DtTimerInterval);
            opacityTimer.Tick += opacityTimer_Tick;
            opacityTimer.IsEnabled = false;
        }


        /// <summary>
        /// 初始化鼠标移动计时器
        /// </summary>
        private void InitMouseMoveTimer()
        {
            // Polls the cursor twice a second and starts enabled. Its tick returns at once while
            // vlcPlayer is still null.
            mouseMoveTimer = new System.Windows.Threading.DispatcherTimer();
            mouseMoveTimer.Interval = TimeSpan.FromMilliseconds(500);
            mouseMoveTimer.Tick += mouseMoveTimer_Tick;
            mouseMoveTimer.IsEnabled = true;
        }

        /// <summary>
        /// 播放时逐渐降低界面透明度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void opacityTimer_Tick(object sender, EventArgs e)
        {
            // Pausing stops the fade, leaving the window and control bar at whatever opacity they
            // had reached. mouseMoveTimer re-arms the fade on a later tick.
            if (vlcPlayer.PlayingState == MediaState.Paused)
            {
                opacityTimer.IsEnabled = false;
                return;
            }

            // Fades only while media is actually playing and the library grid is hidden.
            if (GetVlcPlaying())
            {
                if (!LibraryGridVisibility)
                {
                    if (Opacity > PublicStaticParams.TransparentWindowOpacity)
                    {
                        // Each tick lowers the opacity by OpacityIncrease. Once the value is
                        // already below one step, it snaps to TransparentWindowOpacity instead of
                        // going lower.
                        Opacity = Opacity < PublicStaticParams.OpacityIncrease ? PublicStaticParams.TransparentWindowOpacity : Opacity - PublicStaticParams.OpacityIncrease;
                    }

                    // Fades the control bar with the same stepping and snapping rule as the main
                    // window.
                    if (ControlWin.Opacity > PublicStaticParams.TransparentWindowOpacity)
                    {
                        ControlWin.Opacity = ControlWin.Opacity < PublicStaticParams.OpacityIncrease ? PublicStaticParams.TransparentWindowOpacity : ControlWin.Opacity - PublicStaticParams.OpacityIncrease;
                    }
                    // After the first tick, the interval drops to 50 ms so the remaining steps run
                    // as a quick fade. With OpacityIncrease at 0.1 and a transparent level of 0,
                    // full opacity reaches 0 in about ten ticks, roughly half a second.
                    opacityTimer.Interval = TimeSpan.FromMilliseconds(50);
                }
            }
        }

        /// <summary>
        /// 鼠标来到具有特定界面的区域时会触发相关事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mouseMoveTimer_Tick(object sender, EventArgs e)
        {
            if (vlcPlayer == null)
                return;

            // Cursor tracking only matters while media is loaded, whether playing or paused.
            if (vlcPlayer.PlayingState == MediaState.Playing || vlcPlayer.PlayingState == MediaState.Paused)
            {
                if (!LibraryGridVisibility)
                {
                    // Reads the screen cursor position, finds the window under it, and finds that
                    // window's process id. This tells whether the cursor is over one of this
                    // application's windows.
                    var curPoint = new TelbeLor.@global.Win32.POINT();
                    TelbeLor.@global.Win32.GetCursorPos(ref curPoint);

                    var curHandle = WindowFromPoint(curPoint.X, curPoint.Y);

                    int currentPid;

                    GetWindowThreadProcessId(curHandle, out currentPid);

                    // Walks up to an ancestor of the window under the cursor. That handle is then
                    // compared with OwnerHandle and Handle below.
                    curHandle = GetAncestor(curHandle, 3);

                    // Any movement of one pixel or more over a window of this process cancels the
                    // fade and restores both opacities at once. The early return skips the
                    // fade-arming branches below.
                    if (pid == currentPid)
                    {
                        if (Math.Abs(curPoint.X - lastMousePoint.X) >= 1 || Math.Abs(curPoint.Y - lastMousePoint.Y) >= 1)
                        {
                            opacityTimer.IsEnabled = false;
                            ControlWin.Opacity = 1;
                            this.Opacity = 1;
                            lastMousePoint = curPoint;
                            return;
                        }
                    }

                    // When the cursor is outside this process or over the owner window, the fade
                    // is armed only for video-type playback, so audio and radio keep the interface
                    // visible. Re-arming resets the interval to DtTimerInterval, so the delay
                    // starts again after an earlier fast fade.
                    if (pid != currentPid || curHandle == OwnerHandle)
                    {
                        if (PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Local_Video ||
                            PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.DvD ||
                            PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.AirSender ||
                            PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Airplay_Video)
                        {
                            if (!opacityTimer.IsEnabled)
                            {
                                opacityTimer.Interval = TimeSpan.FromSeconds(PublicStaticParams.DtTimerInterval);
                                opacityTimer.IsEnabled = true;
                            }
                        }
                    }
                    else if (curHandle == Handle)
                    {
                        // Over this window itself, the fade is armed only in full screen and only
                        // when the cursor's Y position is at or below the title grid's height.
                        if (PublicStaticParams.WinSizeStyle == PublicStaticParams.WindowSizeStyle.FullScreen)
                        {
                            if (curPoint.Y >= TitleGrid.ActualHeight && !opacityTimer.IsEnabled)
                            {
                                opacityTimer.Interval = TimeSpan.FromSeconds(PublicStaticParams.DtTimerInterval);
                                opacityTimer.IsEnabled = true;
                            }
                        }
                    }

                    // Stored so the next tick can detect movement.
                    lastMousePoint = curPoint;
                }
            }
        }
    
        #endregion

        #region 暂停按钮动画

        /// <summary>
        /// 初始化暂停动画
        /// </summary>
        public void InitPauseStoryboard()
        {
            // Builds a storyboard that spins PauseImage from 0 to 360 degrees every 1.5 s,
            // repeating forever, but does not start it; a caller must begin the storyboard. The
            // RotateTransform must be assigned before the animation targets
            // "RenderTransform.Angle", or the property path has nothing to resolve against.
            RotateTransform rt = new RotateTransform();
            PauseImage.RenderTransform = rt;
            DoubleAnimation a = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1.5)));
            storyboard = new Storyboard();
            a.RepeatBehavior = RepeatBehavior.Forever;
            storyboard.Children.Add(a);
            Storyboard.SetTarget(a, PauseImage);
            Storyboard.SetTargetProperty(a, new PropertyPath("RenderTransform.Angle"));
        }

        #endregion

        #region 热键

        /// <summary>
        /// 初始全局热键
        /// </summary>
        private void InitHook()
        {
            try
            {
                // The handlers are attached before the keyboard hook is installed. Any failure is
                // only logged, and the window then runs without global hotkeys.
                hook = Hook.GetInstance();
                hook.OnKeyDownEvent += On_KeyDownEvent;
                hook.OnLWinKeyDownEvent += On_LWinKeyDownEvent;
                hook.InstallKeyboardHook();
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(string.Format("Init hook failed, {0}", e.Message));
            }
        }

        /// <summary>
        /// 根据设置勾选语言菜单
        /// </summary>
        private void InitLanguage()
        {
            if (XmlInstance == null)
            {
                return;
            }

            // Only the English and Japanese indexes check a menu item; any other index leaves the
            // language menu unchanged.
            switch (XmlInstance.LanguageIndex)
            {
                case (int)TelbeLor.Language.English:
                    enMenu.IsChecked = true;
                    break;
                case (int)TelbeLor.Language.Japanese:
                    jpMenu.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// 按键按下触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void On_KeyDownEvent(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Forwards the hook's key events to this window's own event. Nothing is raised when no
            // one has subscribed.
            if (OnKeyDownEvent != null)
            {
                OnKeyDownEvent(sender, e);
            }
        }

        /// <summary>
        /// 左win键按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void On_LWinKeyDownEvent(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Forwards left Windows key presses the same way.
            if (OnLWinKeyDownEvent != null)
            {
                OnLWinKeyDownEvent(sender, e);
            }
        }
        #endregion

        #region Hook偏移

        /// <summary>
        /// 设置窗口的偏移大小
        /// </summary>
        public void SetHookSize()
        {
            // Skips the resize when the media size is unknown or the window already matches the
            // media size.
            if (MediaWidth <= 0 || MediaHeight <= 0 || (ActualWidth == MediaWidth && ActualHeight == MediaHeight))
                return;

            // Resizes only while media is loaded, passing false as the third argument of
            // InitMediaSize.
            if (vlcPlayer.PlayingState == MediaState.Playing || vlcPlayer.PlayingState == MediaState.Paused)
            {
                InitMediaSize((uint)MediaWidth, (uint)MediaHeight, false);
            }
        }


        #endregion

        #region 软件设置初始化参数

        /// <summary>
        /// 初始化播放参数
        /// </summary>
        private void InitSoftPara()
        {
            // Resets the time labels and sliders of both the normal control bar and the AirPlay
            // music bar, restores the play button style, and clears the cover image, so a new item
            // does not show old values.
            ControlWin.currentLength.Text = "00:00:00";
            ControlWin.totalLength.Text = "00:00:00";
            ControlWin.playProgressSlider.Value = 0;

            ControlWin.PlayButton.Style = (System.Windows.Style)(FindResource("Play_Button_Style"));

            ControlWin.AirplayMusicCurrentLength.Text = "00:00:00";
            ControlWin.AirplayMusicTotalLength.Text = "00:00:00";
            ControlWin.airplayitplayProgressSlider.Value = 0;

            AudioImage.Source = null;
        }

        #endregion

        #region UI相关事件

        /// <summary>
        /// 初始界面，显示主界面网格
        /// </summary>
        private void MainInitUI()
        {
            // Positions the control window first, then raises MainGrid above its siblings.
            SetControlWindowPosition();

            BringToFront(MainGrid);
        }

        /// <summary>
        /// vlc播放时的界面
        /// </summary>
        private void MainVlcPlayingUI()
        {
            BringToFront(VlcVideoGrid);
            SetControlWindowPosition();
        }

        /// <summary>
        /// vlc播放音频时的界面
        /// </summary>
        private void MainVlcAudioPlayingUI()
        {
            BringToFront(VlcAudioGrid);
            SetControlWindowPosition();
            // The default view is shown only when the library is closed, so starting audio does
            // not hide an open library.
            if (!LibraryGridVisibility)
            {
                ShowDefaultUI();
            }
        }

        private void MainAirSenderUI()
        {
            SetControlWindowPosition();
            BringToFront(AirSenderGrid);
            // Unlike the audio case, this always calls ShowDefaultUI, which also closes the
            // library if it is open.
            ShowDefaultUI();
        }
        #endregion

        #region 播放窗口状态UI设置

        /// <summary>
        /// 设置除控制栏之外的界面UI
        /// </summary>
        private void SetOtherGridUI()
        {
            // Each case sets which control-bar section (NormalGrid or AirplayMusicGrid) and which
            // side panels are visible for that playback type. The Default type hides the control
            // bar together with the track and video panels.
            switch (PlayingWindowType)
            {
                case PublicStaticParams.PlayingWindowTypeEnum.Default:
                    ControlWin.Visibility = System.Windows.Visibility.Hidden;
                    TrackPanel.Visibility = System.Windows.Visibility.Hidden;
                    VideoStackPanel.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case PublicStaticParams.PlayingWindowTypeEnum.Local_Video:
                case PublicStaticParams.PlayingWindowTypeEnum.DvD:
                case PublicStaticParams.PlayingWindowTypeEnum.Airplay_Video:
                    // For video types, the control bar is made visible and opaque only when the
                    // main window's opacity is above zero. At zero, ControlWin keeps its current
                    // visibility and opacity.
                    if (Opacity > 0)
                    {
                        ControlWin.Opacity = 1;
                        ControlWin.Visibility = System.Windows.Visibility.Visible;
                    }
                    ControlWin.NormalGrid.Visibility = System.Windows.Visibility.Visible;
                    ControlWin.AirplayMusicGrid.Visibility = System.Windows.Visibility.Hidden;
                    VideoStackPanel.Visibility = System.Windows.Visibility.Visible;
                    TrackPanel.Visibility = System.Windows.Visibility.Visible;
                    break;
                case PublicStaticParams.PlayingWindowTypeEnum.Airplay_Audio:
                    ControlWin.Opacity = 1;
                    ControlWin.Visibility = System.Windows.Visibility.Visible;

                    ControlWin.NormalGrid.Visibility = System.Windows.Visibility.Hidden;
                    ControlWin.AirplayMusicGrid.Visibility = System.Windows.Visibility.Visible;
                    LocalAudioGrid.Visibility = System.Windows.Visibility.Hidden;
                    AirPlayitMusicGrid.Visibility = System.Windows.Visibility.Visible;
                    TrackPanel.Visibility = System.Windows.Visibility.Hidden;
                    VideoStackPanel.Visibility = System.Windows.Visibility.Hidden;
                    
                    break;
                // Local audio and radio share the same layout; only FavoriateImage differs, being
                // visible for local files and hidden for radio.
                case PublicStaticParams.PlayingWindowTypeEnum.Local_Audio:
                    ControlWin.Opacity = 1;
                    ControlWin.Visibility = System.Windows.Visibility.Visible;
                    ControlWin.NormalGrid.Visibility = System.Windows.Visibility.Visible;
                    ControlWin.AirplayMusicGrid.Visibility = System.Windows.Visibility.Hidden;
                    LocalAudioGrid.Visibility = System.Windows.Visibility.Visible;
                    AirPlayitMusicGrid.Visibility = System.Windows.Visibility.Hidden;
                    FavoriateImage.Visibility = System.Windows.Visibility.Visible;
                    TrackPanel.Visibility = System.Windows.Visibility.Hidden;
                    VideoStackPanel.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case PublicStaticParams.PlayingWindowTypeEnum.Radio:
                    ControlWin.Opacity = 1;
                    ControlWin.Visibility = System.Windows.Visibility.Visible;
                    ControlWin.NormalGrid.Visibility = System.Windows.Visibility.Visible;
                    ControlWin.AirplayMusicGrid.Visibility = System.Windows.Visibility.Hidden;
                    LocalAudioGrid.Visibility = System.Windows.Visibility.Visible;
                    AirPlayitMusicGrid.Visibility = System.Windows.Visibility.Hidden;
                    FavoriateImage.Visibility = System.Windows.Visibility.Hidden;
                    TrackPanel.Visibility = System.Windows.Visibility.Hidden;
                    VideoStackPanel.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case PublicStaticParams.PlayingWindowTypeEnum.AirSender:
                    ControlWin.Opacity = 1;
                    ControlWin.Visibility = System.Windows.Visibility.Visible;
                    ControlWin.NormalGrid.Visibility = System.Windows.Visibility.Visible;
                    ControlWin.AirplayMusicGrid.Visibility = System.Windows.Visibility.Hidden;
                    TrackPanel.Visibility = System.Windows.Visibility.Hidden;
                    VideoStackPanel.Visibility = System.Windows.Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// 主界面
        /// </summary>
        private void ShowDefaultUI()
        {
            // Raises DefaultGrid and swaps the styles of the player and library buttons to mark
            // the player view as active.
            BringToFront(DefaultGrid);
            PlayerBtn.Style = (System.Windows.Style)(FindResource("Library_Button_Down_Style"));
            LibraryBtn.Style = (System.Windows.Style)(FindResource("Threater_Button_Style"));

            if (LibraryGridVisibility)
            {
                // The fade-out runs only when the library was visible. A DoubleAnimation holds its
                // end value by default, so LibraryGrid stays at opacity 0 afterwards.
                DoubleAnimation doubleAnimation = new DoubleAnimation(1, 0,
                               new Duration(TimeSpan.FromMilliseconds(100)));

                LibraryGrid.BeginAnimation(UIElement.OpacityProperty, doubleAnimation);
            }


            SetOtherGridUI();

            // The flag is cleared only after SetOtherGridUI has run.
            LibraryGridVisibility = false;
        }

        /// <summary>
        /// 设置本地音频的信息
        /// </summary>
        /// <param name="path"></param>
        private void SetLocalAudioInfo(string path)
        {
            // Cover art is shown only when the selected file matches path and has a screenshot;
            // otherwise the default image is shown and the source is cleared.
            if (SelectedMediaFileInfo != null && SelectedMediaFileInfo.Path.Equals(path) && SelectedMediaFileInfo.Screenshot != null)
            {
                DefaultAudioImage.Visibility = System.Windows.Visibility.Collapsed;
                AudioImage.Visibility = System.Windows.Visibility.Visible;
                AudioImage.Source = PublicStaticParams.GetImageSource(SelectedMediaFileInfo.Screenshot);
            }
            else
            {
                DefaultAudioImage.Visibility = System.Windows.Visibility.Visible;
                AudioImage.Visibility = System.Windows.Visibility.Collapsed;
                AudioImage.Source = null;
            }

            // The text is built as Title-Artist. Title "Song" with artist "Band" gives
            // "Song-Band", and no title with artist "Band" gives "-Band". When neither is set, or
            // the selected file is a different path, the file name is used.
            LocalMusicTitle.Text = "";
            if (SelectedMediaFileInfo != null && SelectedMediaFileInfo.Path.Equals(path))
            {
                FavoriateImage.Style = SelectedMediaFileInfo.Favorite > 0 ? (System.Windows.Style)(FindResource("Playing_Favorite_On")) : (System.Windows.Style)(FindResource("Playing_Favorite_Nor"));

                if (!string.IsNullOrEmpty(SelectedMediaFileInfo.Title))
                {
                    LocalMusicTitle.Text = SelectedMediaFileInfo.Title;
                }
                if (!string.IsNullOrWhiteSpace(SelectedMediaFileInfo.Artist))
                {
                    LocalMusicTitle.Text = string.Format("{0}-{1}", LocalMusicTitle.Text, SelectedMediaFileInfo.Artist);
                }

                if (string.IsNullOrWhiteSpace(LocalMusicTitle.Text))
                {
                    LocalMusicTitle.Text = System.IO.Path.GetFileName(path);
                }
            }
            else
            {
                LocalMusicTitle.Text = System.IO.Path.GetFileName(path);
            }
        }

        /// <summary>
        /// 设置Radio的信息
        /// </summary>
        /// <param name="radioChannel"></param>
        private void SetRadioInfo(RadioChannel radioChannel)
        {
            // "Radio" remains the title when radioChannel is null; otherwise it is replaced by the
            // channel's title.
            LocalMusicTitle.Text = "Radio";

            if (radioChannel != null)
            {
                if (radioChannel.Icon == null)
                {
                    DefaultAudioImage.Visibility = System.Windows.Visibility.Visible;
                    AudioImage.Visibility = System.Windows.Visibility.Collapsed;
                    AudioImage.Source = null;
                }
                else
                {
                    DefaultAudioImage.Visibility = System.Windows.Visibility.Collapsed;
                    AudioImage.Visibility = System.Windows.Visibility.Visible;
                    // Builds an absolute path: GetInstallPath() joined directly to RadioPreset,
                    // then a backslash and the icon file name. UriKind.Absolute requires the
                    // result to be a full path.
                    AudioImage.Source = new BitmapImage(new Uri(string.Format("{0}\\{1}", General.GetInstallPath() + "RadioPreset", radioChannel.Icon), UriKind.Absolute));
                }
                LocalMusicTitle.Text = radioChannel.Title;
            }
        }
        #endregion

        #region 辅助方法

        /// <summary>
        /// 设置控制窗口的位置
        /// </summary>
        public void SetControlWindowPosition()
        {
            // Does nothing while minimized. Before layout, when the actual sizes are still 0, the
            // initial window size is used instead.
            if (WindowState != WindowState.Minimized && ControlWin != null)
            {
                var curWidth = ActualWidth > 0 ? ActualWidth : PublicStaticParams.InitWindowWidth;
                var curHeight = ActualHeight > 0 ? ActualHeight : PublicStaticParams.InitWindowHeight;
                // Centres the bar horizontally and puts its bottom 10 units above the main
                // window's bottom. Example: a window at Left 100 and 800 wide with a 600-wide bar
                // gives a bar Left of 200.
                ControlWin.Left = Left + (curWidth - ControlWin.Width) / 2;
                ControlWin.Top = Top + (curHeight - ControlWin.Height) - 10;

                // Called after moving the bar so it can refresh its stored owner position.
                ControlWin.RefreshOwnerLeftAndTop();
            }
        }

        /// <summary>
        /// 判断视频列表滚动条是否到底部
        /// </summary>
        /// <returns></returns>
        public bool IsScrListVerticalScrollBarAtBottom()
        {
            // Reports whether the video list is scrolled to the bottom. This requires a non-zero
            // offset where offset plus viewport height exactly equals extent height. Example: 400
            // + 600 = 1000 means at the bottom. An offset of 0 counts as not at the bottom.
            bool resultValue = false;

            //垂直滚动条的位置  
            double vof = scrList.VerticalOffset;
            //当前视区的高度  
            double evh = scrList.ViewportHeight;
            //当前视区包含的区域高度  
            double teh = scrList.ExtentHeight;
            //判断是否到了滚动条的底部
            if (vof != 0)
            {
                if (vof + evh == teh)
                {
                    resultValue = true;
                }
                else
                {
                    resultValue = false;
                }
            }
            else
            {
                resultValue = false;
            }

            // A disabled or hidden vertical scrollbar always counts as being at the bottom.
            if (scrList.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled || scrList.VerticalScrollBarVisibility == System.Windows.Controls.ScrollBarVisibility.Hidden)
            {
                resultValue = true;
            }

            return resultValue;
        }

        /// <summary>
        /// 判断音乐滚动条是否到底部
        /// </summary>
        /// <returns></returns>
        public bool IsMusicListVerticalScrollBarAtBottom()
        {
            // Applies the same bottom rule as IsScrListVerticalScrollBarAtBottom, but to
            // musicList.
            bool resultValue = false;

            //垂直滚动条的位置  
            double vof = musicList.VerticalOffset;
            //当前视区的高度  
            double evh = musicList.ViewportHeight;
            //当前视区包含的区域高度  
            double teh = musicList.ExtentHeight;
            //判断是否到了滚动条的底部
            if (vof != 0)
            {
                if (vof + evh == teh)
                {
                    resultValue = true;
                }
                else
                {
                    resultValue = false;
                }
            }
            else
            {
                resultValue = false;
            }

            if (musicList.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled || musicList.VerticalScrollBarVisibility == System.Windows.Controls.ScrollBarVisibility.Hidden)
            {
                resultValue = true;
            }

            return resultValue;
        }
        #endregion

        #region 版本控制

        /// <summary>
        /// 版本检测
        /// </summary>
        private void CheckForUpdates()
        {
            try
            {
                // Never turns off both the saved-status prompts and the scheduled checks.
                // UpdateWindowShow is set by ShowUpgradeWindow, and while it is true this method
                // does nothing.
                if (XmlInstance.UpdateType == SettingConfigXml.CheckUpdatesEnum.Never) return;
                if (UpdateWindowShow) return;

                var upgradeInfo = UpgradeHelper.GetUpgradeStatus(General.GetConfigPath());
                if (upgradeInfo != null && !string.IsNullOrWhiteSpace(upgradeInfo.LastVersion))
                {
                    var strPath = Process.GetCurrentProcess().MainModule.FileName;
                    var currentVersion = Upgrade.UpgradeConfig.GetExeVersion(strPath);

                    // Both version strings are parsed with System.Version. A malformed string
                    // throws, and the catch below logs it.
                    var current = new Version(currentVersion);
                    var last = new Version(upgradeInfo.LastVersion);
                    if (current < last)
                    {
                        if (upgradeInfo.AutoUpgrade)
                        {
                            //直接升级
                            if (upgradeInfo.Upgrade && !upgradeInfo.LastVersion.Equals(upgradeInfo.SkipVersion))
                            {
                                // A TipTime year of 1 is DateTime's default value, meaning no tip
                                // was recorded. Otherwise the automatic upgrade window opens at
                                // most once a day, and never when Upgrade is false or the last
                                // version equals SkipVersion.
                                if (upgradeInfo.TipTime.Year == 1 || (DateTime.Now - upgradeInfo.TipTime).Days >= 1)
                                {
                                    ShowAutoUpgradeWindow();
                                    return;
                                }
                            }
                        }
                        else
                        {
                            if (XmlInstance != null)
                            {
                                // Without auto-upgrade, the prompt opens at most once a day and
                                // then stamps UserUpdateDate. The return skips the scheduled
                                // background check below.
                                if ((DateTime.Now - XmlInstance.UserUpdateDate).Days >= 1)
                                {
                                    ShowUpgradeWindow();
                                    XmlInstance.UserUpdateDate = DateTime.Now;
                                    return;
                                }
                            }
                        }
                    }
                }

                // Scheduled checks compare against LastAutoCheckDate. TimeSpan.Days counts whole
                // days only, so EveryWeek with a last check 6 days 23 hours ago gives 6 and does
                // not run.
                if (XmlInstance != null)
                {
                    switch (XmlInstance.UpdateType)
                    {
                        case SettingConfigXml.CheckUpdatesEnum.Never:
                            break;
                        case SettingConfigXml.CheckUpdatesEnum.Always:
                            RunAutoUpgradeThread();
                            break;
                        case SettingConfigXml.CheckUpdatesEnum.EveryDay:
                            if ((DateTime.Now - XmlInstance.LastAutoCheckDate).Days >= 1)
                            {
                                RunAutoUpgradeThread();
                            }
                            break;
                        case SettingConfigXml.CheckUpdatesEnum.EveryMonth:
                            if ((DateTime.Now - XmlInstance.LastAutoCheckDate).Days >= 30)
                            {
                                RunAutoUpgradeThread();
                            }
                            break;
                        case SettingConfigXml.CheckUpdatesEnum.EveryWeek:
                            if ((DateTime.Now - XmlInstance.LastAutoCheckDate).Days >= 7)
                            {
                                RunAutoUpgradeThread();
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(String.Format("Check for update failed, {0}", e.Message));
            }
        }

        /// <summary>
        /// 运行自动更新线程
        /// </summary>
        private void RunAutoUpgradeThread()
        {
            try
            {
                // With no UpgradeTd, nothing starts and the date is left alone. The date is only
                // written after Start returns without throwing.
                if (UpgradeTd == null) return;
                UpgradeTd.Start(General.GetConfigPath(), PublicStaticParams.SoftUpdateUrl);
                if (XmlInstance != null)
                {
                    XmlInstance.LastAutoCheckDate = DateTime.Now;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(String.Format("Auto update failed, {0}", e.Message));
            }
        }

        /// <summary>
        /// 点击软件更新按钮时触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void updateMenu_Click(object sender, RoutedEventArgs e)
        {
            // A manual check always opens the window. It stamps UserUpdateDate so the once-a-day
            // automatic prompt waits another day.
            ShowUpgradeWindow();
            if (XmlInstance != null)
            {
                XmlInstance.UserUpdateDate = DateTime.Now;
            }
        }

        /// <summary>
        /// 点击注册菜单时触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void registerMenu_Click(object sender, RoutedEventArgs e)
        {
            // Stamps the register date before showing the modal dialog. Afterwards the menu item
            // is hidden or shown according to FreeRegister.
            XmlInstance.LastRegisterDate = DateTime.Now;
            var registerWin = new RegisterWindow();
            registerWin.Owner = this;
            registerWin.ShowDialog();

            if (PublicStaticParams.FreeRegister)
            {
                registerMenu.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                registerMenu.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// 点击帮助按钮时触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void helpMenu_MenuClick(object sender, RoutedEventArgs e)
        {
            // The help address is a resource value with StaticName appended.
            PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url2") + PublicStaticParams.StaticName);
        }

        /// <summary>
        /// 打开反馈窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void feedbackMenu_MenuClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the default mail handler through the shell; any failure is silently
                // ignored.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mailto:support@feedback-desk.example") { UseShellExecute = true });
            }
            catch
            {
            }
        }

        /// <summary>
        /// 开启自动更新窗口
        /// </summary>
        private void ShowAutoUpgradeWindow()
        {
            // Shown modally. Close is called once ShowDialog returns.
            AutoUpgradeWindow frmAutoUpgrade = new AutoUpgradeWindow();
            frmAutoUpgrade.Owner = this;
            frmAutoUpgrade.InitInstallStatus();
            frmAutoUpgrade.ShowDialog();
            frmAutoUpgrade.Close();
        }

        /// <summary>
        /// 打开升级窗口
        /// </summary>
        private void ShowUpgradeWindow()
        {
            // Sets the flag that makes CheckForUpdates return early, and wires Download_Click as
            // the window's download callback.
            UpdateWindowShow = true;
            UpdateWindow updateWindow = new UpdateWindow();
            updateWindow.Owner = this;
            updateWindow.Download_Click += new UpdateWindow.DownloadButtonEvent(Download_Click);
            updateWindow.ShowDialog();
            updateWindow.Close();
        }

        /// <summary>
        /// 下载时触发的事件
        /// </summary>
        private void Download_Click()
        {
            // Only one download window is kept; if it is still loaded, it is brought forward
            // instead of being created again.
            if (DownloadWindow != null && DownloadWindow.IsLoaded)
            {
                DownloadWindow.Activate();
                return;
            }

            var upgradeInfo = UpgradeHelper.GetUpgradeStatus(General.GetConfigPath());
            // With auto-upgrade, a non-modal download window opens centred on screen and starts
            // the download before it is shown.
            if (upgradeInfo.AutoUpgrade)
            {
                DownloadWindow = null;
                DownloadWindow = new AutoUpgradeWindow();
                DownloadWindow.ShowInTaskbar = true;
                DownloadWindow.WindowStartupLocation = global::System.Windows.WindowStartupLocation.CenterScreen;
                DownloadWindow.Width = 430;

                // Binds the download window's Topmost to this window's Topmost, so the two stay in
                // sync.
                System.Windows.Data.Binding topmostBinding = new System.Windows.Data.Binding();
                topmostBinding.Source = this;
                topmostBinding.Path = new PropertyPath(Window.TopmostProperty);
                DownloadWindow.SetBinding(Window.TopmostProperty, topmostBinding);

                DownloadWindow.StartDownload();
                DownloadWindow.Show();
            }
            else
            {
                try
                {
                    // Without auto-upgrade, the upgrade page opens in the shell. UpgradeUrl is the
                    // default, and the Japanese language uses UpgradeUrl_jp. An empty URL opens
                    // nothing, and errors are swallowed.
                    string strUrl = upgradeInfo.UpgradeUrl;
                    switch (XmlInstance.LanguageIndex)
                    {
                        case (int)TelbeLor.Language.English:
                            strUrl = upgradeInfo.UpgradeUrl;
                            break;
                        case (int)TelbeLor.Language.Japanese:
                            strUrl = upgradeInfo.UpgradeUrl_jp;
                            break;
                    }
                    if (!string.IsNullOrWhiteSpace(strUrl))
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(strUrl) { UseShellExecute = true });
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 点击音频排序按钮时触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SortMenu_Click(object sender, RoutedEventArgs e)
        {
            var menu = sender as System.Windows.Controls.MenuItem;
            if (menu == null)
            {
                return;
            }

            // TabIndex identifies the item: 0 to 2 are sort fields, 3 switches to the list view
            // and 4 switches to the icon view.
            switch (menu.TabIndex)
            {
                case 0:
                case 1:
                case 2:
                    // Clicking the checked field flips between the up and down styles; an
                    // unchecked field becomes checked and ascending. The saved direction is read
                    // back from the new style.
                    if (menu.IsChecked)
                    {
                        menu.Style = menu.Style == (System.Windows.Style)(FindResource("Sort_UP_MenutItem_Style")) ? (System.Windows.Style)(FindResource("Sort_Down_MenutItem_Style")) : (System.Windows.Style)(FindResource("Sort_UP_MenutItem_Style"));

                        XmlInstance.SortLocalAudioType = menu.Style == (System.Windows.Style)(FindResource("Sort_UP_MenutItem_Style")) ? SettingConfigXml.SortLocalAudioTypeEnum.Asc : SettingConfigXml.SortLocalAudioTypeEnum.Desc;
                    }
                    else
                    {
                        menu.Style = (System.Windows.Style)(FindResource("Sort_UP_MenutItem_Style"));
                        menu.IsChecked = true;
                        XmlInstance.SortLocalAudioType = SettingConfigXml.SortLocalAudioTypeEnum.Asc;
                    }

                    // PlaylistSort reads the direction from the same menu style just set.
                    PlaylistSort(sender);
                    break;
                case 3:
                    // Switches the view only when it differs from the current one, refreshes
                    // ItemWrap, and sets the two check marks so exactly one of List and Icons is
                    // checked.
                    if (PublicStaticParams.ListDisplayStyle != PublicStaticParams.EnumListStyle.List)
                    {
                        PublicStaticParams.ListDisplayStyle = PublicStaticParams.EnumListStyle.List;
                        XmlInstance.ListDisplayType = "List";
                        ItemWrap.ItemsRefresh(false);
                        ListSortMenu.IsChecked = true;
                        IconsSortMenu.IsChecked = false;
                    }
                    break;
                case 4:
                    if (PublicStaticParams.ListDisplayStyle != PublicStaticParams.EnumListStyle.Block)
                    {
                        PublicStaticParams.ListDisplayStyle = PublicStaticParams.EnumListStyle.Block;
                        XmlInstance.ListDisplayType = "Block";
                        ItemWrap.ItemsRefresh(false);
                        ListSortMenu.IsChecked = false;
                        IconsSortMenu.IsChecked = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Playlist排序
        /// </summary>
        /// <param name="sender"></param>
        void PlaylistSort(object sender)
        {
            var menu = sender as System.Windows.Controls.MenuItem;
            if (menu == null)
            {
                return;
            }

            // Unchecks the other two field items so only one stays checked, saves the field,
            // rebuilds LocalAudioPlaylistItemlist from ItemSource with OrderBy and the direction
            // taken from the menu style, then redraws MusicGrid.
            switch (menu.TabIndex)
            {
                case 0:
                    ArtistSortMenu.IsChecked = false;
                    DateSortMenu.IsChecked = false;
                    XmlInstance.SortLocalAudioName = SettingConfigXml.SortLocalAudioNameEnum.Title;

                    MusicGrid.LocalAudioPlaylistItemlist = menu.Style == (System.Windows.Style)(FindResource("Sort_UP_MenutItem_Style")) ? MusicGrid.ItemSource.OrderBy("Title", true) : MusicGrid.ItemSource.OrderBy("Title", false);
                    MusicGrid.DisplayItemsChildren();
                    break;
                case 1:
                    TitleSortMenu.IsChecked = false;
                    DateSortMenu.IsChecked = false;
                    XmlInstance.SortLocalAudioName = SettingConfigXml.SortLocalAudioNameEnum.Artist;

                    MusicGrid.LocalAudioPlaylistItemlist = menu.Style == (System.Windows.Style)(FindResource("Sort_UP_MenutItem_Style")) ? MusicGrid.ItemSource.OrderBy("Artist", true) : MusicGrid.ItemSource.OrderBy("Artist", false);
                    MusicGrid.DisplayItemsChildren();
                    break;
                case 2:
                    TitleSortMenu.IsChecked = false;
                    ArtistSortMenu.IsChecked = false;
                    XmlInstance.SortLocalAudioName = SettingConfigXml.SortLocalAudioNameEnum.Duration;

                    MusicGrid.LocalAudioPlaylistItemlist = menu.Style == (System.Windows.Style)(FindResource("Sort_UP_MenutItem_Style")) ? MusicGrid.ItemSource.OrderBy("", true) : MusicGrid.ItemSource.OrderBy("", false);
                    MusicGrid.DisplayItemsChildren();
                    break;
            }
        }
        #endregion

        #region 搜索及定位播放模式

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="search"></param>
        void Search_Click(string search)
        {
            // The search goes to whichever list is visible, checking the video list first. If
            // neither is visible, the text is ignored.
            if (scrList.Visibility == System.Windows.Visibility.Visible)
            {
                ItemWrap.Search(search);
            }
            else if (musicList.Visibility == System.Windows.Visibility.Visible)
            {
                MusicGrid.Search(search);
            }
        }
        #endregion

        #region 界面显示位置

        /// <summary>
        /// 指定界面显示位置，最顶层显示
        /// </summary>
        /// <param name="grid"></param>
        private void BringToFront(System.Windows.Controls.Grid grid)
        {
            // Works only for a grid whose direct parent is a Grid; otherwise it does nothing.
            if (grid == null)
                return;

            var panel = grid.Parent as Grid;

            if (panel == null)
                return;

            // Gives the grid one more than the highest ZIndex among its siblings. Example:
            // siblings at 0, 2 and 5 put the grid at 6. Max throws on an empty sequence, so the
            // parent needs at least one other child.
            var maxZindex = panel.Children.OfType<UIElement>().Where(x => x != grid).Select(x => System.Windows.Controls.Panel.GetZIndex(x)).Max();
            System.Windows.Controls.Panel.SetZIndex(grid, maxZindex + 1);
        }
        #endregion
    }
}
