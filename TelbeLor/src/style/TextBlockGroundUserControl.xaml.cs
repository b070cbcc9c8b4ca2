/*
 * Draws a progress bar that does not follow real progress. A rectangle, BackRt, is widened on each
 * DispatcherTimer tick in three ever slower stages and stops near 90% of the control's width until
 * StopProgress sets it back to zero. The timer is only created in Loaded, so StartProgress and
 * StopProgress need the control to have loaded first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace TelbeLor.style
{
    /// <summary>
    /// TextBlockGroundUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class TextBlockGroundUserControl : UserControl
    {
        
        private System.Windows.Threading.DispatcherTimer dsTimer;
        public TextBlockGroundUserControl()
        {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes sure the timer is created only once, even if the control loads
            // again.
            Loaded -= UserControl_Loaded;
            BackRt.Width=0.0;
            dsTimer = new System.Windows.Threading.DispatcherTimer();
            dsTimer.Interval = TimeSpan.FromSeconds(0.1);
            dsTimer.Tick += dsTimer_Tick;
            dsTimer.IsEnabled = false;
        }
        void dsTimer_Tick(object sender, EventArgs e)
        {
            // Example at a width of 400: the bar grows 40 per 0.1 s tick to 200, then 4 per 0.2 s
            // tick to 280, then 4 per second to 360, where the timer stops. Each step is read from
            // the current ActualWidth, so a resize changes the pace.
            if (BackRt.Width < this.ActualWidth/2)
            {
                BackRt.Width += this.ActualWidth/10;
            }
            else if (BackRt.Width < this.ActualWidth*0.7)
            {

                dsTimer.Interval = TimeSpan.FromSeconds(0.2);
                BackRt.Width += this.ActualWidth / 100;
            }
            else if (BackRt.Width < this.ActualWidth * 0.9)
            {
                dsTimer.Interval = TimeSpan.FromSeconds(1);
                BackRt.Width += this.ActualWidth / 100;
            }
            else{
                dsTimer.IsEnabled = false;
            }
        }

        /// <summary>
        /// 开始进度条
        /// </summary>
        public void StartProgress()
        {
            // The interval is reset because the tick handler slows it down. The width is not
            // reset, so a start without a stop carries on from the current width.
            dsTimer.Interval = TimeSpan.FromSeconds(0.1);
            dsTimer.IsEnabled = true;
        }
        /// <summary>
        /// 结束进度条
        /// </summary>
        public void StopProgress()
        {
            dsTimer.IsEnabled = false;
            BackRt.Width = 0.0;
        }
    }
}
