/*
 * Drives YouTube analysis and the download queue for the main window. An analysis sends the URL
 * box text to a YDThreading worker that reports back through events, while YouTubeAnalysing and
 * SetYoutubeButtonState keep the analyse buttons disabled. Running downloads sit in
 * YDThreadingDownloadingList, capped at MaxDownloadingThreadCount; when one finishes, fails or is
 * deleted it leaves that list and at most one waiting job from YDThreadingWaitingList is started.
 * Finished parts are joined with the bundled ffmpeg when needed, moved to a unique name in the
 * download folder and added to a "YouTube Music" playlist.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using TelbeLor.style;
using TelbeLor.youtube;
using System.Windows.Ink;
using System.Windows.Controls.Primitives;
using Newtonsoft.Json;
using System.Drawing;
using NanQi.Controls;
using NewPlaylist;

namespace TelbeLor
{
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Any edit hides NotVideoUrlGrid and removes the box's border highlight, so the warning
        /// lasts only until the text changes.
        /// </summary>
        private void UrlText_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            NotVideoUrlGrid.Visibility = System.Windows.Visibility.Collapsed;
            BgText.BorderBrush = System.Windows.Media.Brushes.Transparent;
            BgText.BorderThickness = new Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// Replaces the URL box with the clipboard text and then follows the Analyze button's path;
        /// it does nothing while an analysis is running. Clipboard access can throw, for example
        /// when another process holds the clipboard, and that is logged here.
        /// </summary>
        private void PasteAnalyzeBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (YouTubeAnalysing)
                {
                    return;
                }

                UrlText.Text = System.Windows.Clipboard.GetText();

                AnalyzeBtn_Click(sender, e);
            }
            catch (System.Exception ex)
            {
                LogHelperNameSpace.LogHelper.WriteLog(string.Format("Error in function PasteAnalyzeBtn_Click, {0}", ex.Message));
            }
        }

        /// <summary>
        /// Sets YouTubeAnalysing before anything else, so SetYoutubeButtonState below disables both
        /// buttons and PasteAnalyzeBtn_Click refuses to start again. The worker gets ytb.exe from
        /// the package folder, the URL box text, the download folder as output, and the proxy
        /// address only when the proxy is enabled.
        /// </summary>
        private void YouTubeAnalyzeFunc(string vjson = "", string formatid = "")
        {
            YouTubeAnalysing = true;

            Parameters p = new Parameters();
            p.ExeFile = General.GetConfigPath() + "\\package\\ytb.exe";
            p.ScriptPath = General.GetConfigPath() + "\\package";
            p.WebpageUrl = this.UrlText.Text;
            p.VideoInfoJson = vjson;
            p.OutputPath = XmlInstance.DownloadVideoPath;
            p.Proxy = XmlInstance.ProxyChecked ? XmlInstance.ProxyAddress : string.Empty;

            if (!string.IsNullOrWhiteSpace(formatid))
            {
                // Example: "137;140" gives two formats; RemoveEmptyEntries drops the blanks in
                // "137;;140;", which also gives two.
                List<String> fids = new List<string>(formatid.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries));
                foreach (String o in fids)
                {
                    p.Formats.Add(o);
                }
            }

            YDThreading ydThread = new YDThreading();
            // Both handlers are attached before the thread starts, so no early event is missed.
            ydThread.AnalysisEvent += new YDThreading.AnalysisEventHandler(ydThread_AnalysisEvent);
            ydThread.AnalysisFinishEvent += new YDThreading.AnalysisFinishEventHandle(AnalysisThread_AnalysisFinishEvent);
            ydThread.StartAnalysisThread(p);

            Statistics.Instance.YouTubeAnalyze();
            SetYoutubeButtonState();
            BgText.StartProgress();
        }

        /// <summary>
        /// Runs on the UI thread. It removes the download card, frees the slot and starts one
        /// waiting job, builds the final file, then adds it to a "YouTube Music" playlist. Every
        /// exception is logged, and a failure at any step simply stops the remaining steps.
        /// </summary>
        private void DownloadThreadFinish(object sender, TelbeLor.youtube.YDThreading yd, TelbeLor.youtube.Parameters param)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    // Stops before touching the panel or the queues when any argument is missing.
                    if ((sender == null) || (yd == null) || (param == null))
                    {
                        return;
                    }

                    var downloadItem = sender as DownloadItem;
                    if (downloadItem == null)
                        return;

                    var source = downloadItem.ItemSource as BaseItem;
                    if (source == null)
                        return;

                    // Removing from the collection inside foreach is possible only because the
                    // loop breaks right after.
                    foreach (UIElement e in DownloadPanel.Children)
                    {
                        if ((e as DownloadItem) == downloadItem)
                        {
                            DownloadPanel.Children.Remove(e);
                            break;
                        }
                    }

                    // If yd is no longer in the running list, the method ends here: the file is
                    // not moved and no playlist entry is added.
                    int index = YDThreadingDownloadingList.IndexOf(yd);
                    if (index < 0)
                    {
                        return;
                    }

                    YDThreadingDownloadingList.RemoveAt(index);

                    // Starts the first waiting entry that has both yd and param, if the running
                    // list is under the cap; the break after Remove ends the loop before the
                    // changed list is iterated again. Example: cap 3 with 2 left running starts
                    // one waiting job. At most one job is started per call.
                    foreach (MainWindow.YDThreadingWaiting ydwait in YDThreadingWaitingList)
                    {
                        if ((ydwait.yd != null) && (ydwait.param != null))
                        {
                            if (YDThreadingDownloadingList.Count >= PublicStaticParams.MaxDownloadingThreadCount)
                            {
                                break;
                            }

                            if (YDThreadingDownloadingList.Count >= PublicStaticParams.MaxDownloadingThreadCount)
                            {
                                break;
                            }

                            YDThreadingDownloadingList.Add(ydwait.yd);
                            ydwait.yd.StartDownloadThread(ydwait.param);
                            YDThreadingWaitingList.Remove(ydwait);
                            break;
                        }
                    }

                    // The target is the download folder plus the title text with
                    // ReplaceCharacterText applied; an existing file gets RenameFile's (n) suffix.
                    string output = string.Format("{0}\\{1}", XmlInstance.DownloadVideoPath, PublicStaticParams.ReplaceCharacterText(downloadItem.TitleText.Text));
                    if (System.IO.File.Exists(output))
                    {
                        output = RenameFile(output);
                    }

                    // Three cases: a DASH download with one video and one audio part is muxed;
                    // several video parts without audio are concatenated; anything else moves the
                    // first video part as is. The millisecond timestamp gives the temporary file a
                    // name that cannot be the final one.
                    if (downloadItem.IsDashVideo && downloadItem.VideoOutput.Count == 1 && downloadItem.AudioOutput.Count == 1)
                    {
                        string tmpVideo = string.Format("{0}\\{1}.{2}", XmlInstance.DownloadVideoPath, System.DateTime.Now.ToString("yyyyMMddHHmmssfff"), downloadItem.VideoExt);
                        MergeFile(downloadItem.VideoOutput[0], downloadItem.AudioOutput[0], tmpVideo);
                        Thread.Sleep(100);

                        // If ffmpeg produced nothing, the parts stay on disk, a message dialog is
                        // shown and no playlist entry is added.
                        if (!File.Exists(tmpVideo))
                        {
                            PublicStaticParams.ShowMsgDlg(PublicStaticParams.FindSourceValue("Msg_Dlg1_Text"));
                            return;
                        }

                        // Parts are deleted only after the merged file is known to exist.
                        File.Delete(downloadItem.VideoOutput[0]);
                        File.Delete(downloadItem.AudioOutput[0]);

                        File.Move(tmpVideo, output);
                    }
                    else if (downloadItem.VideoOutput.Count > 1 && downloadItem.AudioOutput.Count == 0)
                    {
                        string tmpVideo = string.Format("{0}\\{1}.{2}", XmlInstance.DownloadVideoPath, System.DateTime.Now.ToString("yyyyMMddHHmmssfff"), downloadItem.VideoExt);
                        MergeFile(downloadItem.VideoOutput, tmpVideo);
                        Thread.Sleep(100);

                        if (!File.Exists(tmpVideo))
                        {
                            PublicStaticParams.ShowMsgDlg(PublicStaticParams.FindSourceValue("Msg_Dlg1_Text"));
                            return;
                        }

                        foreach (string o in downloadItem.VideoOutput)
                        {
                            File.Delete(o);
                        }

                        File.Move(tmpVideo, output);

                    }
                    else
                    {
                        // With no video output this index throws, and the catch below logs it.
                        File.Move(downloadItem.VideoOutput[0], output);
                    }

                    // Entry 0 of "YouTube Music" is the default; a download with no video items
                    // but some audio items goes to entry 1, e.g. 0 video and 2 audio items.
                    var desPlaylist = playlistManager.Get(PlayListView.PlaylistList["YouTube Music"].Playlist[0].PlaylistName);
                    if ((downloadItem.VideoItemList.Count <= 0) && (downloadItem.AudioItemList.Count > 0))
                    {
                        desPlaylist = playlistManager.Get(PlayListView.PlaylistList["YouTube Music"].Playlist[1].PlaylistName);
                    }

                    if (desPlaylist == null)
                    {
                        return;
                    }

                    MediaFileInfo mediaFile = new MediaFileInfo();
                    mediaFile.Path = output;
                    mediaFile.Url = param.WebpageUrl;
                    mediaFile.JsonInfo = param.VideoInfoJson;
                    // Formats are re-joined with ";", the separator YouTubeAnalyzeFunc splits on
                    // when the entry is analysed again.
                    mediaFile.FormatID = string.Join(";", param.Formats.ToArray());
                    mediaFile.Source = source.Extractor;
                    // The video check wins over the audio check; a file passing neither is stored
                    // as YDDownload.
                    if (PublicStaticParams.CheckVideoFile(output))
                    {
                        mediaFile.Type = MediaFileType.Video;
                    }
                    else if (PublicStaticParams.CheckAudioFile(output))
                    {
                        mediaFile.Type = MediaFileType.Audio;
                    }
                    else
                    {
                        mediaFile.Type = MediaFileType.YDDownload;
                    }

                    playlistManager.AddMediaFile(mediaFile, desPlaylist as UserPlaylist);

                    // Same badge update as Convert_To_Music_Finish, but it stops at the first
                    // matching ViewItem.
                    foreach (UIElement child in playlistView.Children)
                    {
                        ViewItem viewItem = child as ViewItem;
                        if ((viewItem != null) && (viewItem.ItemSource == desPlaylist) && (SelectedPlaylist != desPlaylist))
                        {
                            int count = Convert.ToInt32(viewItem.NumberText.Text) + 1;
                            viewItem.NumberText.Text = count.ToString();
                            viewItem.NewInfoGrid.Visibility = Visibility.Visible;
                            viewItem.CountGrid.Visibility = Visibility.Collapsed;
                            break;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    LogHelperNameSpace.LogHelper.WriteLog(string.Format("Error in function DownloadThreadFinish, {0}", ex.Message));
                }
            }));
        }

        /// <summary>
        /// Frees the slot and starts at most one waiting job, as DownloadThreadFinish does, but
        /// runs directly on the calling thread and leaves the card in DownloadPanel.
        /// </summary>
        private void DownloadThreadFail(TelbeLor.youtube.YDThreading yd)
        {
            int index = YDThreadingDownloadingList.IndexOf(yd);
            if (index < 0)
            {
                return;
            }

            YDThreadingDownloadingList.RemoveAt(index);

            foreach (MainWindow.YDThreadingWaiting ydwait in YDThreadingWaitingList)
            {
                if ((ydwait.yd != null) && (ydwait.param != null))
                {
                    if (YDThreadingDownloadingList.Count >= PublicStaticParams.MaxDownloadingThreadCount)
                    {
                        break;
                    }

                    if (YDThreadingDownloadingList.Count >= PublicStaticParams.MaxDownloadingThreadCount)
                    {
                        break;
                    }

                    YDThreadingDownloadingList.Add(ydwait.yd);
                    ydwait.yd.StartDownloadThread(ydwait.param);
                    YDThreadingWaitingList.Remove(ydwait);
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the card first, then frees the slot of its DownloadThread if that thread is
        /// running. If it is not in the running list, nothing else changes; the waiting list is not
        /// searched.
        /// </summary>
        private void DeleteDownloadItem(object sender)
        {
            if (sender == null)
            {
                return;
            }

            var downloadItem = sender as DownloadItem;
            if (downloadItem == null)
                return;

            foreach (UIElement e in DownloadPanel.Children)
            {
                var item = e as DownloadItem;
                if ((item != null) && item == downloadItem)
                {
                    DownloadPanel.Children.Remove(e);
                    break;
                }
            }

            int index = YDThreadingDownloadingList.IndexOf(downloadItem.DownloadThread);
            if (index < 0)
            {
                return;
            }

            YDThreadingDownloadingList.RemoveAt(index);

            foreach (MainWindow.YDThreadingWaiting ydwait in YDThreadingWaitingList)
            {
                if ((ydwait.yd != null) && (ydwait.param != null))
                {
                    if (YDThreadingDownloadingList.Count >= PublicStaticParams.MaxDownloadingThreadCount)
                    {
                        break;
                    }

                    if (YDThreadingDownloadingList.Count >= PublicStaticParams.MaxDownloadingThreadCount)
                    {
                        break;
                    }

                    YDThreadingDownloadingList.Add(ydwait.yd);
                    ydwait.yd.StartDownloadThread(ydwait.param);
                    YDThreadingWaitingList.Remove(ydwait);
                    break;
                }
            }
        }

        /// <summary>
        /// Writes a concat list file, one "file '&lt;path&gt;'" line per part in list order, runs
        /// ffmpeg's concat demuxer with stream copy so nothing is re-encoded, and -y overwrites the
        /// output. Stream copy needs parts with matching codecs.
        /// </summary>
        private void MergeFile(List<string> videoPath, string outputpath)
        {

            string filepath = General.GetConfigPath() + "merge.tmp";
            StreamWriter sw = File.CreateText(filepath);

            foreach (string line in videoPath)
            {
                sw.WriteLine(string.Format("file '{0}'", line));
            }

            sw.Close();

            try
            {
                Process mProcess = new Process();
                mProcess.StartInfo.FileName = General.GetConfigPath() + "package\\ffmpeg.exe";
                mProcess.StartInfo.Arguments = string.Format(" -hide_banner -y -f concat -i \"{0}\" -c copy \"{1}\"", filepath, outputpath);
                mProcess.StartInfo.ErrorDialog = false;
                mProcess.StartInfo.RedirectStandardError = false;
                mProcess.StartInfo.RedirectStandardOutput = false;
                mProcess.StartInfo.CreateNoWindow = true;
                mProcess.StartInfo.UseShellExecute = false;
                mProcess.Start();
                // WaitForExit blocks the caller until ffmpeg ends, so DownloadThreadFinish can
                // check for the output right after.
                mProcess.WaitForExit();
                mProcess.Close();
            }
            catch (Exception ex)
            {
                LogHelperNameSpace.LogHelper.WriteLog(string.Format("Error in function MergeFile, {0}", ex.Message));
                // File.Delete does not throw for a missing file, so the second delete after the
                // catch is harmless.
                File.Delete(filepath);
            }

            File.Delete(filepath);
        }

        /// <summary>
        /// Muxes one video and one audio input into outputpath with stream copy; the container
        /// follows the output extension. A failure such as a missing ffmpeg.exe is only logged, and
        /// the caller then finds no output file.
        /// </summary>
        private void MergeFile(string videoPath, string audioPath, string outputpath)
        {
            try
            {
                Process mProcess = new Process();
                mProcess.StartInfo.FileName = General.GetConfigPath() + "package\\ffmpeg.exe";
                mProcess.StartInfo.Arguments = string.Format(" -hide_banner -y -i \"{0}\" -i \"{1}\" -c copy \"{2}\"", videoPath, audioPath, outputpath);
                mProcess.StartInfo.ErrorDialog = false;
                mProcess.StartInfo.RedirectStandardError = false;
                mProcess.StartInfo.RedirectStandardOutput = false;
                mProcess.StartInfo.CreateNoWindow = true;
                mProcess.StartInfo.UseShellExecute = false;
                mProcess.Start();
                mProcess.WaitForExit();
                mProcess.Close();
            }
            catch (Exception ex)
            {
                LogHelperNameSpace.LogHelper.WriteLog(string.Format("Error in function MergeFile, {0}", ex.Message));
            }
        }

        /// <summary>
        /// Only reads YouTubeAnalysing, so it must be called after that flag changes; both buttons
        /// are enabled exactly when no analysis is running.
        /// </summary>
        private void SetYoutubeButtonState()
        {
            if (YouTubeAnalysing)
            {
                PasteAnalyzeBtn.IsEnabled = false;
                AnalyzeBtn.IsEnabled = false;
            }
            else
            {
                PasteAnalyzeBtn.IsEnabled = true;
                AnalyzeBtn.IsEnabled = true;
            }
        }
    }
}
