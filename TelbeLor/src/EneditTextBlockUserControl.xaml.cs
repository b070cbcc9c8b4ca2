/*
 * Text display that becomes an inline editor on double-click. The dependency properties hold the
 * text, whether editing is allowed, the current mode, and a format string for display. The
 * IsInEditMode wrapper stores the text when editing starts, so Escape can restore it. Return keeps
 * the edit, and losing focus also ends the edit and raises TextBoxLostFocus. The event handlers
 * are wired from markup, so they assume the TextBox and TextBlock there.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TelbeLor
{
    public partial class EneditTextBlockUserControl : UserControl
    {
        public delegate void TextBoxLostFocusEvent(object sender, RoutedEventArgs e);
        /// <summary>
        /// Plain delegate field raised after focus leaves the editor, with this control rather than
        /// the TextBox as sender; it is null until a caller assigns it.
        /// </summary>
        public TextBoxLostFocusEvent TextBoxLostFocus;
        // Using a DependencyProperty as the backing store for Text.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(EneditTextBlockUserControl), new PropertyMetadata(""));

        // Using a DependencyProperty as the backing store for IsEditable.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register("IsEditable", typeof(bool), typeof(EneditTextBlockUserControl), new PropertyMetadata(true));

        // Using a DependencyProperty as the backing store for IsInEditMode.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsInEditModeProperty =
            DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(EneditTextBlockUserControl), new PropertyMetadata(false));

        // Using a DependencyProperty as the backing store for TextFormat.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TextFormatProperty =
            DependencyProperty.Register("TextFormat", typeof(string), typeof(EneditTextBlockUserControl), new PropertyMetadata("{0}"));

        /// <summary>
        /// Snapshot of Text taken when edit mode is switched on through the property wrapper, used
        /// by Escape to undo the edit.
        /// </summary>
        string oldText;

        public EneditTextBlockUserControl()
        {
            InitializeComponent();
            Focusable = true;
            this.FocusVisualStyle = null;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        public bool IsInEditMode
        {
            get
            {
                // Returns false whenever IsEditable is false, whatever value is stored in the
                // dependency property.
                return IsEditable && (bool)GetValue(IsInEditModeProperty);
            }
            set
            {
                // Requests are ignored while not editable, and only the wrapper takes the oldText
                // snapshot, so setting IsInEditModeProperty directly or by binding skips it.
                if (IsEditable)
                {
                    if (value)
                    {
                        oldText = Text;
                    }
                    SetValue(IsInEditModeProperty, value);
                }
            }
        }

        public string TextFormat
        {
            get { return (string)GetValue(TextFormatProperty); }
            set
            {
                // An empty format string is replaced by "{0}", so FormattedText still shows the
                // raw text.
                if (value == "")
                {
                    value = "{0}";
                }
                SetValue(TextFormatProperty, value);
            }
        }

        public string FormattedText
        {
            get
            {
                // With TextFormat "Name: {0}" and Text "abc" this returns "Name: abc".
                return string.Format(TextFormat, Text);
            }
        }

        void TextBox_Loaded(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            TextBox tbox = sender as TextBox;
            // Focusing and selecting all when the TextBox loads lets typing replace the old text
            // right away.
            tbox.Focus();
            tbox.SelectAll();
        }

        void TextBox_LostFocus(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Leaving edit mode before raising the event lets handlers see the control back in
            // display mode, with the edited text kept.
            IsInEditMode = false;
            if(TextBoxLostFocus != null)
            {
                TextBoxLostFocus(this, e);
            }
        }

        void TextBox_KeyDown(System.Object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                IsInEditMode = false;
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Escape)
            {
                // Edit mode ends first and then Text is restored from the snapshot taken when
                // editing began.
                IsInEditMode = false;
                Text = oldText;
                e.Handled = true;
            }
        }

        void TextBlock_MouseDown(System.Object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only the second click of a double-click switches to edit mode, and leaving Handled
            // false lets the event keep routing.
            if(e.ClickCount >= 2)
            {
                IsInEditMode = true;
                e.Handled = false;
            }
        }
    }
}
