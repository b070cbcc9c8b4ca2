/*
 * A two-part up/down control that reports presses through two public delegate fields. A mouse
 * press on the up or down grid, or on its button, highlights that half, clears the other and
 * invokes the matching delegate. Releasing the mouse on any of the four parts clears both
 * highlights. Handlers are attached on Loaded, so presses before then do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TelbeLor.style
{
    /// <summary>
    /// UpDownButton.xaml 的交互逻辑
    /// </summary>
    public partial class UpDownButton : UserControl
    {
        public delegate void UpButtonClickEvent();
        public delegate void DownButtonClickEvent();
        /// <summary>
        /// Plain delegate fields: callers should attach with +=, since = replaces earlier
        /// subscribers. A press with none attached only changes the highlight.
        /// </summary>
        public UpButtonClickEvent UpButtonClick;
        public UpButtonClickEvent DownButtonClick;
        public UpDownButton()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Button_Load);
        }

        private void Button_Load(object sender,RoutedEventArgs e)
        {
            UpGrid.MouseDown += new MouseButtonEventHandler(Up_Click);
            UpButton.MouseDown += new MouseButtonEventHandler(Up_Click);
            DownGrid.MouseDown += new MouseButtonEventHandler(Down_Click);
            DownButton.MouseDown += new MouseButtonEventHandler(Down_Click);
            UpGrid.MouseUp += new MouseButtonEventHandler(Mouse_Up);
            UpButton.MouseUp += new MouseButtonEventHandler(Mouse_Up);
            DownGrid.MouseUp += new MouseButtonEventHandler(Mouse_Up);
            DownButton.MouseUp += new MouseButtonEventHandler(Mouse_Up);
        }
        /// <summary>
        /// Fires on mouse down, not on release, so holding the button gives one step per press.
        /// </summary>
        private void Up_Click(object sender, MouseButtonEventArgs e)
        {
            UpGrid.Background = (SolidColorBrush)this.FindResource("UpDown_Color");
            DownGrid.Background = (SolidColorBrush)this.FindResource("Transparnt_Default_Color");
            if (UpButtonClick != null)
            {
                UpButtonClick();
            }
        }

        private void Down_Click(object sender, MouseButtonEventArgs e)
        {
            DownGrid.Background = (SolidColorBrush)this.FindResource("UpDown_Color");
            UpGrid.Background = (SolidColorBrush)this.FindResource("Transparnt_Default_Color");
            if (DownButtonClick != null)
            {
                DownButtonClick();
            }
        }
        private void Mouse_Up(object sender, MouseButtonEventArgs e)
        {
            UpGrid.Background = (SolidColorBrush)this.FindResource("Transparnt_Default_Color");
            DownGrid.Background = (SolidColorBrush)this.FindResource("Transparnt_Default_Color");
        }
    }
}
