/*
 * Lets the main window send local media to AirPlay receivers found on the network, control AirPlay
 * audio played into the app, and size, place and hit-test its borderless window. Discovery,
 * connection and stream-status callbacks from the shared sender are queued onto the UI dispatcher,
 * where they keep two receiver menus and the button styles in step. A receiver in one menu and its
 * twin in the other share the same AirPlayServer object as DataContext. Play and stop run on
 * worker threads, with a start joined to the last stop. Window sizing is kept to the media aspect
 * ratio by rewriting resize messages in WndProc.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using TelbeLor.style;
using LibAirplayWrapper;
using LogHelperNameSpace;
using Declarations;
using MediaState = Declarations.MediaState;
using Window = System.Windows.Window;
using MenuItem = System.Windows.Controls.MenuItem;
using TelbeLor.global;
using EventArgs = System.EventArgs;
using MedSys.PresentationCore.AdjustWindow;
using System.Windows.Interop;
using System.Windows.Threading;
namespace TelbeLor
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        private void vlcPlayer_AudioNextBtnClick(object sender, RoutedEventArgs e)
        {
            // Sends the scrub-forward command to the AirPlay audio source that is playing into the
            // app.
            airPlay.SendAudioCmd(DacpCmd.CtrlInt_ScrubFF);
        }
        private void airplayitVolumeMuteBtn_Click(object sender, RoutedEventArgs e)
        {
            // The command toggles mute, so repeated clicks switch it on and off.
            airPlay.SendAudioCmd(DacpCmd.CtrlInt_MuteToggle);
        }
        private void airplayitvolumeBtn_Click(object sender, RoutedEventArgs e)
        {
        }
        private void AirMusicStopInit()
        {
            // Puts the control window back to its normal controls and turns off the progress timer
            // that polls the AirPlay audio position.
            ControlWin.NormalGrid.Visibility = Visibility.Visible;
            ControlWin.AirplayMusicGrid.Visibility = Visibility.Hidden;
            airplayitTimer.IsEnabled = false;
            // Restores the default cover picture and clears the title and host text shown while
            // AirPlay music was playing.
            AudioImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("../res/musicshot.png", UriKind.RelativeOrAbsolute));
            HostLabel.Text = "AirPlay";
            AirplayitMusicTitle.Text = string.Empty;
        }
        //播放进度计时器触发函数
        private void airplayitTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Both values come from the audio receiver; a negative value on either one skips
                // the whole update.
                double progressTime = airPlay.GetAudioProgress();
                double durationTime = airPlay.GetAudioDuration();
                if (progressTime >= 0 && durationTime >= 0)
                {
                    // Each tick moves the stored progress 1000 units forward and writes it back,
                    // so the receiver's progress advances between real updates. Example: progress
                    // 30000 and duration 120000 become 31000, which gives (int)(3100000 / 120000)
                    // = 25 percent.
                    progressTime += 1000;
                    airPlay.SetAudioProgress(progressTime);
                    // A zero duration gives 0 instead of dividing by zero, and values past the end
                    // are clamped to 100.
                    int progress = (durationTime == 0) ? 0 : (int)(progressTime * 100 / durationTime);
                    progress = progress > 100 ? 100 : progress;
                    // The slider is set through the dispatcher so the update runs on the UI
                    // thread.
                    this.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        // The slider runs from 0 to 1.
                        ControlWin.airplayitplayProgressSlider.Value = progress / 100.0;
                    }), null);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failing receiver call never stops the timer.
                LogHelper.WriteLog(string.Format("Error in function airplayiTimer_Tick, {0}", ex.Message));
            }
        }
        /// <summary>
        /// Has the shape of a dependency-property changed callback: it passes the new value, cast
        /// to bool, to the instance method only when the sender is a MainWindow.
        /// </summary>
        private static void IsSenderPlayerChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender != null) && sender is MainWindow)
            {
                MainWindow player = sender as MainWindow;
                player.SenderPlayerChange((bool)e.NewValue);
            }
        }
        private void SenderPlayerChange(bool isSender)
        {
            // The flag is copied into a static before anything else, so ItemWrap and the file
            // checks see the new mode.
            PublicStaticParams.IsSenderPlayer = isSender;
            ItemWrap.IsSenderPlayerChanged();
            // With nothing loaded there is nothing to move, so only the flag and the item list
            // change.
            if (string.IsNullOrWhiteSpace(PublicStaticParams.GlobalPlayingFilePath))
            {
                return;
            }
            
            if (isSender)
            {
                // When the file type can be sent, local VLC playback is stopped and the same file
                // starts on the receiver at the local slider position.
                if (PublicStaticParams.CheckAirSenderFile(PublicStaticParams.GlobalPlayingFilePath))
                {
                    if (GetVlcPlaying())
                    {
                        Stop();
                    }
                    // The path is checked again after Stop, before it is passed on.
                    if (!string.IsNullOrWhiteSpace(PublicStaticParams.GlobalPlayingFilePath))
                    {
                        // Turns the slider value into a fraction of its range. Example: value 0.5
                        // on a 0 to 1 slider gives 0.5, which the sender uses as its start
                        // position.
                        double position = ControlWin.playProgressSlider.Value / (ControlWin.playProgressSlider.Maximum - ControlWin.playProgressSlider.Minimum);
                        AirSenderPlay(PublicStaticParams.GlobalPlayingFilePath, position);
                    }
                        
                }
                else
                {
                    // A file type that cannot be sent is still stopped locally, so nothing keeps
                    // playing in the window.
                    if (GetVlcPlaying())
                    {
                        Stop();
                    }
                    // The not-supported message is shown only while the library view is hidden.
                    // Its text gets the lower-case extension without the dot, so "clip.MKV" gives
                    // "mkv".
                    if (!this.LibraryGridVisibility)
                    {
                        ShowWindowFront();
                        MsgDlgWin mw = new MsgDlgWin()
                                           {
                                               Owner = this,
                                               NotSupportAirplayitMessageGrid = {Visibility = Visibility.Visible},
                                               AirInfoText =
                                                   {
                                                       Text =
                                                           string.Format(
                                                               PublicStaticParams.FindSourceValue(
                                                                   "MessageBox_Value15_Text"),
                                                               Path.GetExtension(
                                                                   PublicStaticParams.GlobalPlayingFilePath).
                                                                   Replace(".", "").Trim().ToLower())
                                                   }
                                           };
                        // The dialog is modal and owned by this window, so the window stays
                        // blocked until the user closes it.
                        mw.ShowDialog();
                    }
                    
                }
            }
        }
        
        #region Init
        /// <summary>
        /// Gets the shared sender and subscribes all four events before StartBrowse, so no
        /// discovery event can arrive before its handler is attached.
        /// </summary>
        private void InitAirSender()
        {
            try
            {
                // Sender mode is off until a receiver is resolved.
                IsSenderPlayer = false;
                m_sender = Sender.GetSender();
                m_sender.ServerFound += OnAirPlayServerFound;
                m_sender.ServerLost += OnAirPlayServerLost;
                m_sender.ClientEvent += OnAirPlayClientEvent;
                m_sender.ServerResolved += OnAirPlayServerResolved;
                m_sender.StartBrowse();
            }
            catch (Exception ex)
            {
                // On failure only a log line is written; m_sender may then stay null, which
                // AirSenderStop and AirSenderClose check for.
                LogHelper.WriteLog(string.Format("Init airsender failed, {0}", ex.Message));
            }
        }
        /// <summary>
        /// Makes the one-second position poll for an outgoing stream; it stays off until the
        /// buffering event turns it on.
        /// </summary>
        private void InitAirSenderTimer()
        {
            airSenderTimer = new DispatcherTimer();
            airSenderTimer.Interval = TimeSpan.FromSeconds(1);
            airSenderTimer.Tick += new EventHandler(airSenderTimer_Tick);
            airSenderTimer.IsEnabled = false;
        }
        private void airSenderTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                double duration = 0;
                double current = 0;
                // The sender fills both values by reference; they are read as seconds for the time
                // labels.
                m_sender.GetPosition(ref current, ref duration);
                ControlWin.currentLength.Text = TimeSpan.FromSeconds(current).ToString("hh\\:mm\\:ss");
                ControlWin.totalLength.Text = TimeSpan.FromSeconds(duration).ToString("hh\\:mm\\:ss");
                // The slider is moved only with a known duration. Example: current 30 and duration
                // 120 on a 0 to 1 slider give 0.25.
                if (duration > 0)
                {
                    ControlWin.playProgressSlider.Value =
                        (ControlWin.playProgressSlider.Maximum - ControlWin.playProgressSlider.Minimum) *
                        (current / duration);
                    
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("Error in function airpSenderTimer_Tick, {0}", ex.Message));
            }
        }
        /// <summary>
        /// Makes a 1.5-second timer that runs only once per enable, because its tick turns it off
        /// again.
        /// </summary>
        private void InitAudioSenderTimer()
        {
            audioSenderTimer = new DispatcherTimer();
            audioSenderTimer.Interval = TimeSpan.FromMilliseconds(1500);
            audioSenderTimer.Tick += new EventHandler(audioSenderTimer_Tick);
            audioSenderTimer.IsEnabled = false;
        }
        private void audioSenderTimer_Tick(object sender, EventArgs e)
        {
            // Turns itself off first, so each enable gives exactly one refresh of the audio info.
            audioSenderTimer.IsEnabled = false;
            RefreshAirplayAudioInfo();
        }
        /// <summary>
        /// Shows the stored audio title and cover art on the UI thread. A null cover shows the
        /// default image and clears AudioImage.
        /// </summary>
        private void RefreshAirplayAudioInfo()
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(delegate
                {
                    AirplayitMusicTitle.Text = AudioTitleInfo;
                    if (AudioImageSource == null)
                    {
                        //设置默认图片
                        DefaultAudioImage.Visibility = Visibility.Visible;
                        AudioImage.Visibility = Visibility.Visible;
                        AudioImage.Source = null;
                    }
                    else
                    {
                        DefaultAudioImage.Visibility = Visibility.Hidden;
                        AudioImage.Visibility = Visibility.Visible;
                        // The System.Drawing image is saved as BMP into memory and its bytes
                        // copied into a second stream, which becomes the WPF BitmapImage source.
                        MemoryStream ms = new MemoryStream();
                        AudioImageSource.Save(ms, ImageFormat.Bmp);
                        var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                        bitmap.BeginInit();
                        bitmap.StreamSource = new MemoryStream(ms.ToArray());
                        bitmap.EndInit();
                        AudioImage.Source = bitmap;
                        ms.Close();
                    }
                }), null);
            }
            catch
            { }
        }
        #endregion
        #region 播放中状态
        /// <summary>
        /// Reports sending as active only in sender mode and only for the statuses connected,
        /// connecting, buffering and end of photo stream; any other status counts as not playing.
        /// </summary>
        private bool GetAirSenderPlaying()
        {
            if (!IsSenderPlayer)
                return false;
            ClientEventType state = m_sender.GetStatus();
            if (state == ClientEventType.CE_STATUS_CONNECTED ||
                state == ClientEventType.CE_STATUS_CONNECTING ||
                state == ClientEventType.CE_END_PHOTO_STREAM ||
                state == ClientEventType.CE_STATUS_BUFFERING)
                return true;
            return false;
        }
        #endregion
        #region AirSender Event
        private void OnAirPlayClientEvent(Object sender, ClientEventType type)
        {
            // Sender events come in on the sender's thread, so all handling is queued onto the UI
            // dispatcher.
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                switch (type)
                {
                    // Buffering means a stream has started: the position timer starts, the play
                    // button shows pause, and the window type becomes AirSender.
                    case ClientEventType.CE_STATUS_BUFFERING:
                        {
                            airSenderTimer.IsEnabled = true;
                            ControlWin.PlayButton.Style = (Style)this.FindResource("Pause_Button_Style");
                            this.PlayingWindowType = PublicStaticParams.PlayingWindowTypeEnum.AirSender;
                            break;
                        }
                    // The end of a photo stream only switches the button back to its play style;
                    // the position timer keeps running.
                    case ClientEventType.CE_END_PHOTO_STREAM:
                        {
                            ControlWin.PlayButton.Style = (Style)this.FindResource("Play_Button_Style");
                            break;
                        }
                    case ClientEventType.CE_END_VIDEO_STREAM:
                        {
                            // After a video stream ends, the next item plays only when playback
                            // came from the list and the list mode is not Default. Otherwise the
                            // window type falls back to Default if it was AirSender.
                            StopByUser = true;
                            airSenderTimer.IsEnabled = false;
                            AirplayingPathList.Clear();
                            if (PublicStaticParams.PlaylistModeType != PublicStaticParams.EnumLoopType.Default && PlayMediaFromList)
                            {
                                LoopPlay();
                            }
                            else
                            {
                                if (this.PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.AirSender)
                                    this.PlayingWindowType = PublicStaticParams.PlayingWindowTypeEnum.Default;
                            }
                            break;
                        }
                    // Connecting, connected and every other status need no UI change here.
                    case ClientEventType.CE_STATUS_CONNECTING:
                    case ClientEventType.CE_STATUS_CONNECTED:
                    default:
                        {
                            break;
                        }
                }
            }), null);
        }

        /// <summary>
        /// Each receiver found gets one item in the main window menu and one in the control window
        /// menu. Both items hold the same AirPlayServer as DataContext; a null DataContext marks
        /// the local playback item in AirSender_MenuClick.
        /// </summary>
        private void OnAirPlayServerFound(Object sender, AirPlayServer airplayServer)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                LogHelper.WriteLog(string.Format("Find airplay server : {0}", airplayServer.serviceName));
                var menuItem = new MenuItem();
                menuItem.Header = airplayServer.serviceName;
                menuItem.Style = (Style)this.FindResource("Airplay_MenuItem_Style");
                menuItem.Click += AirSender_MenuClick;
                menuItem.DataContext = airplayServer;
                AirSenderMenu.Items.Add(menuItem);

                MenuItem item = new MenuItem();
                item.Header = airplayServer.serviceName;
                item.Style = (Style)this.FindResource("Airplay_MenuItem_Style");
                item.Click += this.AirSender_MenuClick;
                item.DataContext = airplayServer;
                this.ControlWin.AirSenderMenu.Items.Add(item);
            }), null);
        }
        /// <summary>
        /// Removes the lost receiver from both menus, matching on the header text, and removes only
        /// the first match in each menu.
        /// </summary>
        private void OnAirPlayServerLost(Object sender, AirPlayServer airplayServer)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                for (int i = 0; i < AirSenderMenu.Items.Count; i++)
                {
                    var menuItem = AirSenderMenu.Items[i] as MenuItem;
                    if (menuItem != null)
                    {
                        if (menuItem.Header.Equals(airplayServer.serviceName))
                        {
                            // A checked item is the active target: play info is read before Stop,
                            // sender mode and button styles are reset, and the file resumes
                            // locally unless the user stopped it. Example: Position 45 of Duration
                            // 180 resumes at 0.25; a zero duration resumes from the start.
                            if (menuItem.IsChecked)
                            {
                                Sender.SenderPlayInfo info = m_sender.GetSenderPlayInfo();
                                m_sender.Stop();
                                IsSenderPlayer = false;
                                AirplayerBtn.Style =
                                    (Style)this.FindResource("AirplayerButton_Nor_Style");
                                this.ControlWin.AirplayitButton.Style =
                                    (Style)this.FindResource("AirPlayit_Button_Style");
                                if (info != null && !string.IsNullOrWhiteSpace(info.File))
                                {
                                    if (!StopByUser)
                                    {
                                        if (info.Duration > 0)
                                        {
                                            Play(info.File, (float)(info.Position / info.Duration));
                                        }
                                        else
                                        {
                                            Play(info.File, 0);
                                        }
                                    }
                                }
                            }
                            AirSenderMenu.Items.RemoveAt(i);
                            break;
                        }
                    }
                }
                // The control window menu has no check-state handling here, because the main menu
                // branch has already stopped playback.
                for (int i = 0; i < this.ControlWin.AirSenderMenu.Items.Count; i++)
                {
                    var menuItem = this.ControlWin.AirSenderMenu.Items[i] as MenuItem;
                    if (menuItem != null)
                    {
                        if (menuItem.Header.Equals(airplayServer.serviceName))
                        {
                            this.ControlWin.AirSenderMenu.Items.RemoveAt(i);
                            break;
                        }
                    }
                }
            }), null);
        }
        /// <summary>
        /// Runs when a connection to a receiver is ready: it turns on sender mode, shows the
        /// receiver name, and checks the item whose DataContext is this same object in each menu.
        /// </summary>
        private void OnAirPlayServerResolved(Object sender, AirPlayServer airplayServer)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                if (airplayServer != null)
                {
                    IsSenderPlayer = true;
                    AirSenderText.Text = airplayServer.serviceName;
                    for (int i = 0; i < AirSenderMenu.Items.Count; i++)
                    {
                        var menuItem = AirSenderMenu.Items[i] as MenuItem;
                        if (menuItem != null)
                        {
                            if (menuItem.DataContext == airplayServer)
                            {
                                menuItem.IsChecked = true;
                                AirplayerBtn.Style =
                                    (Style)this.FindResource("AirplayerButton_Selecte_Style");
                                this.ControlWin.AirplayitButton.Style =
                                    (Style)this.FindResource("AirPlayit_Button_Selecte_Style");
                                // Unchecks every other main-menu item, so only one receiver is
                                // marked.
                                SetAirSenderMenuState(menuItem);
                                // ItemWrap is told of the mode change after the menu state is set.
                                this.ItemWrap.IsSenderPlayerChanged();
                                break;
                            }
                        }
                    }
                    for (int i = 0; i < this.ControlWin.AirSenderMenu.Items.Count; i++)
                    {
                        var menuItem = this.ControlWin.AirSenderMenu.Items[i] as MenuItem;
                        if (menuItem != null)
                        {
                            if (menuItem.DataContext == airplayServer)
                            {
                                menuItem.IsChecked = true;
                                this.SetControlAirSenderMenuState(menuItem);
                                break;
                            }
                        }
                    }
                }
            }), null);
        }
        /// <summary>
        /// Handles clicks on items of both menus. Clicking the item that is already checked does
        /// nothing.
        /// </summary>
        private void AirSender_MenuClick(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            if (menu == null)
            {
                return;
            }
            if (menu.IsChecked)
            {
                return;
            }
            // The local item ends any running send, keeping its file and position, unchecks every
            // item in both menus, leaves sender mode and resumes the file locally. Example:
            // Position 60 of Duration 240 resumes locally at 0.25.
            if (menu.DataContext == null)//Item not Airplay
            {
                Sender.SenderPlayInfo info = null;
                if (GetAirSenderPlaying())
                {
                    info = m_sender.GetSenderPlayInfo();
                    AirSenderStop();
                }
                for (int i = 0; i < AirSenderMenu.Items.Count; i++)
                {
                    var item = AirSenderMenu.Items[i] as MenuItem;
                    if (item != null)
                    {
                        if (item.IsChecked)
                        {
                            item.IsChecked = false;
                        }
                    }
                }
                for (int i = 0; i < this.ControlWin.AirSenderMenu.Items.Count; i++)
                {
                    var item = this.ControlWin.AirSenderMenu.Items[i] as MenuItem;
                    if (item != null)
                    {
                        if (item.IsChecked)
                        {
                            item.IsChecked = false;
                        }
                    }
                }
                IsSenderPlayer = false;
                AirplayerBtn.Style = (Style)this.FindResource("AirplayerButton_Nor_Style");
                this.ControlWin.AirplayitButton.Style =
                    (Style)this.FindResource("AirPlayit_Button_Style");
                this.ItemWrap.IsSenderPlayerChanged();
                
                if (info != null && !string.IsNullOrWhiteSpace(info.File))
                {
                    if (info.Duration > 0)
                    {
                        Play(info.File, (float)(info.Position / info.Duration));
                    }
                    else
                    {
                        Play(info.File, 0);
                    }
                }
            }
            else //Item as Airplay
            {
                // A receiver item connects to that receiver. Check marks are set later in
                // OnAirPlayServerResolved, not here.
                AirPlayServer airplayServer = menu.DataContext as AirPlayServer;
                MenuItem oldMenuItem = null;
                for (int i = 0; i < AirSenderMenu.Items.Count; i++)
                {
                    var item = AirSenderMenu.Items[i] as MenuItem;
                    if (item != null)
                    {
                        if (item.IsChecked)
                        {
                            oldMenuItem = item;
                            break;
                        }
                    }
                }
                // Switching from one receiver to another while sending keeps the slider position,
                // stops the old stream, connects to the new receiver and plays the same file
                // there.
                if (oldMenuItem != null && oldMenuItem.DataContext != airplayServer && GetAirSenderPlaying())
                {
                    double position = ControlWin.playProgressSlider.Value / (ControlWin.playProgressSlider.Maximum - ControlWin.playProgressSlider.Minimum);
                    AirSenderStop();
                    m_sender.Connect(airplayServer);
                    AirSenderPlay(PublicStaticParams.GlobalPlayingFilePath, position);
                    return;
                }
                // In any other case the click only connects; nothing is played until something
                // later calls AirSenderPlay.
                if (airplayServer != null)
                {
                    m_sender.Connect(airplayServer);
                }
            }
        }
        /// <summary>
        /// 设置AirSenderMenu除了指定项之外所有项的state为uncheckstate
        /// </summary>
        /// <param name="item"></param>
        private void SetAirSenderMenuState(MenuItem item)
        {
            // Entries that are not MenuItems are skipped, and the kept item is found by reference.
            for (int i = 0; i < AirSenderMenu.Items.Count; i++)
            {
                MenuItem menu = AirSenderMenu.Items[i] as MenuItem;
                if (menu != null)
                {
                    if (menu != item)
                    {
                        menu.IsChecked = false;
                    }
                }
            }
        }
        /// <summary>
        /// Same rule as SetAirSenderMenuState, applied to the control window menu.
        /// </summary>
        private void SetControlAirSenderMenuState(MenuItem item)
        {
            for (int i = 0; i < this.ControlWin.AirSenderMenu.Items.Count; i++)
            {
                MenuItem menu = this.ControlWin.AirSenderMenu.Items[i] as MenuItem;
                if (menu != null)
                {
                    if (menu != item)
                    {
                        menu.IsChecked = false;
                    }
                }
            }
        }
        /// <summary>
        /// Queued on the dispatcher, it turns the slider into a fraction and seeks the receiver,
        /// but only while a send is active.
        /// </summary>
        private void ProgressBarValueChanged()
        {
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                if (GetAirSenderPlaying())
                {
                    double position = ControlWin.playProgressSlider.Value / (ControlWin.playProgressSlider.Maximum - ControlWin.playProgressSlider.Minimum);
                    m_sender.Seek(position);
                }
            }), null);
        }
        /// <summary>
        /// Starts sending path from position, given as a fraction from 0 to 1. Incoming AirPlay
        /// audio is paused, or local VLC playback is stopped, first so only one source plays.
        /// </summary>
        private void AirSenderPlay(string path, double position = 0)
        {
            if(this.PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Airplay_Audio)
                airPlay.SendAudioCmd(DacpCmd.CtrlInt_Pause);
            else
            {
                if (GetVlcPlaying())
                {
                    Stop();
                }
            }
            // The sender calls run on a new thread so that m_sender.Play does not block the UI.
            // It waits for a stop still running, so that stop never ends the new stream.
            // AirplayingPathList never holds more than this one path. GlobalPlayingFilePath is set
            // only after Play has returned on that thread.
            Thread stopThread = airSenderStopThread;
            // airSenderStopThread is read before this thread is made, so the Join waits for the
            // stop that was last started before this call.
            Thread thread = new Thread(new ThreadStart(() =>
            {
                if (stopThread != null)
                {
                    stopThread.Join();
                }
                if (AirplayingPathList.Count > 0)
                {
                    AirplayingPathList.Clear();
                }
                AirplayingPathList.Add(path);
                m_sender.Play(path, position);
                PublicStaticParams.GlobalPlayingFilePath = path;
                // One statistics event is counted per start, as audio or video sending by file
                // type.
                if (PublicStaticParams.CheckAudioFile(path))
                {
                    Statistics.Instance.AirPlay(AirPlayType.audiosender);
                }
                else
                {
                    Statistics.Instance.AirPlay(AirPlayType.videosender);
                }
            }));
            thread.Start();
        }
        /// <summary>
        /// Does nothing before InitAirSender and InitAirSenderTimer have run.
        /// </summary>
        private void AirSenderStop()
        {
            try
            {
                if (airSenderTimer == null || m_sender == null)
                {
                    return;
                }
                // The poll timer and path list are cleared at once on the UI thread; only the
                // sender Stop call runs in the background.
                airSenderTimer.IsEnabled = false;
                AirplayingPathList.Clear();
                // The stop thread is stored so that the next AirSenderPlay can join it before
                // starting.
                airSenderStopThread = new Thread(new ThreadStart(() =>
                {
                    m_sender.Stop();
                }));
                airSenderStopThread.Start();
            }
            catch
            { }
        }
        /// <summary>
        /// Closes the sender if it was made; any error is ignored.
        /// </summary>
        private void AirSenderClose()
        {
            try
            {
                if (m_sender == null)
                {
                    return;
                }
                m_sender.Close();
            }
            catch 
            { }
        }

        #endregion

        #region 窗体句柄  处理最大化参数
        /// <summary>
        /// Reads the cursor through GetCursorPos and returns it in screen pixels, with no DPI
        /// scaling.
        /// </summary>
        public static System.Windows.Point GetMousePosition()
        {
            System.Windows.Point p;
            Win32.POINT w32Mouse = new Win32.POINT();
            Win32.GetCursorPos(ref w32Mouse);
            p = new System.Windows.Point(w32Mouse.X, w32Mouse.Y);
            return p;
        }
        #endregion

        #region 窗口参数调整
        public void ChangeMediaSize()
        {
            // Swaps the stored width and height on purpose and keeps the window's top-left corner.
            // Example: 1920 by 1080 media becomes 1080 by 1920, with aspect ratio 0.5625.
            InitMediaSize((uint)MediaHeight, (uint)MediaWidth, true);
        }
        public void InitMediaSize(uint width, uint height, bool Rotate = false)
        {
            // Full screen keeps its size, so no media size is stored.
            if (PublicStaticParams.WinSizeStyle == PublicStaticParams.WindowSizeStyle.FullScreen)
            {
                return;
            }
            // The values are unsigned, so this is true only for zero; the initial window size,
            // divided by the DPI factors, is used instead.
            if (width <= 0 || height <= 0)
            {
                width = (uint)(PublicStaticParams.InitWindowWidth / PublicStaticParams.DpiX);
                height = (uint)(PublicStaticParams.InitWindowHeight / PublicStaticParams.DpiY);
            }
            MediaWidth = width;
            MediaHeight = height;
            double Cwidth = width;
            double Cheight = height;
            // The aspect ratio is stored before the library check, so later resize handling in
            // WndProc uses the new media even while the library is shown.
            MediaAspectRatio = (double)width / (double)height;
            if (LibraryGridVisibility)
            {
                return;
            }
            // ResizeWindowSize may change Cwidth and Cheight before they are used for placing the
            // window.
            ResizeWindowSize(ref Cwidth, ref Cheight, true);
            double top;
            double left;
            if (Rotate)
            {
                top = this.Top;
                left = this.Left;
            }
            else
            {
                // Without rotation the window grows around its centre. Example: ActualWidth 800
                // and Cwidth 1000 move Left 100 units to the left.
                left = this.Left - (Cwidth - ActualWidth) / 2;
                top = this.Top - (Cheight - ActualHeight) / 2;
            }
            Screen screen = Screen.FromHandle(this.Handle);
            //高分辨率 绝对定位会超出边界
            double left0, top0;
            left0 = screen.WorkingArea.Left * PublicStaticParams.DpiX;
            top0 = screen.WorkingArea.Top * PublicStaticParams.DpiY;
            // The left and top limits use the working area scaled by the DPI factors, while the
            // right and bottom checks below use the working area as given.
            if (left < left0)
            {
                left = left0;
            }
            if (top < top0)
            {
                top = top0;
            }
            // The right and bottom checks run last, so on a window larger than the working area
            // they win over the left and top limits.
            if (left + Cwidth > (screen.WorkingArea.X + screen.WorkingArea.Width))
            {
                left = screen.WorkingArea.X + screen.WorkingArea.Width - Cwidth;
            }
            if (top + Cheight > (screen.WorkingArea.Y + screen.WorkingArea.Height))
            {
                top = screen.WorkingArea.Y + screen.WorkingArea.Height - Cheight;
            }
            this.Left = left;
            this.Top = top;
            this.Width = Cwidth;
            this.Height = Cheight;
            // The control window is placed again after the main window moves or resizes.
            SetControlWindowPosition();
        }
        private IntPtr WmNCHitTest(System.IntPtr lParam, ref bool handled)//左上13 右上14 左下16 右下17 左10 右11 上12 下15
        {
            // lParam holds the screen cursor position: X in the low word and Y in the high word,
            // both as signed shorts so positions on monitors left of or above the main one stay
            // negative.
            mousePoint.X = (short)((int)lParam & 0xffff);
            mousePoint.Y = (short)((int)lParam >> 16);
            // Scaled by the DPI factors so they can be compared with Left, Top and the actual
            // size.
            mousePoint.X = mousePoint.X * PublicStaticParams.DpiX;
            mousePoint.Y = mousePoint.Y * PublicStaticParams.DpiY;
            handled = true;
            // Corners are tested before edges. Top-left, bottom-left and bottom-right accept
            // cornerWidth + 3 on both axes, top-right only cornerWidth. Example: with cornerWidth
            // 5, a point within 8 units of the top-left corner returns 13.
            if (Math.Abs(mousePoint.Y - Top) <= cornerWidth + 3 && Math.Abs(mousePoint.X - Left) <= cornerWidth + 3)
                return new System.IntPtr(13); //左上角
            else if (Math.Abs(ActualHeight + Top - mousePoint.Y) <= cornerWidth + 3 && Math.Abs(mousePoint.X - Left) <= cornerWidth + 3)
                return new System.IntPtr(16);//左下角
            else if (Math.Abs(mousePoint.Y - Top) <= cornerWidth && Math.Abs(ActualWidth + Left - mousePoint.X) <= cornerWidth)
                return new System.IntPtr(14); //右上角
            else if (Math.Abs(ActualWidth + Left - mousePoint.X) <= cornerWidth + 3 && Math.Abs(ActualHeight + Top - mousePoint.Y) <= cornerWidth + 3)
                return new System.IntPtr(17);//右下角
            else if (Math.Abs(mousePoint.X - Left) <= cornerWidth)
                return new System.IntPtr(10);  //Left 
            else if (Math.Abs(ActualWidth + Left - mousePoint.X) <= cornerWidth)
                return new System.IntPtr(11);  //Right
            else if (Math.Abs(mousePoint.Y - Top) <= cornerWidth)
                return new System.IntPtr(12); //Top
            else if (Math.Abs(ActualHeight + Top - mousePoint.Y) <= cornerWidth)
                return new System.IntPtr(15);//Bottom
            else
            {
                // Outside every border band the message is left to default processing.
                handled = false;
                return IntPtr.Zero;
            }
        }
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wideParam, IntPtr longParam,
                   ref bool handled)
        {
            // Window hook that handles hit testing, display changes, wheel zoom and aspect-locked
            // resizing.
            switch (msg)
            {
                // Custom hit testing is done only in the Normal size style; other styles get
                // default handling.
                case 0x0084:
                    if (PublicStaticParams.WinSizeStyle != PublicStaticParams.WindowSizeStyle.Normal)
                    {
                        handled = false;
                        return IntPtr.Zero;
                    }
                    // Clears the style bits in mask 0xC0000 each time before returning the custom
                    // border hit result.
                    long lStyle = MedSys.PresentationCore.AdjustWindow.NativeMethods.GetWindowLong(hwnd, GWL.STYLE);
                    MedSys.PresentationCore.AdjustWindow.NativeMethods.SetWindowLong(hwnd, GWL.STYLE, (int)(lStyle & ~0xC0000L));
                    return WmNCHitTest(longParam, ref handled);
                // For message 0x0622, a paused player goes through Pause() first, and then VLC
                // playback is stopped.
                case 0x0622:
                    if (vlcPlayer.PlayingState == MediaState.Paused)
                    {
                        Pause();
                    }
                    vlcPlayer.Stop();
                    break;
                case 0x7e://分辨率改变
                    {
                        // Normal and custom sizes pass the current size back through
                        // ResizeWindowSize; maximized and full screen take the new screen bounds.
                        if (PublicStaticParams.WinSizeStyle != PublicStaticParams.WindowSizeStyle.FullScreen &&
                            PublicStaticParams.WinSizeStyle != PublicStaticParams.WindowSizeStyle.Max)//正常和自定义大小则维持原来大小
                        {
                            double wi = Width;
                            double he = Height;
                            ResizeWindowSize(ref wi, ref he);
                            Width = wi;
                            Height = he;
                        }
                        else//否则重新计算最大化和全屏的参数
                        {
                            //重新计算分辨率的参数值，宽度和高度
                            Screen screen = Screen.FromHandle(Handle);
                            Width = screen.Bounds.Width ;
                            Height = screen.Bounds.Height;
                        }
                        SetDefaultPosition();//分辨率改变可能会改变屏幕的宽度，高度，位置
                        SetControlWindowPosition();
                        if (this.Visibility == Visibility.Visible)
                        {
                            //分辨率扰乱了播放窗口的上下层关系，如果简单的重置top属性会黑屏遮盖控制窗口
                            //考虑到触发改变只在用户重设分辨率时，本次播放的播放器层次关系可能会发生错乱
                            //郁闷，所以竟然只能用hide ,show 强制更改窗口的层次关系
                            this.Visibility = Visibility.Hidden;
                            this.Visibility = Visibility.Visible;
                        }
                        if (ControlWin.Visibility == Visibility.Visible)
                        {
                            ControlWin.Visibility = Visibility.Hidden;
                            ControlWin.Visibility = Visibility.Visible;
                        }
                    }
                    break;
                // Zooms the window while video plays, outside full screen and the library view.
                case (int)PublicStaticParams.WMessages.WM_MOUSEWHEEL://鼠标滚轮,调整窗口大小
                    {
                        if (PublicStaticParams.WinSizeStyle != PublicStaticParams.WindowSizeStyle.FullScreen && GetVlcPlaying() && this.VlcVideoGrid.Visibility != System.Windows.Visibility.Collapsed && !this.LibraryGridVisibility)
                        {
                            // The high word of wParam is the signed wheel delta, counted in
                            // notches of 120. Example: one notch forward gives count 1, so the
                            // width grows by 20 and the height by 20 / 1.78, about 11.25, for 16:9
                            // media.
                            int count = ((int)wideParam >> 16) / 120;

                            double howMuch = 20;
                            double haother = howMuch / MediaAspectRatio;

                            double xa = Width + howMuch * count;
                            double ya = Height + haother * count;
                            ResizeWindowSize(ref xa, ref ya);
                            Width = xa;
                            Height = ya;
                        }

                    }
                    break;
                // At the end of a drag the stored sizes go back to the Int32.MaxValue sentinel and
                // corner mode is cleared, so the next drag starts fresh.
                case WM_EXITSIZEMOVE:
                    {
                        LastCX = Int32.MaxValue;
                        LastCY = Int32.MaxValue;
                        IsCorner = false;
                    }
                    break;
                // Keeps the video aspect ratio while the user drags the window border.
                case 0x0046://resize
                    {
                        // No change is made in the library view, without a known aspect ratio, or
                        // when no video plays.
                        if (this.LibraryGridVisibility)
                        {
                            return IntPtr.Zero;
                        }
                        if (MediaAspectRatio <= 0)
                        {
                            return IntPtr.Zero;
                        }
                        if (!GetVlcPlaying())
                        {
                            return IntPtr.Zero;
                        }
                        Win32.WINDOWPOS pos = (Win32.WINDOWPOS)System.Runtime.InteropServices.Marshal.PtrToStructure(longParam, typeof(Win32.WINDOWPOS));
                        if ((pos.cx <= 0) || (pos.cy <= 0))
                        {
                            return IntPtr.Zero;
                        }

                        // Position changes that skip sizing or moving are left as they are.
                        if ((pos.flags & (int)SetWindowPosFlags.SWP_NOSIZE) != 0)
                        {
                            return IntPtr.Zero;
                        }

                        if ((pos.flags & (int)SetWindowPosFlags.SWP_NOMOVE) != 0)
                        {
                            return IntPtr.Zero;
                        }

                        // pos.cx and pos.cy are in pixels, compared here directly with Width and
                        // Height.
                        if (pos.cx == Width && pos.cy == Height)
                        {
                            return IntPtr.Zero;
                        }
                        double width = pos.cx * PublicStaticParams.DpiX;
                        double height = pos.cy * PublicStaticParams.DpiY;
                        // The first message of a drag has no earlier size, so it only goes through
                        // ResizeWindowSize below.
                        if (LastCX != Int32.MaxValue && LastCY != Int32.MaxValue)
                        {
                            // The same raw size as last time gets the last adjusted size back, so
                            // the system never sees the unlocked size again.
                            if (LastCX == pos.cx && LastCY == pos.cy)
                            {
                                pos.cx = LastWidth;
                                pos.cy = LastHeight;
                                Marshal.StructureToPtr(pos, longParam, true);
                                handled = false; //消息返回传递给系统处理
                                break;
                            }
                            // An unchanged width means a top or bottom edge is dragged, so width
                            // follows height. Example: height 450 at ratio 16/9 gives width 800.
                            if (LastCX == pos.cx && IsCorner == false)
                            {
                                width = (height * MediaAspectRatio);//按照当前高度重设宽度
                            }
                            else if (LastCY == pos.cy && IsCorner == false)
                            {
                                height = (width / MediaAspectRatio);//按照当前宽度重设高度
                            }
                            else
                            {
                                // Both sizes changed, so a corner is dragged; IsCorner stays set
                                // until WM_EXITSIZEMOVE. The larger relative size drives the
                                // other. Example: 1000 by 500 is ratio 2 > 1.78, so height becomes
                                // 562.5.
                                IsCorner = true;
                                double tmpAspectRatio = width / height;
                                if (tmpAspectRatio > MediaAspectRatio)//按照宽度重设高度
                                {
                                    height = width / MediaAspectRatio;
                                }
                                else//按照高度重设宽度
                                {
                                    width = height * MediaAspectRatio;
                                }
                            }
                        }
                        // The raw size is stored before adjustment, so the next message can tell
                        // which edge moved.
                        LastCX = pos.cx;
                        LastCY = pos.cy;
                        ResizeWindowSize(ref width, ref height);

                        // The adjusted size goes back to pixels and is written into the caller's
                        // WINDOWPOS; handled stays false, so default processing uses the new size.
                        LastWidth = (int)(width / PublicStaticParams.DpiX);
                        LastHeight = (int)(height / PublicStaticParams.DpiY);
                        pos.cx = LastWidth;
                        pos.cy = LastHeight;
                        Marshal.StructureToPtr(pos, longParam, false);
                    }
                    break;
            }
            // Messages that reach the end return the window handle, with handled left as the cases
            // set it.
            return hwnd;
        }
        #endregion
    }
}
