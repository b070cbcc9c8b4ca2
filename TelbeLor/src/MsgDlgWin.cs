/*
 * Runs one modal message dialog whose many buttons cover different prompts: analysis failure,
 * download continue, file deletion, local and download cleanup, and converter offer. Each handler
 * optionally records a specific choice in DlgResult, then sets DialogResult, which closes a window
 * opened with ShowDialog. Only Continue yields true, so callers tell the other choices apart by
 * reading DlgResult. IsDvd decides which converter page the Cnt button opens.
 */
using System.Windows;

namespace TelbeLor
{
    /// <summary>
    /// MsgDlgWin.xaml 的交互逻辑
    /// </summary>
    public partial class MsgDlgWin : ToolWindow
    {
        public MsgDlgWin()
        {
            InitializeComponent();
            // Button handlers are attached on Loaded, after InitializeComponent has created the
            // named controls.
            Loaded += new RoutedEventHandler(Window_Load);

        }

        void Window_Load(object sender, RoutedEventArgs e)
        {

            // OkMButton and OkButton share one handler, so both just return false.
            OkMButton.Click += new RoutedEventHandler(OkButton_Click);
            OkButton.Click += new RoutedEventHandler(OkButton_Click);
            ContinueButton.Click += new RoutedEventHandler(ContinueButton_Click);
            CancelButton.Click += new RoutedEventHandler(CancelButton_Click);
            BenjorLink.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(Benjo_RequestNavigate);
            DeleteCancelButton.Click += new RoutedEventHandler(DeleteCancelButton_Click);
            MoveTrashButton.Click += new RoutedEventHandler(MoveTrashButton_Click);
            KeepFileButton.Click += new RoutedEventHandler(KeepFileButton_Click);
            LocalCancelButton.Click += new RoutedEventHandler(LocalCancelButton_Click);
            CleanUpButton.Click += new RoutedEventHandler(CleanUpButton_Click);
            RemoveItButton.Click += new RoutedEventHandler(RemoveItButton_Click);
            DownloadCancelButton.Click += new RoutedEventHandler(DownloadCancelButton_Click);
            DownloadCleanUpButton.Click += new RoutedEventHandler(DownloadCleanUpButton_Click);
            DownloadAgainButton.Click += new RoutedEventHandler(DownloadAgainButton_Click);
            LaterButton.Click += new RoutedEventHandler(LaterButton_Click);
            CntButton.Click += new RoutedEventHandler(CntButton_Click);
        }

        /// <summary>
        ///  视频分析失败确定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        ///  下载窗口继续
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            // The only handler that returns true from ShowDialog.
            this.DialogResult = true;
        }

        /// <summary>
        ///  下载窗口取消,等同于右上角的关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        ///  Benjo 链接跳转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Benjo_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // UseShellExecute opens the link with the system's default handler. Marking it handled
            // stops the Hyperlink's own navigation.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }

        void DeleteCancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Writing Cancel again keeps the result correct even if DlgResult was changed before.
            DlgResult = DialogResultEnum.Cancel;
            this.DialogResult = false;
        }

        void MoveTrashButton_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is false for every choice here, so the caller must read DlgResult to
            // act on MoveToTrash.
            DlgResult = DialogResultEnum.MoveToTrash;
            this.DialogResult = false;
        }

        void KeepFileButton_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = DialogResultEnum.KeepFile;
            this.DialogResult = false;
        }

        void LocalCancelButton_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = DialogResultEnum.Cancel;
            this.DialogResult = false;
        }

        void CleanUpButton_Click(object sender, RoutedEventArgs e)
        {
            // CleanUp and DownloadCleanUp both map to ClearUp, so the caller cannot tell which
            // prompt produced it.
            DlgResult = DialogResultEnum.ClearUp;
            this.DialogResult = false;
        }

        void RemoveItButton_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = DialogResultEnum.RemoveIt;
            this.DialogResult = false;
        }

        void DownloadCancelButton_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = DialogResultEnum.Cancel;
            this.DialogResult = false;
        }

        void DownloadCleanUpButton_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = DialogResultEnum.ClearUp;
            this.DialogResult = false;
        }

        void DownloadAgainButton_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = DialogResultEnum.DownloadAgain;
            this.DialogResult = false;
        }


        void LaterButton_Click(object sender, RoutedEventArgs e)
        {
            // Leaves DlgResult untouched, so it keeps its current value, Cancel by default.
            this.DialogResult = false;
        }

        void CntButton_Click(object sender, RoutedEventArgs e)
        {
            // The URL is the "Player_Url3" resource string followed by the DVD or regular tracking
            // string, chosen by IsDvd.
            var fileString = IsDvd ? PublicStaticParams.UrlTrack_Airplay_DVD_Converter : PublicStaticParams.UrlTrack_Airplay_Converter;
            PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url3") + fileString);
            this.DialogResult = false;
        }

        /// <summary>
        /// Defaults to Cancel, so closing via the title bar or the Ok, Continue or Later buttons
        /// reports Cancel.
        /// </summary>
        public DialogResultEnum DlgResult = DialogResultEnum.Cancel;
        public enum DialogResultEnum
        {
            Cancel,
            MoveToTrash,
            KeepFile,
            ClearUp,
            RemoveIt,
            DownloadAgain,

        }
        /// <summary>
        /// Read only when CntButton is clicked, so it must be set before the user can click it.
        /// </summary>
        public bool IsDvd = false;
    }
}
