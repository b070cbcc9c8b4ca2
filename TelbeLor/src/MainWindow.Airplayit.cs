/*
 * Connects an AirPlay receiver object to the main window. InitAirplayit wires each receiver
 * callback to a handler here, and OpenAirplayit starts the server when the configured flag allows
 * it. The handlers then drive VLC video playback, the AirPlay audio display and the screen-mirror
 * window switching. Handlers that touch controls go through Dispatcher.BeginInvoke, so they run
 * later on the window's thread. PublicStaticParams.AirPlayingType gates the audio handlers, and
 * PlayingWindowType and the two timers are shared with the playback code. During AirPlay video,
 * VLC duration, position and state events are forwarded back to the receiver.
 */
using Declarations;
using Declarations.Events;
using LibAirplayWrapper;
using LogHelperNameSpace;
using NewPlaylist;
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows;
using TelbeLor.global;
using Image = System.Windows.Controls.Image;


namespace TelbeLor
{
    /// <summary>
    /// 主界面 airplayit
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Init Airplayit
        /// </summary>
        private void InitAirplayit()
        {
            // Must run before OpenAirplayit, which does not start the server while airPlay is
            // null.
            try
            {
                this.airPlay = new Airplay();
                airPlay.NoBonjourServerHandle = NoBonjourServer;
                this.airPlay.StartAirPlayHandle = StartAirPlay;
                this.airPlay.VideoPlayHandle = VideoPlay;
                this.airPlay.VideoControlHandle = VideoControl;
                this.airPlay.VideoSeekHandle = VideoSeek;
                this.airPlay.AudioPlayHandle = AudioPlay;
                this.airPlay.AudioImageHandle = SetAudioImage;
                this.airPlay.AudioMetadataHandle = AudioMetadata;
                this.airPlay.AudioVolumeChangeHandle = AudioVolumeChange;
                this.airPlay.AudioDestroyHandle = AudioDestroy;
                // These four are added with +=, so they sit alongside any existing subscribers,
                // while the handles above are replaced by plain assignment.
                this.airPlay.AudioPauseHandle += AudioPauseChange;
                this.airPlay.AudioStartHandle += AudioStart;
                this.airPlay.RecordFinishHandle += RecordFinish;
                this.airPlay.ScreenMirrorStartHandle += ScreenMirrorStart;
                // FindDACPServerName receives the sender's service details and shows the trimmed
                // host name in HostLabel.
                DACP dacp = DACP.GetDacp();
                dacp.OnFindDACPServerName += FindDACPServerName;
            }
            catch (Exception ex)
            {
                // Failures are only logged; if the Airplay constructor throws, airPlay stays null
                // and OpenAirplayit will not start the server.
                LogHelper.WriteLog(string.Format("Init airplayit failed, {0}", ex.Message));
            }
        }

