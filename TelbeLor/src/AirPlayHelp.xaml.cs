/*
 * Help dialog on the shared ToolWindow frame that also lets the user drag the window by its title
 * text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace TelbeLor
{
    /// <summary>
    /// Interaction logic for AirPlayHelp.xaml
    /// </summary>
    public partial class AirPlayHelp : ToolWindow
    {
        public AirPlayHelp()
        {
            InitializeComponent();
            TitleText.MouseLeftButtonDown += (sender, e) => { DragMove(); };
        }
    }
}
