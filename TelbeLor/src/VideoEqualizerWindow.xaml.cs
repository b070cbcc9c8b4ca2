using System.Windows;
using Declarations;

namespace TelbeLor
{
    /// <summary>
    /// The picture adjustments of the player: each change is applied to the playing video at
    /// once. The sliders use the engine's ranges: contrast, brightness 0-2, hue 0-360,
    /// saturation 0-3, gamma 0.01-10; Reset returns them to the neutral values.
    /// </summary>
    public partial class VideoEqualizerWindow : ToolWindow
    {
        private IAdjust adjust;

        public VideoEqualizerWindow()
        {
            InitializeComponent();

            adjust = VlcPlayer.GetInstance().m_player.Adjust;
            EnableCheckBox.IsChecked = adjust.Enabled;
            ContrastSlider.Value = adjust.Contrast;
            BrightnessSlider.Value = adjust.Brightness;
            HueSlider.Value = adjust.Hue;
            SaturationSlider.Value = adjust.Saturation;
            GammaSlider.Value = adjust.Gamma;

            // Attached after the sliders show the player's values, so opening changes nothing.
            EnableCheckBox.Checked += EnableCheckBox_Changed;
            EnableCheckBox.Unchecked += EnableCheckBox_Changed;
            ContrastSlider.ValueChanged += (sender, e) => { adjust.Contrast = (float)e.NewValue; };
            BrightnessSlider.ValueChanged += (sender, e) => { adjust.Brightness = (float)e.NewValue; };
            HueSlider.ValueChanged += (sender, e) => { adjust.Hue = (float)e.NewValue; };
            SaturationSlider.ValueChanged += (sender, e) => { adjust.Saturation = (float)e.NewValue; };
            GammaSlider.ValueChanged += (sender, e) => { adjust.Gamma = (float)e.NewValue; };
        }

        private void EnableCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            adjust.Enabled = EnableCheckBox.IsChecked == true;
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            ContrastSlider.Value = 1;
            BrightnessSlider.Value = 1;
            HueSlider.Value = 0;
            SaturationSlider.Value = 1;
            GammaSlider.Value = 1;
        }
    }
}
