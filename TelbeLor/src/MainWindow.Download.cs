/*
 * Runs the YouTube download panel. AnalyzeBtn_Click validates the URL, may ask before analysing a
 * URL already in the download list, and starts analysis through YouTubeAnalyzeFunc.
 * ydThread_AnalysisEvent builds a DownloadItem for each analysis result and wires its events back
 * to this window. DownloadClick either starts that item's thread or queues it, using
 * YDThreadingDownloadingList for running downloads and YDThreadingWaitingList for waiting ones.
 * AnalysisThread_AnalysisFinishEvent resets the analysing state and shows a failure dialog on
 * error.
 */
using LogHelperNameSpace;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using TelbeLor.style;
using TelbeLor.youtube;

namespace TelbeLor
{
    /// <summary>
    /// 主界面 -Download
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 开始分析YouTube视频
        /// </summary>
        private  void AnalyzeBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty URL shows the "Fill_Out_Text" tip and outlines the text box in red, 2
                // pixels wide.
                if (string.IsNullOrWhiteSpace(UrlText.Text))
                {
                    this.UrlTooltipText.Text = PublicStaticParams.FindSourceValue("Fill_Out_Text");
                    // The tip grid takes the window's own Visibility, which makes it visible while
                    // the window is shown.
                    this.NotVideoUrlGrid.Visibility = this.Visibility;
                    this.BgText.BorderBrush = Brushes.Red;
                    this.BgText.BorderThickness = new Thickness(2, 2, 2, 2);
                    return;
                }

                // Text that does not pass IsHttp gets the same red outline with the invalid-URL
                // message.
                if (!PublicStaticParams.IsHttp(this.UrlText.Text))
                {
                    this.UrlTooltipText.Text = PublicStaticParams.FindSourceValue("Invalid_URL_Text");
                    this.NotVideoUrlGrid.Visibility = this.Visibility;
                    this.BgText.BorderBrush = Brushes.Red;
                    this.BgText.BorderThickness = new Thickness(2, 2, 2, 2);
                    return;
                }


                #region 打开已下载的
                // For a URL already in the download list, a dialog asks whether to continue. Any
                // result other than true stops here, before analysis starts.
                if (CheckYoutubeDownloadList(this.UrlText.Text))
                {
                    var downloadWindow = new MsgDlgWin
                    {
                        Owner = this,
                        Width = 450,
                        Height = 180,
                    };

                    downloadWindow.DownloadMessageGrid.Visibility = Visibility.Visible;
                    bool openDownloaded = downloadWindow.ShowDialog().Value;
                    if (openDownloaded != true)
                    {
                        return;
                    }
                }
                #endregion

                // Analysis starts here, and YouTubeAnalysing is cleared again in
                // AnalysisThread_AnalysisFinishEvent.
                YouTubeAnalyzeFunc("", "");

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("Error in function AnalyzeBtn_Click, {0}", ex.Message));
            }
        }

        /// <summary>
        /// 开始下载线程
        /// </summary>
        private void DownloadClick(TelbeLor.youtube.Parameters param, TelbeLor.youtube.YDThreading yd)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Missing arguments are ignored without queuing anything.
                    if (param == null || yd == null)
                    {
                        return;
                    }

                    // A download starts immediately while fewer than MaxDownloadingThreadCount are
                    // running. With a limit of 3 and 3 running, the fourth is added to
                    // YDThreadingWaitingList instead.
                    if (this.YDThreadingDownloadingList.Count < PublicStaticParams.MaxDownloadingThreadCount)
                    {
                        this.YDThreadingDownloadingList.Add(yd);
                        yd.StartDownloadThread(param);
                    }
                    else
                    {
                        var ydParam = new YDThreadingWaiting
                        {
                            yd = yd,
                            param = param,
                        };
                        this.YDThreadingWaitingList.Add(ydParam);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(string.Format("Error in function DownloadClick, {0}", ex.Message));
                }
            }));
        }

        /// <summary>
        /// 下载窗口-选择下载项
        /// </summary>
        private void DownloadItem_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            DownloadItem tmpItem = sender as DownloadItem;
            if (tmpItem == null)
            {
                return;
            }

            // The clicked item gets the highlight brush and every other DownloadItem in
            // DownloadPanel is made transparent, so only one stays highlighted.
            tmpItem.Background = (Brush)this.FindResource("PlaylistViewBackGround_On");
            foreach (var item in this.DownloadPanel.Children)
            {
                DownloadItem tmpdownloadItem = item as DownloadItem;
                if (tmpdownloadItem != null && tmpdownloadItem != tmpItem)
                {
                    tmpdownloadItem.Background = Brushes.Transparent;
                }
            }
        }

        /// <summary>
        /// 开始下载视频
        /// </summary>
        private void ydThread_AnalysisEvent(object sender, YDThreading.AnalysisEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // A null event argument adds nothing.
                    if (e != null)
                    {
                        var downloadItem = new DownloadItem();
                        downloadItem.Height = PublicStaticParams.DownloadItemHeight;
                        downloadItem.ItemSource = e.vi.baseItem;
                        downloadItem.ViJson = e.viJson;
                        downloadItem.DownloadParam = e.param;
                        // Download clicks go to DownloadClick, which applies the thread limit.
                        // Finish, failure and removal go to the matching handlers.
                        downloadItem.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.DownloadItem_MouseDown);
                        downloadItem.DownloadClick += new DownloadItem.DownloadClickEvent(this.DownloadClick);
                        downloadItem.DownloadThreadFinish += new DownloadItem.DownloadThreadFinishEvent(this.DownloadThreadFinish);
                        downloadItem.DownloadThreadFail += new DownloadItem.DownloadThreadFailedEvent(this.DownloadThreadFail);
                        downloadItem.RemoveDownloadItem += new DownloadItem.RemoveDownloadItemEvent(this.DeleteDownloadItem);

                        //如果有Json信息，直接开始下载
                        if (!string.IsNullOrWhiteSpace(e.param.VideoInfoJson))
                        {
                            // When video info JSON is already present, the settings icon is hidden
                            // and the download starts right away.
                            downloadItem.SettingImage.Visibility = System.Windows.Visibility.Collapsed;
                            downloadItem.VideoDownload_Click();
                        }

                        // Inserting at index 0 puts the newest item at the top of the panel.
                        this.DownloadPanel.Children.Insert(0, downloadItem);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(string.Format("Error in function ydThread_AnalysisEvent, {0}", ex.Message));
                }
            }));
        }

        /// <summary>
        /// 分析视频完成
        /// </summary>
        private void AnalysisThread_AnalysisFinishEvent(object sender, string error)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The analysing flag, the buttons and the progress display are reset whether
                // analysis succeeded or failed.
                YouTubeAnalysing = false;
                SetYoutubeButtonState();
                BgText.StopProgress();

                //分析错误
                if (!string.IsNullOrWhiteSpace(error))
                {
                    // A non-blank error is written to the console and then reported in a modal
                    // failure dialog.
                    Console.WriteLine(error);

                    //显示分析失败窗口
                    var downloadWindow = new MsgDlgWin
                    {
                        Owner = this,
                        Width = 450,
                        Height = 170,
                    };

                    downloadWindow.AnalyzeFailMessageGrid.Visibility = System.Windows.Visibility.Visible;
                    downloadWindow.ShowDialog();
                }
            }));
        }
    }
}
