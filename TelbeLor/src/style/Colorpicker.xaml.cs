/*
 * A combo-box colour picker whose SelectedColor dependency property and the combo's background
 * stay in step. Choosing an item copies that item's Background into SelectedColor, and the
 * property's change callback paints superCombo with the new brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelbeLor.style
{
    /// <summary>
    /// Interaction logic for Colorpicker.xaml
    /// </summary>
    public partial class Colorpicker : UserControl
    {
        public Colorpicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Values set from code, from bindings or by the selection handler all pass through
        /// OnSelectedColorChange, so the combo's background follows each new value.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Brush), typeof(Colorpicker), new UIPropertyMetadata(new PropertyChangedCallback(OnSelectedColorChange)));


        public Brush SelectedColor
        {
            get { return (Brush)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        //值发生变化时的方法
        private static void OnSelectedColorChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The static callback only forwards to the Colorpicker instance whose value changed.
            if (sender != null && sender is Colorpicker)
            {
                Colorpicker Uc = sender as Colorpicker;
                Uc.SetSelectedColor();
            }
        }

        public void SetSelectedColor()
        {
            superCombo.Background = this.SelectedColor;
        }

        /// <summary>
        /// Each item carries its colour as its Background; choosing one makes it the SelectedColor.
        /// </summary>
        private void superCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = superCombo.SelectedItem as ComboBoxItem;
            if (item != null)
            {
                // Setting the property here goes through the same callback, which repaints the
                // combo.
                this.SelectedColor = item.Background;
            }
        }
    }
}
