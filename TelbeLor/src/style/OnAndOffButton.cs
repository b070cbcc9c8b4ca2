/*
 * A two-part toggle whose IsChecked dependency property decides which border, OnBd or OffBd, is
 * painted with the "OnAndOffChecked_Color" brush while the other turns transparent. A click on a
 * border sets IsChecked. The static property callback passes the change to the instance handler,
 * which repaints both borders and raises Checked. The border click handlers are attached on
 * Loaded, so until then clicks change nothing.
 */
namespace TelbeLor.style
{
    /// <summary>
    /// OnAndOffButton.xaml 的交互逻辑
    /// </summary>
    public partial class OnAndOffButton
    {
        #region property:public bool IsChecked

        /// <summary>
        /// Defaults to false, and the callback runs only when the value actually changes, so the
        /// borders keep their XAML look until IsChecked is first set to true.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsCheckedProperty =
            System.Windows.DependencyProperty.Register("IsChecked", typeof(bool), typeof(OnAndOffButton),
                                                       new System.Windows.PropertyMetadata(false, OnIsCheckedChanged));

        public bool IsChecked
        {
            get { return (bool) GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// The property system calls this static callback; it casts the sender and forwards to the
        /// instance overload, which can reach OffBd, OnBd and FindResource.
        /// </summary>
        static void OnIsCheckedChanged(System.Windows.DependencyObject obj,
                                       System.Windows.DependencyPropertyChangedEventArgs args)
        {
            (obj as OnAndOffButton).OnIsCheckedChanged(args);
        }

        void OnIsCheckedChanged(System.Windows.DependencyPropertyChangedEventArgs args)
        {
            // The two borders always get opposite brushes, so exactly one side looks lit.
            OffBd.Background = IsChecked
                                   ? System.Windows.Media.Brushes.Transparent
                                   : (System.Windows.Media.Brush) FindResource("OnAndOffChecked_Color");

            OnBd.Background = IsChecked
                                  ? (System.Windows.Media.Brush) FindResource("OnAndOffChecked_Color")
                                  : System.Windows.Media.Brushes.Transparent;
            // Raised on every change, true to false as well as false to true, so a handler must
            // read IsChecked to learn the new state.
            if (Checked != null)
            {
                Checked(this, new System.Windows.RoutedEventArgs());
            }
        }
        #endregion

        public event System.Windows.RoutedEventHandler Checked;

        public OnAndOffButton()
        {
            InitializeComponent();
            this.Loaded += this.Control_Load;
        }

        private void Control_Load(object sender, System.Windows.RoutedEventArgs e)
        {
            OffBd.MouseDown += OffBd_MouseDown;
            OnBd.MouseDown += OnBd_MouseDown;
        }

        void OffBd_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Writes only when the value would change, so clicking the side that is already active
            // neither repaints nor raises Checked.
            if (this.IsChecked)
            {
                this.IsChecked = false;
            }
        }

        void OnBd_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!this.IsChecked)
            {
                this.IsChecked = true;
            }
        }
    }
}
