/*
 * A search box that shows the localized "Search_Text" placeholder while IsDefault is true and
 * reports queries through the SearchEvent delegate. Typing turns the placeholder into a user query
 * and enables a one-second DispatcherTimer; its tick disables the timer and runs the search once.
 * The search button searches immediately, and the delete button restores the placeholder and
 * searches with an empty string. All handlers and the timer are set up on the first Loaded event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace TelbeLor.style
{
    /// <summary>
    /// SearchText.xaml 的交互逻辑
    /// </summary>
    public partial class SearchText
    {
        #region DependencyProperty
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(SearchText),
                                        new PropertyMetadata(""));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        #endregion

        #region SearchEvent
        public delegate void SearchEventHandler(string search);

        public SearchEventHandler SearchEvent;
        #endregion

        private DispatcherTimer timer;

        public SearchText()
        {
            InitializeComponent();

            this.Loaded += UserControl_Load;
        }
        /// <summary>
        /// True means the box holds the placeholder rather than a query: SearchBtn_Click ignores
        /// clicks and Timer_Tick searches with an empty string.
        /// </summary>
        private bool IsDefault = true;

        /// <summary>
        /// Empty or whitespace-only input shows the placeholder with the delete button hidden; any
        /// other value is shown as a query with the delete button visible.
        /// </summary>
        public void Init(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                IsDefault = true;
                DelBtn.Visibility = Visibility.Collapsed;
                Text = PublicStaticParams.FindSourceValue("Search_Text");
            }
            else
            {
                IsDefault = false;
                DelBtn.Visibility = Visibility.Visible;
                Text = value;
            }
        }

        #region UserControl Load
        public void UserControl_Load(object sender, RoutedEventArgs e)
        {
            // Unsubscribes itself so that a later Loaded event cannot attach the handlers or
            // create the timer a second time.
            this.Loaded -= UserControl_Load;
            SearchBtn.Click += SearchBtn_Click;
            DelBtn.Click += DelBtn_Click;

            SearchTextbox.PreviewMouseDown += TextBox_OnPreviewMouseDown;
            SearchTextbox.GotFocus += TextBox_GotFocus;
            SearchTextbox.LostFocus += TextBox_LostFocus;
            SearchTextbox.KeyDown += TextBox_KeyDown;
            SearchTextbox.TextChanged += TextBox_Changed;

            InitTimer();
        }

        private void InitTimer()
        {
            timer = new DispatcherTimer();
            timer.Interval = System.TimeSpan.FromSeconds(1.0);
            timer.Tick += Timer_Tick;
            timer.IsEnabled = false;
        }

        /// <summary>
        /// The first click focuses the box and is marked handled, so it does not place the caret.
        /// GotFocus then detaches this handler so later clicks in the focused box work normally,
        /// and LostFocus attaches it again.
        /// </summary>
        private void TextBox_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var tb = e.Source as TextBox;
            tb.Focus();
            e.Handled = true;
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var tb = e.Source as TextBox;
            // Puts the caret at the start while the placeholder is shown, and at the end of an
            // existing query otherwise.
            tb.SelectionStart = tb.Text.Equals(PublicStaticParams.FindSourceValue("Search_Text")) ? 0 : tb.Text.Length;
            tb.PreviewMouseDown -= TextBox_OnPreviewMouseDown;
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var tb = e.Source as TextBox;
            tb.PreviewMouseDown += TextBox_OnPreviewMouseDown;
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            var tb = e.Source as TextBox;
            // The first key press on the placeholder empties the box before the character is
            // inserted; TextBox_Changed then sees empty text while IsDefault is still true.
            if (IsDefault)
            {
                if (tb.Text.Equals(PublicStaticParams.FindSourceValue("Search_Text")))
                {
                    tb.Text = "";
                }
            }
        }

        private void TextBox_Changed(object sender, TextChangedEventArgs e)
        {
            var tb = e.Source as TextBox;

            // Trace: with the placeholder shown, a key press empties the text, so this branch sets
            // IsDefault false and returns without starting the timer. The typed character then
            // arrives in the else branch, which shows DelBtn and enables the timer. Erasing
            // everything brings back the placeholder, and the timer still runs, so the tick
            // searches with an empty string.
            if (IsDefault)
            {
                if (tb.Text.Equals(string.Empty))
                {
                    IsDefault = false;
                }

                DelBtn.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                if (tb.Text.Equals(string.Empty))
                {
                    IsDefault = true;
                    DelBtn.Visibility = Visibility.Collapsed;
                    Text = PublicStaticParams.FindSourceValue("Search_Text");
                }
                else
                {
                    DelBtn.Visibility = Visibility.Visible;
                }
            }

            timer.IsEnabled = true;
        }

        #region Event
        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            if (IsDefault)
            {
                return;
            }

            Search(SearchTextbox.Text);
        }
        #region DelBtn_Click
        private void DelBtn_Click(object sender, RoutedEventArgs e)
        {
            IsDefault = true;
            DelBtn.Visibility = Visibility.Collapsed;
            Text = PublicStaticParams.FindSourceValue("Search_Text");
            Search("");
        }
        #endregion
        #region Timer_Tick
        /// <summary>
        /// Disabling the timer first makes each enable produce exactly one search.
        /// </summary>
        private void Timer_Tick(object sender, System.EventArgs e)
        {
            timer.IsEnabled = false;
            if (IsDefault)
            {
                DelBtn.Visibility = Visibility.Collapsed;
                Search("");
            }
            else
            {
                Search(SearchTextbox.Text);
            }
        }
        #endregion
        private void Search(string search)
        {
            if (SearchEvent != null)
            {
                SearchEvent(search);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Only the placeholder is re-translated; a query the user typed is left as it is.
        /// </summary>
        public void LanguageChange()
        {
            if (IsDefault)
            {
                Text = PublicStaticParams.FindSourceValue("Search_Text");
            }
        }

    }
}
