/*
 * Plays local files, DVDs and AirPlay video URLs in the main window's VLC player and moves through
 * the current playlist. Open registers an unknown path with the playlist manager and dispatches
 * Play. Play shows dialogs for missing files, routes AirSender files during a sender session, ends
 * any AirPlay session, sets the window type and UI, and then starts VLC. PlayNext, PlayPrev and
 * LoopPlay walk PublicStaticParams.GlobalPlayingPlayList from SelectedMediaFileInfo. Pause picks
 * AirSender or VLC, while Stop posts a window message. PlayingWindowType and the global playing
 * path and audio flags are shared with the AirPlay handlers.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Interop;
using Declarations;
using Implementation;
using NewPlaylist;
using TelbeLor.global;
using TelbeLor.youtube;

namespace TelbeLor
{
    /// <summary>
    /// 主界面 -播放
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// 播放外部文件
        /// </summary>
        private void PlayParaFile()
        {
            // Without a path from outside, nothing is opened.
            if (string.IsNullOrWhiteSpace(ParaFilePath))
            {
                return;
            }

            //等待数据库初始化完成
            Thread tmpThread = new Thread(() =>
            {
                // A separate thread waits until PlaylistInitFinish is true, so Open does not use
                // the playlist manager before it is ready.
                do
                {
                } while (PlaylistInitFinish != true);

                this.Open(ParaFilePath);
            });
            tmpThread.Start();
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        public void Open(string path)
        {
            try
            {
                // A missing path returns quietly here, before any dialog.
                if (!File.Exists(path))
                {
                    return;
                }

                //Open media file
                MediaFileInfo openFile = PlaylistManager.FindMediaFile(path, true);
                // An unknown path gets a new entry with source "local". Its type is chosen by the
                // file checks: video first, then audio, otherwise BOTH.
                if (openFile == null)
                {
                    openFile = new MediaFileInfo();
                    openFile.Path = path;
                    openFile.Url = "";
                    openFile.JsonInfo = "";
                    openFile.FormatID = "";
                    openFile.Source = "local";
                    if (PublicStaticParams.CheckVideoFile(path) == true)
                    {
                        openFile.Type = MediaFileType.VIDEO;
                    }
                    else if (PublicStaticParams.CheckAudioFile(path) == true)
                    {
                        openFile.Type = MediaFileType.AUDIO;
                    }
                    else
                    {
                        openFile.Type = MediaFileType.BOTH;
                    }

                    PlaylistManager.GetInstance().AddMediaFile(openFile,null);
                }

                // The selection is set before Play is dispatched, so PlayNext and PlayPrev
                // continue from this file.
                this.SelectedMediaFileInfo = openFile;

                //Play
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowWindowFront();
                    this.Play(path);
                    PlayMediaFromList = false;
                }));
            }
            catch (Exception ex)
            {
                LogHelperNameSpace.LogHelper.WriteLog(string.Format("Open file {0} failed, {1}", path, ex.Message));
            }
        }

        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="path">要播放文件的路径</param>
        /// <param name="position">要播放的位置</param>
        public void Play(string path, float position = 0f)
        {
            try
            {
                // InitVlcPlayer runs even when the file turns out to be missing.
                this.InitVlcPlayer();
                if (!File.Exists(path))
                {
                    // A missing downloaded YouTube file outside the audio list gets a dialog
                    // offering to clean up or to download again.
                    if (this.PlayListItemType == PublicStaticParams.PlayListItemTypeEnum.YouTube && !this.IsYoutubeAudioList)
                    {
                        var notFindFileWindow = new MsgDlgWin
                        {
                            Owner = this,
                            Width = 500,
                            Height = 200,
                        };

                        notFindFileWindow.NotFindDownFileGrid.Visibility = System.Windows.Visibility.Visible;
                        notFindFileWindow.ShowDialog();
                        // Cleaning up runs playlistManager.Cleanup and clears both the video and
                        // the music selections.
                        if (notFindFileWindow.DlgResult == MsgDlgWin.DialogResultEnum.ClearUp)
                        {
                            this.playlistManager.Cleanup();
                            this.ItemWrap.SelectedChildren.Clear();
                            this.MusicGrid.SelectedChildren.Clear();
                        }
                        else if (notFindFileWindow.DlgResult == MsgDlgWin.DialogResultEnum.DownloadAgain)
                        {
                            #region 再次下载此视频

                            // Downloading again works only for exactly one selected item in the
                            // visible video grid. Its Url goes into UrlText and the analyse
                            // handler runs, which does not read its sender or event arguments.
                            if (this.ItemWrap.Visibility == System.Windows.Visibility.Visible && this.ItemWrap.SelectedChildren.Count == 1)
                            {
                                this.UrlText.Text = this.ItemWrap.SelectedChildren[0].Url;
                                this.AnalyzeBtn_Click(null, null);
                            }

                            this.playlistView.SetYouTubeSelectedItem();

                            #endregion
                        }
                    }
                    else
                    {
                        // Other missing files offer either cleanup or removing the selected
                        // playlist entry.
                        var notFindFileWindow = new MsgDlgWin
                        {
                            Owner = this,
                            Width = 500,
                            Height = 200,
                        };

                        notFindFileWindow.NotFindLocalFileGrid.Visibility = System.Windows.Visibility.Visible;
                        notFindFileWindow.ShowDialog();
                        if (notFindFileWindow.DlgResult == MsgDlgWin.DialogResultEnum.ClearUp)
                        {
                            this.playlistManager.Cleanup();
                            this.ItemWrap.SelectedChildren.Clear();
                            this.MusicGrid.SelectedChildren.Clear();
                        }
                        else if (notFindFileWindow.DlgResult == MsgDlgWin.DialogResultEnum.RemoveIt)
                        {
                            this.RemovePlaylistItem(this.SelectedPlaylist);
                        }
                    }

                    return;
                }

                //正在接收AirSender内容且播放类型不是AirSender,不播放
                if (this.IsSenderPlayer == true)
                {
                    if (PublicStaticParams.CheckAirSenderFile(path))
                    {
                        this.AirSenderPlay(path, 0);
                        return;
                    }
                    else
                    {
                        this.AirSenderStop();
                        if (this.GetVlcPlaying() == true)
                        {
                            this.Stop();
                        }
                        PlayingWindowType = PublicStaticParams.PlayingWindowTypeEnum.Default;
                        if (!this.LibraryGridVisibility)
                        {
                            this.ShowWindowFront();
                            // The extension is shown without its dot and lowercased; for example,
                            // "clip.MKV" gives "mkv".
                            var msgWindow = new MsgDlgWin
                            {
                                Owner = this,
                                NotSupportAirplayitMessageGrid =
                                {
                                    Visibility = System.Windows.Visibility.Visible
                                },
                                AirInfoText =
                                {
                                    Text =
                                        string.Format(
                                            PublicStaticParams.FindSourceValue("MessageBox_Value15_Text"),
                                            Path.GetExtension(path).Replace(".", String.Empty).Trim().ToLower())
                                }
                            };
                            msgWindow.ShowDialog();
                        }
                        return;
                    }
                }
                else
                {

                    #region 处理AirSender结束播放

                    // Before local playback, AirPlay audio gets a DACP pause, and AirPlay video
                    // reports "stopped" and has CloseRaop called.
                    if (this.PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Airplay_Audio)
                    {
                        this.airPlay.SendAudioCmd(LibAirplayWrapper.DacpCmd.pause);
                    }
                    else if (PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Airplay_Video)
                    {
                        airPlay.SendEvent("stopped");
                        airPlay.CloseRaop();
                    }

                    #endregion

                    // The audio check is stored globally. Audio switches to Local_Audio, fills the
                    // audio info and resizes unless full screen; anything else becomes
                    // Local_Video.
                    PublicStaticParams.GlobalPlayingAudio = PublicStaticParams.CheckAudioFile(path);
                    //是否音频文件
                    if (PublicStaticParams.GlobalPlayingAudio)
                    {
                        this.PlayingWindowType = PublicStaticParams.PlayingWindowTypeEnum.Local_Audio;
                        //Change ui
                        this.SetLocalAudioInfo(path);
                        if (PublicStaticParams.WinSizeStyle != PublicStaticParams.WindowSizeStyle.FullScreen)
                        {
                            this.SetDefaultWindowSize();
                        }
                    }
                    else
                    {
                        this.PlayingWindowType = PublicStaticParams.PlayingWindowTypeEnum.Local_Video;
                        //切换显示UI
                        //正在播放播放Apple裸流,返回MainWindow
                        if (this.NeedChangeToDefaultUI)
                        {
                            // ShowDefaultUI runs only while NeedChangeToDefaultUI is true;
                            // LoopPlay clears it around its Play calls.
                            this.ShowDefaultUI();
                        }
                    }

                    //set vlc ratote to default
                    if (PublicStaticParams.VlcRotateType != PublicStaticParams.RotateType.Default)
                    {
                        // Rotation is reset only when it is not already default, and the type is
                        // changed before Rotate is called.
                        PublicStaticParams.VlcRotateType = PublicStaticParams.RotateType.Default;
                        this.vlcPlayer.Rotate();
                    }

                    //Play with vlc
                    vlcPlayer.SetVolume((int)this.ControlWin.volumeSlider.Value);
                    vlcPlayer.m_player.Adjust.Enabled = false;
                    vlcPlayer.Play(path, position);
                    // The global path is recorded after VLC is asked to play the file.
                    PublicStaticParams.GlobalPlayingFilePath = path;

                    // Statistics count the file as audio or video by the same audio-file check.
                    if (PublicStaticParams.CheckAudioFile(path))
                    {
                        Statistics.Instance.Play(PlayType.audio);
                    }
                    else
                    {
                        Statistics.Instance.Play(PlayType.video);
                    }

                    // The UI playing state is refreshed last, after the window type and path are
                    // set.
                    this.RefreshPlayingState();
                }
            }
            catch (Exception ex)
            {
                LogHelperNameSpace.LogHelper.WriteLog(string.Format("Error in function Play, {0}", ex.Message));
            }
        }

        public void PlayAirplayVideo(string path, float Position = 0)
        {
            // StopByUser is cleared, and AirSender playback is stopped or AirPlay audio is paused
            // before the URL plays.
            StopByUser = false;
            //AirSender
            if (this.PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.AirSender)
            {
                this.AirSenderStop();
            }
            else if (this.PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Airplay_Audio)
            {
                //airplay声音
                airPlay.SendAudioCmd(LibAirplayWrapper.DacpCmd.pause);
            }

            //Show mainwindow
            ShowWindowFront();
            // The URL starts at the position the sender gave.
            vlcPlayer.PlayUrl(path, Position);
            // The window type is set after PlayUrl; StartAirPlay sets the same type as well.
            PlayingWindowType = PublicStaticParams.PlayingWindowTypeEnum.Airplay_Video;
        }

        public void PlayDvd(string dvd)
        {
            InitVlcPlayer();
            // During a sender session a DVD is refused: the sender is stopped and a DVD-specific
            // message is shown unless the library grid is visible.
            if (this.IsSenderPlayer)
            {
                this.AirSenderStop();
                if (!this.LibraryGridVisibility)
                {
                    this.ShowWindowFront();
                    var msgWindow = new MsgDlgWin
                    {
                        Owner = this,
                        IsDvd = true,
                        NotSupportAirplayitMessageGrid =
                        {
                            Visibility = System.Windows.Visibility.Visible
                        },
                        AirInfoText =
                        {
                            Text = PublicStaticParams.FindSourceValue("MessageBox_Value16_Text")
                        },
                        CntButton =
                        {
                            Content = PublicStaticParams.FindSourceValue("MessageBox_Value17_Text")
                        }
                    };

                    msgWindow.ShowDialog();
                }
            }
            else
            {
                //dvd
                this.PlayingWindowType = PublicStaticParams.PlayingWindowTypeEnum.DvD;
                // The DVD path plays from position 0 and becomes the global playing path.
                vlcPlayer.Play(dvd, 0f);

                PublicStaticParams.GlobalPlayingFilePath = dvd;

                //切换显示UI
                //正在播放播放Apple裸流,返回MainWindow
                if (this.NeedChangeToDefaultUI)
                {
                    this.ShowDefaultUI();
                }
            }
        }

        /// <summary>
        /// 播放下一曲
        /// </summary>
        public void PlayNext()
        {
            // Nothing happens without a current playlist or selection, or at the end of the list.
            if (PublicStaticParams.GlobalPlayingPlayList == null
                || this.SelectedMediaFileInfo == null)
            {
                return;
            }

            var next = PublicStaticParams.GlobalPlayingPlayList.GetNext(this.SelectedMediaFileInfo);
            if (next == null)
            {
                return;
            }

            if (next != null)
            {
                // The selection moves even when the file is missing. The call then recurses, so
                // with A selected and B missing, B is skipped and C plays.
                this.SelectedMediaFileInfo = next;
                if (File.Exists(next.Path))
                {
                    this.Play(next.Path);
                }
                else
                {
                    this.PlayNext();
                }
            }
        }

        /// <summary>
        /// 播放上一曲
        /// </summary>
        public void PlayPrev()
        {
            if (PublicStaticParams.GlobalPlayingPlayList == null
                || this.SelectedMediaFileInfo == null)
            {
                return;
            }

            // Mirrors PlayNext: missing files are skipped backwards by recursion, and the
            // selection moves with each step.
            var prev = PublicStaticParams.GlobalPlayingPlayList.GetPrev(this.SelectedMediaFileInfo);
            if (prev != null)
            {
                this.SelectedMediaFileInfo = prev;
                if (File.Exists(prev.Path))
                {
                    this.Play(prev.Path);
                }
                else
                {
                    this.PlayPrev();
                }
            }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            // AirSender takes precedence when it is playing; otherwise VLC's Pause is used if the
            // player exists.
            if (this.GetAirSenderPlaying())
            {
                m_sender.Pause();
            }
            else if (this.vlcPlayer != null)
            {
                this.vlcPlayer.Pause();
            }
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        public void Stop()
        {
            // PostMessage posts message code 1570 to this window's handle and returns without
            // waiting, so playback stops only when that message is handled.
            Win32.PostMessage(new WindowInteropHelper(this).Handle, 1570, 0, IntPtr.Zero);
        }

        /// <summary>
        /// 循环播放
        /// </summary>
        public void LoopPlay()
        {
            // The flag is off during the Play calls below so Play does not call ShowDefaultUI, and
            // it is set back to true at the end.
            this.NeedChangeToDefaultUI = false;
            switch (PublicStaticParams.PlaylistModeType)
            {
                //随机播放
                case PublicStaticParams.EnumLoopType.Random:
                    if (PublicStaticParams.GlobalPlayingPlayList != null)
                    {
                        long tick = DateTime.Now.Ticks;
                        // The seed combines the low and high 32 bits of the tick count with OR.
                        Random ran = new Random((int)(tick & 0xffffffffL) | (int)(tick >> 32));
                        // The index lies in [0, Count); for example, Count 5 gives 0 to 4, and the
                        // chosen file plays even if it is the current one.
                        int random = ran.Next(0, PublicStaticParams.GlobalPlayingPlayList.Count);

                        this.SelectedMediaFileInfo = PublicStaticParams.GlobalPlayingPlayList.MediaFiles[random].mediaFile;
                        this.Play(this.SelectedMediaFileInfo.Path);
                    }

                    break;

                //顺序播放和列表循环
                case PublicStaticParams.EnumLoopType.Order:
                    if (PublicStaticParams.GlobalPlayingPlayList != null && this.SelectedMediaFileInfo != null)
                    {
                        MediaFileInfo next = null;

                        //如果是最后一个元素，播放第一个
                        if (this.SelectedMediaFileInfo ==
                            PublicStaticParams.GlobalPlayingPlayList.MediaFiles[PublicStaticParams.GlobalPlayingPlayList.Count - 1].mediaFile)
                        {
                            next = PublicStaticParams.GlobalPlayingPlayList.MediaFiles[0].mediaFile;
                        }
                        else
                        {
                            next = PublicStaticParams.GlobalPlayingPlayList.GetNext(this.SelectedMediaFileInfo);
                        }

                        // A null next item, or a missing list or selection below, stops playback.
                        if (next == null)
                        {
                            this.Stop();
                        }
                        else
                        {
                            this.SelectedMediaFileInfo = next;
                            this.Play(this.SelectedMediaFileInfo.Path);
                        }
                    }
                    else
                    {
                        this.Stop();
                    }

                    break;

                //单曲循环
                case PublicStaticParams.EnumLoopType.Single:
                    if (this.SelectedMediaFileInfo != null)
                    {
                        // Single mode replays the selected file from the start.
                        this.Play(this.SelectedMediaFileInfo.Path);
                    }

                    break;
            }

            this.NeedChangeToDefaultUI = true;
        }

        /// <summary>
        /// Previous program.
        /// </summary>
        public void PreviousButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.PlayPrev();
        }

        /// <summary>
        /// Next program.
        /// </summary>
        public void NextButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.PlayNext();
        }

        /// <summary>
        /// Play or Pause the program.
        /// </summary>
        public void PlayButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //当前正在播放，则暂停
            if (this.IsSenderPlayer && this.GetAirSenderPlaying() == true)
            {
                this.Pause();
                return;
            }

            // A playing AirSender is paused first, then a playing VLC. With nothing playing, a
            // file dialog opens and the chosen file goes through Open.
            if (this.GetVlcPlaying() == true)
            {
                this.Pause();
                return;
            }

            System.Windows.Forms.OpenFileDialog openFile = GeneralDialog.NewOpenMediaFileOpenDialog();
            if (openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //打开文件
                this.Open(openFile.FileName);
            }
        }

    }
}
