/*
 * Holds the main window's button, menu and drop handlers, plus the shutdown helpers that
 * Window_Closed calls. The control window's buttons are wired to handlers here, so both windows
 * share one set of playback actions. Tab handlers swap between the player view and the library
 * grid, and LibraryGridVisibility records which one is showing. Open and add actions store the
 * last used folders in XmlInstance. Playlist changes go through playlistManager and
 * RemovePlaylistItem.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Declarations;
using MediaState = Declarations.MediaState;
using NewPlaylist;
using LibAirplayWrapper;


namespace TelbeLor
{
    public partial class MainWindow
    {
        /// <summary>
        /// Builds the control window once and routes its buttons to this window's handlers. A
        /// second call returns without adding duplicate subscriptions.
        /// </summary>
        private void CreateControlWindow()
        {
            if (ControlWin != null)
                return;
            
            ControlWin = new ControlWindow();
            ControlWin.NextButton.Click += new RoutedEventHandler(NextButton_Click);
            ControlWin.PreviousButton.Click +=new RoutedEventHandler(PreviousButton_Click);
            ControlWin.PlayButton.Click += new RoutedEventHandler(PlayButton_Click);
            
            ControlWin.ProgressBarValueChanged +=
                new ControlWindow.ProgressBarValueChangedEvent(ProgressBarValueChanged);

            ControlWin.computerMenu.Click += new RoutedEventHandler(AirSender_MenuClick);
            ControlWin.AirplayMusicStopButton .Click += new RoutedEventHandler(VlcAirplayStop_Click);
            ControlWin.AirplayMusicPreviousButton.Click += new RoutedEventHandler(vlcPlayer_AudioPreviousBtnClick);
            ControlWin.AirplayMusicNextButton.Click += new RoutedEventHandler(vlcPlayer_AudioNextBtnClick);
            ControlWin.airplayitVolumeMuteBtn.Click += new RoutedEventHandler(airplayitVolumeMuteBtn_Click);
            ControlWin.airplayitvolumeBtn.Click += new RoutedEventHandler(airplayitvolumeBtn_Click);
            ControlWin.AirplayitButton.Click += (x, y) =>
            {
                // Each menu here gets the application's first merged resource dictionary before
                // IsOpen is set, so it opens with those resources.
                ControlWin.AirSenderMenu.Resources = Application.Current.Resources.MergedDictionaries[0];
                ControlWin.AirSenderMenu.IsOpen = true;
            };
        }

        /// <summary>
        /// Stops the thread of every DownloadItem in DownloadPanel and skips other kinds of
        /// children. Exceptions are swallowed so shutdown can carry on.
        /// </summary>
        public void StopAllDownload()
        {
            try
            {
                foreach (UIElement element in DownloadPanel.Children)
                {
                    style.DownloadItem item = element as style.DownloadItem;
                    if (item != null)
                    {
                        if (item.DownloadThread != null)
                            item.DownloadThread.StopThread();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Asks each entry in ConvertingMusicList to stop. Any exception ends the loop silently.
        /// </summary>
        public void StopConvertThread()
        {
            try
            {
                foreach (ConvertMusic m in PublicStaticParams.ConvertingMusicList)
                {
                    m.StopThread();
                }
            }
            catch { }
        }

        /// <summary>
        /// Stops timers, the AirPlay sender, remote audio and the upgrade thread inside a single
        /// try. A failure in one step skips the steps after it.
        /// </summary>
        public void StopAllThread()
        {
            try
            {
                if (opacityTimer != null)
                    opacityTimer.IsEnabled = false;

                if (mouseMoveTimer != null)
                    mouseMoveTimer.IsEnabled = false;

                AirSenderStop();
                AirSenderClose();

                if (airPlay != null)
                    airPlay.SendAudioCmd(DacpCmd.PauseCmd);

                if (UpgradeTd != null)
                    UpgradeTd.Stop();
            }
            catch { }
        }

        private void CloseOthersWindows()
        {
            try
            {
                // Only a window that is still loaded is closed.
                if (DownloadWindow != null && DownloadWindow.IsLoaded)
                    DownloadWindow.Close();
            }
            catch
            { }
        }

        /// <summary>
        /// Undoes HideMainWindow by making this window and its owner visible and putting the owner
        /// back in the taskbar. Then it restores and activates the native window.
        /// </summary>
        private void ShowWindowFront()
        {
            try
            {
                
                this.Visibility = Visibility.Visible;

                if (Owner != null)
                {
                    Owner.Visibility = Visibility.Visible;
                    Owner.ShowInTaskbar = true;
                }

                IntPtr intPtr;
                intPtr = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                // A zero handle means no native window exists yet, so the Win32 calls and the
                // ControlWin reattach are skipped.
                if (intPtr != IntPtr.Zero)
                {
                    global.Win32.ShowWindow(intPtr, (int)global.Win32.EnumShowStyle.SW_RESTORE);
                    global.Win32.SwitchToThisWindow(intPtr, true);

                    // Reattaches ControlWin only if it has lost its owner, then realigns it.
                    if (ControlWin != null && ControlWin.Owner == null)
                    {
                        ControlWin.Owner = this;
                        ControlWin.RefreshOwnerLeftAndTop();
                    }
                }
            }
            catch
            { }
        }

        #region Button Click Event
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            RightGrid.Background = (SolidColorBrush)(this.FindResource("Title_Right_On"));
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            RightGrid.Background = Brushes.Transparent;
        }

        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void MaxBtn_Click(object sender, RoutedEventArgs e)
        {
            FullScreen();
        }

        /// <summary>
        /// With the minimize-to-tray setting, the window is only hidden. Otherwise playing audio is
        /// muted and the owner is closed, and WPF closes owned windows along with their owner,
        /// which leads on to Window_Closed.
        /// </summary>
        public void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (XmlInstance.TrayType == SettingConfigXml.PlayerTrayEnum.MinimizeToTray)
            {
                HideMainWindow();
            }
            else
            {
                if (GetVlcPlaying())
                    vlcPlayer.SetVolume(0);

                Owner.Close();
            }
            
        }

        /// <summary>
        /// Stops whichever playback is active, VLC or the AirPlay sender, before hiding the control
        /// window, this window and the owner. ShowWindowFront brings them back.
        /// </summary>
        private void HideMainWindow()
        {
            if (GetVlcPlaying())
            {
                Stop();
            }
            else if (IsSenderPlayer)
            {
                AirSenderStop();
                PlayingWindowType = PublicStaticParams.PlayingWindowTypeEnum.Default;
            }

           
            ControlWin.Visibility = System.Windows.Visibility.Collapsed;
            this.Visibility = System.Windows.Visibility.Collapsed;
            Owner.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void AirplayerBtn_Click(object sender, RoutedEventArgs e)
        {
            AirSenderMenu.Resources = Application.Current.Resources.MergedDictionaries[0];
            AirSenderMenu.IsOpen = true;
        }

        /// <summary>
        /// Marks the stop as user-initiated before stopping the sender, then returns the playing
        /// view type to Default.
        /// </summary>
        private void AirSenderClostBtn_Click(object sender, RoutedEventArgs e)
        {
            StopByUser = true;
            AirSenderStop();
            PlayingWindowType = PublicStaticParams.PlayingWindowTypeEnum.Default;
        }

        /// <summary>
        /// Clicking the tab that is already showing does nothing. ShowDefaultUI brings the player
        /// view back.
        /// </summary>
        private void PlayerTab_Click(object sender, RoutedEventArgs e)
        {
            if (LibraryGridVisibility == false)
                return;
            
            ShowDefaultUI();
            LibraryGridVisibility = false;
        }

        /// <summary>
        /// Shows the library: it brings the grid forward, swaps the tab button styles, hides the
        /// player-only panels and fades the grid in from opacity 0 to 1 over 100 ms.
        /// </summary>
        private void LibraryTab_Click(object sender, RoutedEventArgs e)
        {
            if (LibraryGridVisibility == true)
                return;
            
            BringToFront(LibraryGrid);
            LibraryGridVisibility = true;
            PlayerBtn.Style = (Style)this.FindResource("Library_Button_Style");
            LibraryBtn.Style = (Style)this.FindResource("Threater_Button_Down_Style");
            ControlWin.Visibility = System.Windows.Visibility.Collapsed;
            TrackPanel.Visibility = System.Windows.Visibility.Collapsed;
            VideoStackPanel.Visibility = System.Windows.Visibility.Collapsed;

            System.Windows.Media.Animation.DoubleAnimation db = new System.Windows.Media.Animation.DoubleAnimation(
                0, 1, new Duration(TimeSpan.FromMilliseconds(100)));
            LibraryGrid.BeginAnimation(UIElement.OpacityProperty, db);

            // A statistics failure must not stop the tab switch, so it is ignored.
            try
            {
                Statistics.Instance.LibraryClicked();
            }
            catch { }

            // On the very first library visit with no playlist selected, the default playlist is
            // chosen. YoutubeBtn_Click clears this flag so it can keep its own choice.
            if (PublicStaticParams.IsFirstTimeLibraryClick)
            {
                PublicStaticParams.IsFirstTimeLibraryClick = false;

                if (SelectedPlaylist == null)
                    playlistView.SetDefaultPlaylist();
            }
        }

        private void ChaptersBtn_Click(object sender, RoutedEventArgs e)
        {
            // Menus open only when they have entries. An empty chapter, audio or subtitle list
            // leaves the click with no effect.
            if (ChaptersMenu.Items.Count > 0)
            {
                ChaptersMenu.Resources = Application.Current.Resources.MergedDictionaries[0];
                ChaptersMenu.IsOpen = true;
            }
        }

        private void AudioBtn_Click(object sender, RoutedEventArgs e)
        {
            if (AudioMenu.Items.Count > 0)
            {
                AudioMenu.Resources = Application.Current.Resources.MergedDictionaries[0];
                AudioMenu.IsOpen = true;
            }
        }

        private void SubtitleBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SubtitleMenu.Items.Count > 0)
            {
                SubtitleMenu.Resources = Application.Current.Resources.MergedDictionaries[0];
                SubtitleMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Adds files to the selected user playlist. It first finds the view item for that playlist
        /// and gives up if there is none.
        /// </summary>
        private void AddFileBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedPlaylist == null)
                return;
            
            style.ViewItem item = null;
            foreach (UIElement element in playlistView.Children)
            {
                style.ViewItem viewItem = element as style.ViewItem;
                if (viewItem != null)
                {
                    if (viewItem.ItemSource == SelectedPlaylist)
                    {
                        item = viewItem;
                        break;
                    }
                }
            }
            
            if (item == null)
            {
                return;
            }

            // The media dialog is the default and is kept when playlistDefine is null. Audio
            // playlists get the music dialog instead.
            System.Windows.Forms.OpenFileDialog fileDialog = GeneralDialog.NewOpenMediaFileOpenDialog();
            if (item.playlistDefine != null)
            {
                if (item.playlistDefine.IsAudio)
                {
                    fileDialog = GeneralDialog.NewOpenMusicFileOpenDialog();
                }
                else
                {
                    fileDialog = GeneralDialog.NewOpenMediaFileOpenDialog();
                }                
            }

            fileDialog.Multiselect = true;
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    List<MediaFileInfo> NewFileList = new List<MediaFileInfo>();
                    foreach (string path in fileDialog.FileNames)
                    {
                        MediaFileInfo info = new MediaFileInfo();
                        info.Path = path;
                        info.Url = "";
                        info.JsonInfo = "";
                        info.FormatID = "";
                        info.Source = "local";
                        // Every chosen file becomes a local entry typed by its extension checks.
                        // Files matching neither check are still added, as Unknown.
                        if (PublicStaticParams.CheckVideoFile(path))
                        {
                            info.Type = MediaFileType.Video;
                        }
                        else if (PublicStaticParams.CheckAudioFile(path))
                        {
                            info.Type = MediaFileType.Audio;
                        }
                        else
                        {
                            info.Type = MediaFileType.Unknown;
                        }
                        NewFileList.Add(info);
                    }

                    // The folder of the first chosen file is remembered as the last music or video
                    // folder, depending on the playlist type.
                    if (fileDialog.FileNames.Count() > 0)
                    {
                        if (item != null && item.playlistDefine != null && item.playlistDefine.IsAudio)
                        {
                            XmlInstance.OpenMusicDir = Path.GetDirectoryName(fileDialog.FileNames[0]);
                        }
                        else
                        {
                            XmlInstance.OpenVideoDir = Path.GetDirectoryName(fileDialog.FileNames[0]);
                        }
                    }

                    playlistManager.AddMediaFiles(NewFileList, SelectedPlaylist as UserPlaylist);
                }
                catch (Exception ex)
                {
                    LogHelperNameSpace.LogHelper.WriteLog(
                        string.Format("Error in function AddFileBtn_Click, {0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Removes the selected items of whichever list is visible. If none of them exists on disk,
        /// they are removed from the playlist without asking. Otherwise a dialog offers to move
        /// them to the trash or keep the files. Any other result changes nothing.
        /// </summary>
        private void DeleteFileBtn_Click(object sender, RoutedEventArgs e)
        {
            bool ExistsFile = false;
            if(scrList.Visibility == Visibility.Visible)
            {
                foreach (MediaFileInfo info in ItemWrap.SelectedChildren)
                {
                    if (File.Exists(info.Path))
                    {
                        ExistsFile = true;
                        break;
                    }
                }
            }
            else if (musicList.Visibility == Visibility.Visible)
            {
                foreach (MediaFileInfo info in MusicGrid.SelectedChildren)
                {
                    if (File.Exists(info.Path))
                    {
                        ExistsFile = true;
                        break;
                    }
                }
            }

            if (!ExistsFile)
            {
                RemovePlaylistItem(SelectedPlaylist);
                return;
            }

            MsgDlgWin dlgWin = new MsgDlgWin();
            dlgWin.Owner = this;
            dlgWin.Width = 500;
            dlgWin.Height = 200;
            dlgWin.DeleteGrid.Visibility = Visibility.Visible;
            dlgWin.ShowDialog();
            if (dlgWin.DlgResult == MsgDlgWin.DialogResultEnum.MoveToTrash)
            {
                List<string> files = new List<string>();
                if (scrList.Visibility == Visibility.Visible)
                {
                    foreach (MediaFileInfo info in ItemWrap.SelectedChildren)
                    {
                        // If the file being deleted is the one playing, VLC is stopped and the
                        // loop spins until it reports Stopped, so the deletion runs only after
                        // that.
                        if (info.Path.Equals(PublicStaticParams.GlobalPlayingFilePath) && GetVlcPlaying())
                        {
                            vlcPlayer.Stop();
                            do
                            {
                            } while (vlcPlayer.PlayingState != MediaState.Stopped);
                        }

                        files.Add(info.Path);
                    }
                }
                else if (musicList.Visibility == Visibility.Visible)
                {
                    foreach (MediaFileInfo info in MusicGrid.SelectedChildren)
                    {
                        if (info.Path.Equals(PublicStaticParams.GlobalPlayingFilePath) && GetVlcPlaying())
                        {
                            vlcPlayer.Stop();
                            do
                            {
                            } while (vlcPlayer.PlayingState != MediaState.Stopped);
                        }

                        files.Add(info.Path);
                    }
                }
                global.Cleaner.Delete(files);
                files.Clear();

                RemovePlaylistItem(null);
            }
            else if (dlgWin.DlgResult == MsgDlgWin.DialogResultEnum.KeepFile)
            {
                RemovePlaylistItem(SelectedPlaylist);
            }
        }

        /// <summary>
        /// Steps the loop mode Default → Single → Order → Random → Default and sets the matching
        /// button style. The new mode is saved as the number that InitWindowControlsStates reads
        /// back at start-up.
        /// </summary>
        private void CycleBtn_Click(object sender, RoutedEventArgs e)
        {
            switch (PublicStaticParams.PlaylistModeType)
            {
                case PublicStaticParams.EnumLoopType.Default:
                    PublicStaticParams.PlaylistModeType = PublicStaticParams.EnumLoopType.Single;
                    CycleBtn.Style = (Style)this.FindResource("Single_Button_Style");
                    break;

                case PublicStaticParams.EnumLoopType.Single:
                    PublicStaticParams.PlaylistModeType = PublicStaticParams.EnumLoopType.Order;
                    CycleBtn.Style = (Style)this.FindResource("Cycle_Button_Style");
                    break;

                case PublicStaticParams.EnumLoopType.Order:
                    PublicStaticParams.PlaylistModeType = PublicStaticParams.EnumLoopType.Random;
                    CycleBtn.Style = (Style)this.FindResource("Random_Button_Style");
                    break;
                case PublicStaticParams.EnumLoopType.Random:
                    PublicStaticParams.PlaylistModeType = PublicStaticParams.EnumLoopType.Default;
                    CycleBtn.Style = (Style)this.FindResource("Default_List_Button_Style");
                    break;

            }

            XmlInstance.NewPlaylistCycleType = PublicStaticParams.PlaylistModeType.GetHashCode();
        }

        public void VideoBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog fileDialog = GeneralDialog.NewOpenVideoFileOpenDialog();
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                XmlInstance.OpenVideoDir = Path.GetDirectoryName(fileDialog.FileName);
                Open(fileDialog.FileName);
            }
        }

        /// <summary>
        /// Starts from the last VIDEO_TS folder, or the user's Videos folder if none is saved. A
        /// cancelled picker returns an empty result and nothing is played.
        /// </summary>
        public void VIDEO_TS_Click(object sender, RoutedEventArgs e)
        {
            string dir = string.IsNullOrWhiteSpace(XmlInstance.OpenTsDir) ?
                  Environment.GetFolderPath(Environment.SpecialFolder.MyVideos) : XmlInstance.OpenTsDir;

            string folder = GeneralDialog.OpenFolder(
                PublicStaticParams.FindSourceValue("Select_TS_Text"), dir);

            if (!string.IsNullOrWhiteSpace(folder))
            {
                XmlInstance.OpenTsDir = folder;
                PlayDvd(folder);
            }
        }

        public void DvdBtn_Click(object sender, RoutedEventArgs e)
        {
            DvdWindow win = new DvdWindow();
            win.Owner = this;
            // The first three characters of the chosen entry are used as the drive path. For
            // example, text beginning "D:\" gives "D:\".
            if (win.ShowDialog().Value && !string.IsNullOrWhiteSpace(win.dvdCombox.Text))
            {
                PlayDvd(win.dvdCombox.Text.Substring(0, 3));
            }
            win.Close();
        }

        public void MusicBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog fileDialog = GeneralDialog.NewOpenMusicFileOpenDialog();
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                XmlInstance.OpenMusicDir = Path.GetDirectoryName(fileDialog.FileName);
                Open(fileDialog.FileName);
            }
        }

        private void RadioBtn_Click(object sender, RoutedEventArgs e)
        {
            // The player must exist before a radio channel is set, so it is created on demand
            // here.
            InitVlcPlayer();
            RadioWindow win = new RadioWindow();
            win.Owner = this;
            if (win.ShowDialog().Value)
            {
                PlayingWindowType = PublicStaticParams.PlayingWindowTypeEnum.Radio;
                SetRadioInfo(win.radioChannel);
            }
            win.Close();
        }

        /// <summary>
        /// Clears the first-visit flag so that LibraryTab_Click won't replace the YouTube selection
        /// with the default playlist. If the library is already showing, only the selection
        /// changes.
        /// </summary>
        private void YoutubeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (PublicStaticParams.IsFirstTimeLibraryClick)
            {
                PublicStaticParams.IsFirstTimeLibraryClick = false;
            }

            playlistView.SetYouTubeSelectedItem();

            LibraryTab_Click(null, null);
        }

        private void AirplayBtn_Click(object sender, RoutedEventArgs e)
        {
            new AirPlayHelp() { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// AirPlay audio is paused and its RAOP session closed without a local Stop. AirPlay video
        /// first tells the sender "stopped", then stops locally like any other playback.
        /// </summary>
        private void VlcStop_Click(object sender, RoutedEventArgs e)
        {
            if (PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Airplay_Audio)
            {
                airPlay.SendAudioCmd(DacpCmd.PauseCmd);
                airPlay.CloseRaop();
                return;
            }
            else if (PlayingWindowType == PublicStaticParams.PlayingWindowTypeEnum.Airplay_Video)
            {
                airPlay.SendEvent("stopped");
            }

            Stop();
        }

        /// <summary>
        /// The control window's AirPlay stop: it pauses the remote audio and closes the RAOP
        /// session.
        /// </summary>
        private void VlcAirplayStop_Click(object sender, RoutedEventArgs e)
        {
            airPlay.SendAudioCmd(DacpCmd.PauseCmd);
            airPlay.CloseRaop();
        }

        private void PauseButton_Click(object sender, RoutedEventArgs e)
        {
            Pause();
        }

        /// <summary>
        /// GetData returns null when the drop holds no file list, and the handler then ignores it.
        /// Dropped folders are expanded through TraversingMediaDir, and plain files are kept as
        /// they are.
        /// </summary>
        private void ItemWrap_Drop(object sender, System.Windows.DragEventArgs e)
        {
            //Only handles file system objects
            string[] files = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop, false);
            if (files == null)
                return;

            //Get the directories and files from the files or directories dropped
            List<string> AllFiles = new List<string>();
            foreach (string path in files)
            {
                if (Directory.Exists(path))
                {
                    PublicStaticParams.TraversingMediaDir(path, ref AllFiles);
                }
                else
                {
                    AllFiles.Add(path);
                }
            }

            List<MediaFileInfo> NewFileList = new List<MediaFileInfo>();
            // The first playlist of the "PLAYLISTS" group accepts only video. Example: dropping a
            // video, an audio file and a text file adds just the video there, and adds the video
            // and audio file to any other playlist.
            if (SelectedPlaylist != null && 
                SelectedPlaylist.Name.Equals(style.PlayListView.PlaylistList["PLAYLISTS"].Playlist[0].PlaylistName))
            {
                foreach (string path in AllFiles)
                {
                    if (PublicStaticParams.CheckVideoFile(path))
                    {
                        MediaFileInfo info = new MediaFileInfo();
                        info.Path = path;
                        info.Url = "";
                        info.JsonInfo = "";
                        info.FormatID = "";
                        info.Source = "local";
                        info.Type = MediaFileType.Video;
                        NewFileList.Add(info);
                    }
                }
            }
            else
            {
                MediaFileType type;
                foreach (string path in AllFiles)
                {
                    type = MediaFileType.Unknown;
                    if (PublicStaticParams.CheckVideoFile(path))
                    {
                        type = MediaFileType.Video;
                    }
                    else if (PublicStaticParams.CheckAudioFile(path))
                    {
                        type = MediaFileType.Audio;
                    }
                    else
                    {
                        // Files that are neither video nor audio are dropped here, unlike in
                        // AddFileBtn_Click, which keeps them as Unknown.
                        continue;
                    }


                    MediaFileInfo info = new MediaFileInfo();
                    info.Path = path;
                    info.Url = "";
                    info.JsonInfo = "";
                    info.FormatID = "";
                    info.Source = "local";
                    info.Type = type;
                    NewFileList.Add(info);
                }
            }

            playlistManager.AddMediaFiles(NewFileList, SelectedPlaylist as UserPlaylist);
        }

        #endregion
    }
}
