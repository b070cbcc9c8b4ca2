/*
 * Equalizer dialog built on ToolWindow, so it inherits dragging, the close button and
 * Escape-to-close, and its constructor attaches the reset button's click handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace TelbeLor
{
    /// <summary>
    /// Interaction logic for AudioEqualizerWindow.xaml
    /// </summary>
    public partial class AudioEqualizerWindow : ToolWindow
    {
        public AudioEqualizerWindow()
        {
            InitializeComponent();
            // ResetBtn exists only after InitializeComponent has built the markup, so this
            // subscription must come after it.
            ResetBtn.Click += ResetBtn_Click;
        }

        private void Solder_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
   
        }

        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
        
        }

        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
          
        }
    }
}
