/*
 * Fills a list from RadioPreset.xml and, on a Play click or a double-click, starts the chosen
 * station through the shared VlcPlayer. LoadChannels runs once, in the constructor. A missing or
 * malformed file is logged and leaves the list empty, so Play then does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml.Linq;

namespace TelbeLor
{
    /// <summary>
    /// Lists the preset radio stations shipped in the RadioPreset folder. Picking one starts its
    /// stream and closes the window with DialogResult true; radioChannel is then the station
    /// playing.
    /// </summary>
    public partial class RadioWindow : ToolWindow
    {
        public RadioChannel radioChannel;

        public RadioWindow()
        {
            InitializeComponent();
            ChannelList.ItemsSource = LoadChannels();
            // Preselects the first station so Play works at once; this is skipped when the file
            // gave none.
            if (ChannelList.Items.Count > 0)
            {
                ChannelList.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Reads the Channel elements (Title, Url and an optional Icon) of RadioPreset.xml.
        /// </summary>
        private static List<RadioChannel> LoadChannels()
        {
            List<RadioChannel> channels = new List<RadioChannel>();
            try
            {
                string presetFile = Path.Combine(General.GetInstallPath() + "RadioPreset", "RadioPreset.xml");
                foreach (XElement element in XDocument.Load(presetFile).Root.Elements("Channel"))
                {
                    // A missing attribute yields null, since the explicit string conversion of a
                    // null XAttribute returns null.
                    channels.Add(new RadioChannel
                    {
                        Title = (string)element.Attribute("Title"),
                        Url = (string)element.Attribute("Url"),
                        Icon = (string)element.Attribute("Icon"),
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelperNameSpace.LogHelper.WriteLog(string.Format("Load radio preset failed, {0}", ex.Message));
            }

            return channels;
        }

        private void PlaySelected()
        {
            RadioChannel channel = ChannelList.SelectedItem as RadioChannel;
            if (channel == null)
            {
                return;
            }

            radioChannel = channel;
            // Position 0 starts the stream from its beginning, because VlcPlayer sets Position
            // only when the value is above 0.
            VlcPlayer.GetInstance().PlayUrl(channel.Url, 0f);
            // Setting DialogResult closes a window shown with ShowDialog; by then radioChannel
            // already holds the station.
            DialogResult = true;
        }

        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            PlaySelected();
        }

        private void ChannelList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PlaySelected();
        }
    }
}