        /// <summary>
        /// 打开Airplayer
        /// </summary>
        private void OpenAirplayit()
        {
            try
            {
                //服务开启标识为true,且当前未开启airplay服务器，则开启servce
                if (XmlInstance.AirplayitServiceOpen == true
                    && PublicStaticParams.AirplayitHasOpen == false
                    && this.airPlay != null)
                {
                    // A false result clears both flags, so the service counts as closed and no
                    // later call tries again until the setting is turned back on.
                    if (this.airPlay.StartServer(Dns.GetHostName(), General.GetConfigPath(), 8000) == false)
                    {
                        XmlInstance.AirplayitServiceOpen = false;
                        PublicStaticParams.AirplayitHasOpen = false;
                    }
                    else
                    {
                        PublicStaticParams.AirplayitHasOpen = true;
                        // The save path is set only after a successful start; RecordFinish later
                        // receives the recorded file names.
                        this.airPlay.SetSavePath(XmlInstance.MirrorVideosPath);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("OpenAirplayit failed, {0}", ex.Message));
            }
        }

        /// <summary>
        /// 初始化AirplayiTimer
        /// </summary>
        private void InitAirplayitTimer()
        {
            // The timer is created disabled with a one-second tick. AudioPlay starts it, and
            // AudioStart and AudioPauseChange stop it.
            airplayitTimer = new System.Windows.Threading.DispatcherTimer();
            airplayitTimer.Interval = TimeSpan.FromSeconds(1);
            airplayitTimer.Tick += new EventHandler(airplayitTimer_Tick);
            airplayitTimer.IsEnabled = false;
        }
        
        /// <summary>
        /// 未找到局域网服务器
        /// </summary>
        private void NoBonjourServer()
        {
            // Modal box showing the no-Bonjour message; ShowDialog blocks until it is closed.
            var msgWindow = new MsgDlgWin
            {
                Owner = this,
                Width = 450,
                Height = 180,
                NoBenjoressageGrid =
                {
                    Visibility = System.Windows.Visibility.Visible
                }
            };

            msgWindow.ShowDialog();
        }

        /// <summary>
        /// 播放视频
        /// </summary>
        private void StartAirPlay()
        {
            // The type is set before the dispatch, so the audio handlers that require the audio
            // type start ignoring calls immediately.
            PublicStaticParams.AirPlayingType = PublicStaticParams.AirSenderPlayingType.video;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.ShowWindowFront();
                this.PlayingWindowType = PublicStaticParams.PlayingWindowTypeEnum.Airplay_Video;
                this.InitVlcPlayer();
            }));
        }

        /// <summary>
        /// Airplayit视频播放
        /// </summary>
        private void VideoPlay(string url, double startPosition)
        {
            // InitVlcPlayer runs first so vlcPlayer exists before its events are subscribed. The
            // three handlers report back to airPlay, and VideoControl's stop case removes them.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.InitVlcPlayer();
                vlcPlayer.DurationChanged += new EventHandler<MediaDurationChange>(this.vlcPlayer_DurationChanged);
                vlcPlayer.StateChanged += new EventHandler<MediaStateChange>(vlcPlayer_StateChanged);
                vlcPlayer.m_player.Events.PlayerPositionChanged += new EventHandler<MediaPlayerPositionChanged>(vlcPlayer_PlayerPositionChanged);
                // The sender's start position is narrowed to float and handed to PlayAirplayVideo,
                // which passes it to PlayUrl.
                this.PlayAirplayVideo(url, (float)startPosition);
                Statistics.Instance.AirPlay(AirPlayType.video);
            }));
        }

        /// <summary>
        /// Airplayit视频控制
        /// </summary>
        private void VideoControl(VideoControlCMD cmd)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (cmd)
                {
                    case VideoControlCMD.pause:
                        // Pause works as a toggle, so it is called only when the state matches; a
                        // repeated pause or play therefore leaves the player unchanged.
                        if (this.vlcPlayer.PlayingState == MediaState.Playing)
                        {
                            this.Pause();
                        }
                        break;

                    case VideoControlCMD.play:
                        if (this.vlcPlayer.PlayingState == MediaState.Paused)
                        {
                            this.Pause();
                        }
                        break;

                    case VideoControlCMD.stop:

                        // Playback is stopped only while AirPlay video owns the window, so a stop
                        // from the sender does not end other playback.
                        if (PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Airplay_Video)
                        {
                            Stop();
                        }

                        //Tell vlc player airplay stop
                        vlcPlayer.DurationChanged -= new EventHandler<MediaDurationChange>(this.vlcPlayer_DurationChanged);
                        vlcPlayer.m_player.Events.PlayerPositionChanged -= new EventHandler<MediaPlayerPositionChanged>(vlcPlayer_PlayerPositionChanged);
                        vlcPlayer.StateChanged -= new EventHandler<MediaStateChange>(vlcPlayer_StateChanged);
                        break;

                    default:
                        break;
                }
            }));
        }

        /// <summary>
        /// Airplayit视频seek
        /// </summary>
        private void VideoSeek(double position)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A seek happens only if VLC reports the media seekable and the position is finite
                // and not NaN. The position is then passed to SetPosition as a float.
                if (vlcPlayer.m_player.IsSeekable)
                {
                    if (!double.IsInfinity(position))
                    {
                        if (!double.IsNaN(position))
                        {
                            this.vlcPlayer.SetPosition((float)(position));
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// AirPlay音频开始
        /// </summary>
        private void AudioStart()
        {
            // audioSenderTimer is enabled only when no AirPlay type was set yet. While it runs,
            // SetAudioImage and AudioMetadata skip their direct refresh.
            if (PublicStaticParams.AirPlayingType == PublicStaticParams.AirSenderPlayingType.Unknown)
            {
                this.audioSenderTimer.IsEnabled = true;
            }
            // The audio type lets AudioPlay, SetAudioImage and AudioMetadata act.
            PublicStaticParams.AirPlayingType = PublicStaticParams.AirSenderPlayingType.audio;
            // The one-second timer stays stopped until AudioPlay starts it again.
            airplayitTimer.Stop();

            Statistics.Instance.AirPlay(AirPlayType.audio);
        }

        /// <summary>
        /// 屏幕共享
        /// </summary>
        private void ScreenMirrorStart(int state)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A state of 1 hides the main window. Any other value shows it again through the
                // owning PlayerWindow.
                switch (state)
                {
                    //开启
                    case 1:
                        {
                            this.HideMainWindow();
                            break;
                        }
                    //关闭
                    default:
                        {
                            var parentWindow = this.Owner as PlayerWindow;
                            parentWindow.ShowMainWindow();
                            break;
                        }
                }
            }));
        }

        /// <summary>
        /// 屏幕共享完成
        /// </summary>
        private void RecordFinish(string fileName)
        {
            // The main window is restored first. The recording is then registered as a video with
            // source "mirror" in the playlist manager and in the user media list.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var parentWindow = this.Owner as PlayerWindow;
                parentWindow.ShowMainWindow();
                var mediaFile = new MediaFileInfo();
                mediaFile.Path = fileName;
                mediaFile.Url = "";
                mediaFile.JsonInfo = "";
                mediaFile.FormatID = "";
                mediaFile.Source = "mirror";
                mediaFile.Type = MediaFileType.VIDEO;
                PlaylistManager.GetInstance().AddMediaFile(mediaFile, null);
                this.SetUserMediafileList(mediaFile);

            }));

        }

        /// <summary>
        /// Airplayit音频播放
        /// </summary>
        private void AudioPlay(int start, int end)
        {
            // Ignored unless AudioStart has set the type to audio.
            if (PublicStaticParams.AirPlayingType != PublicStaticParams.AirSenderPlayingType.audio)
            {
                return;
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A range with start after end is dropped; for example, start 10 and end 5 does
                // nothing.
                if (start > end)
                {
                    return;
                }

                //关闭当前播放
                if (this.PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.AirSender)
                {
                    this.AirSenderClose();
                }
                else if (this.GetVlcPlaying())
                {
                    Stop();
                }

                //设置ui
                this.airplayitTimer.Start();
                this.PlayingWindowType = PublicStaticParams.PlayingWindowTypeEnum.Airplay_Audio;

                //Show main window
                this.ShowWindowFront();

                //设置窗口大小
                if (PublicStaticParams.WinSizeStyle != PublicStaticParams.WindowSizeStyle.FullScreen)
                {
                    // The window is resized to its default only when it is not full screen.
                    this.SetDefaultWindowSize();
                }
            }
            ));

        }

        /// <summary>
        /// Airplayit音频暂停
        /// </summary>
        private void AudioPauseChange()
        {
            // Only the timer is stopped; the window type and the audio display stay as they are.
            this.airplayitTimer.Stop();
        }

        /// <summary>
        /// Airplayit音乐图片
        /// </summary>
        private void SetAudioImage(System.Drawing.Image image)
        {
            if (PublicStaticParams.AirPlayingType != PublicStaticParams.AirSenderPlayingType.audio)
            {
                return;
            }

            // The cover is stored either way. It is pushed to the UI directly only while
            // audioSenderTimer is disabled.
            this.AudioImageSource = image;
            if (!this.audioSenderTimer.IsEnabled)
            {
                this.RefreshAirplayAudioInfo();
            }
        }

        /// <summary>
        /// DACP搜寻服务器后返回值
        /// </summary>
        private void FindDACPServerName(DacpService service)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The domain and the one character before it are cut from the host name; for
                // example, "box.local" with domain "local" gives index 4 and "box".
                string hostname = service.hostName;
                if (!string.IsNullOrWhiteSpace(hostname))
                {
                    int index = hostname.IndexOf(service.domain);
                    if (index >= 0)
                    {
                        hostname = hostname.Substring(0, index - 1);
                    }
                }
                // An empty or whitespace host name is shown unchanged.
                this.HostLabel.Text = hostname;
            }));
        }

        /// <summary>
        /// Airplayit音频信息
        /// </summary>
        private void AudioMetadata(MP3TAG mp3tag)
        {
            if (PublicStaticParams.AirPlayingType != PublicStaticParams.AirSenderPlayingType.audio)
            {
                return;
            }

            // For example, artist "A" and title "B" give "A -- B". As with the cover, the refresh
            // is skipped while audioSenderTimer runs.
            this.AudioTitleInfo = string.Format("{0} -- {1}", mp3tag.artist, mp3tag.title);
            if (!this.audioSenderTimer.IsEnabled)
            {
                this.RefreshAirplayAudioInfo();
            }
        }

        /// <summary>
        /// Airplayit音量控制
        /// </summary>
        private void AudioVolumeChange(float volume)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The slider range is multiplied by the volume; for example, a range of 0 to 100
                // and a volume of 0.5 gives 50.
                this.ControlWin.airplayitvolumeSlider.Value = (this.ControlWin.airplayitvolumeSlider.Maximum - this.ControlWin.airplayitvolumeSlider.Minimum) * volume;
            }));
        }

        /// <summary>
        /// 音频停止播放
        /// </summary>
        private void AudioDestroy()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The timer, cover and title are cleared, and the default image and the "Music"
                // label are restored.
                this.audioSenderTimer.IsEnabled = false;
                this.AudioImageSource = null;
                this.AudioTitleInfo = string.Empty;
                DefaultAudioImage.Visibility = Visibility.Visible;
                AudioImage.Visibility = Visibility.Collapsed;
                AudioImage.Source = null;
                AirplayitMusicTitle.Text = "Music";

                //返回默认界面
                if (PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Airplay_Audio)
                {
                    // The window falls back to Default only if AirPlay audio still owns it, so
                    // other playback is left alone.
                    PlayingWindowType = PublicStaticParams.PlayingWindowTypeEnum.Default;
                }
            }));
        }

        #region VLC通知
        /// <summary>
        /// 播放时间通知
        /// </summary>
        private void vlcPlayer_PlayerPositionChanged(object sender, MediaPlayerPositionChanged e)
        {
            // Reports VLC's current position to airPlay while AirPlay video is subscribed.
            this.airPlay.SetVideoProgress(e.NewPosition);
        }

        /// <summary>
        /// 播放时长通知
        /// </summary>
        private void vlcPlayer_DurationChanged(object sender, MediaDurationChange e)
        {
            // Reports the media duration to airPlay once VLC knows it.
            this.airPlay.SetVideoDuration(e.NewDuration);
        }

        /// <summary>
        /// 播放状态变化通知
        /// </summary>
        private void vlcPlayer_StateChanged(object sender, MediaStateChange e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Buffering sends "loading", Playing sends "playing" and Paused sends "paused".
                // Stopped, Ended and Error all send "stopped". NothingSpecial and Opening send
                // nothing.
                switch (e.NewState)
                {
                    case MediaState.Buffering:
                        this.airPlay.SendEvent("loading");
                        break;

                    case MediaState.Playing:
                        this.airPlay.SendEvent("playing");
                        break;

                    case MediaState.Paused:
                        this.airPlay.SendEvent("paused");
                        break;

                    case MediaState.Stopped:
                        this.airPlay.SendEvent("stopped");
                        break;

                    case MediaState.Ended:
                        this.airPlay.SendEvent("stopped");
                        break;

                    case MediaState.Error:
                        this.airPlay.SendEvent("stopped");
                        break;

                    case MediaState.NothingSpecial:
                    case MediaState.Opening:
                        break;
                }
            }));
        }
        #endregion

        /// <summary>
        /// Airplayiti音频播放上一曲
        /// </summary>
        private void vlcPlayer_AudioPreviousBtnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Despite the handler's name, this sends the DACP previous-item command to the AirPlay
            // sender through airPlay rather than acting on VLC.
            this.airPlay.SendAudioCmd(DacpCmd.previtem);
        }
    }
}
