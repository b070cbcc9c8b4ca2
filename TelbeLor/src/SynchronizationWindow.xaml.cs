/*
 * Lets the user shift the audio and subtitle timing of the shared VLC player with two sliders and
 * two up/down step buttons. On load it wires every control, reads both current delays from the
 * player, divides them by 1,000,000 and shows them on the sliders. From then on, each slider
 * change is multiplied back and written straight to the player. The step and reset buttons only
 * move the sliders, so every write to the player goes through the two ValueChanged handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace TelbeLor
{
    /// <summary>
    /// SynchronizationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SynchronizationWindow : ToolWindow
    {
        private VlcPlayer vlcplayer;
        /// <summary>
        /// Delays read from the player at load, in slider units. The reset buttons return to these
        /// values rather than to zero, and both stay 0 when no player instance exists.
        /// </summary>
        private double AudioDelay,SubDelay;
        public SynchronizationWindow()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Window_Load);
        }
        private void Window_Load(object sender, RoutedEventArgs e)
        {
            AudioSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(AudioSlider_ValueChanged);
            SubtitleSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(SubtitleSlider_ValueChanged);
            AudioRestBtn.Click += new RoutedEventHandler(AudioRestBtn_Click);
            SubtitleRestBtn.Click += new RoutedEventHandler(SubtitleRestBtn_Click);
            AudioSynButton.UpButtonClick += new style.UpDownButton.UpButtonClickEvent(Audio_UpButtonClick);
            AudioSynButton.DownButtonClick += new style.UpDownButton.UpButtonClickEvent(Audio_DownButtonClick);
            SubSynButton.UpButtonClick += new style.UpDownButton.UpButtonClickEvent(Sub_UpButtonClick);
            SubSynButton.DownButtonClick += new style.UpDownButton.UpButtonClickEvent(Sub_DownButtonClick);
            vlcplayer = VlcPlayer.GetInstance();
            if (vlcplayer != null)
            {
                // Example: a player delay of 2,500,000 shows as 2.5 on the slider.
                AudioDelay = vlcplayer.m_player.Delay / 1000000.0;
                SubDelay = vlcplayer.m_player.SubDelay / 1000000.0; 
                // The ValueChanged handlers are already attached, so these assignments write the
                // value back to the player. The sliders run from -10 to 10, so an earlier or later
                // delay within that range is written back unchanged.
                AudioSlider.Value = AudioDelay;
                SubtitleSlider.Value = SubDelay;
            }
        }

        private void AudioSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (vlcplayer != null)
            {
                // Reverses the load-time scaling, and the cast drops any fraction, so 1.25 becomes
                // 1,250,000. Nothing is written when there was no player at load.
                vlcplayer.m_player.Delay = (long)(AudioSlider.Value * 1000000);
            }
        }
        private void SubtitleSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (vlcplayer != null)
            {
                vlcplayer.m_player.SubDelay = (long)(SubtitleSlider.Value * 1000000);
            }
        }

        private void AudioRestBtn_Click(object sender, RoutedEventArgs e)
        {
            AudioSlider.Value = AudioDelay;
        }

        private void SubtitleRestBtn_Click(object sender, RoutedEventArgs e)
        {
            SubtitleSlider.Value = SubDelay;
        }
        private void Audio_UpButtonClick()
        {
            // Rounding to one decimal keeps repeated steps from drifting: 0.2 + 0.1 gives
            // 0.30000000000000004, which is stored as 0.3. The new value reaches the player
            // through AudioSlider_ValueChanged.
            AudioSlider.Value = Math.Round((AudioSlider.Value + 0.1 ),1);
        }
        private void Audio_DownButtonClick()
        {
            AudioSlider.Value = Math.Round((AudioSlider.Value - 0.1), 1);
        }
        private void Sub_UpButtonClick()
        {
            SubtitleSlider.Value = Math.Round((SubtitleSlider.Value + 0.1), 1);
        }

        private void Sub_DownButtonClick()
        {
            SubtitleSlider.Value = Math.Round((SubtitleSlider.Value - 0.1), 1);
        }
    }


}
