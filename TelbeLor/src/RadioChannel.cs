namespace TelbeLor
{
    /// <summary>
    /// One preset radio station, as listed in RadioPreset\RadioPreset.xml under the install path.
    /// </summary>
    public class RadioChannel
    {
        public string Title { get; set; }

        /// <summary>
        /// The stream address played by the engine.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// An image file name in the RadioPreset folder; null means the channel has no icon.
        /// </summary>
        public string Icon { get; set; }
    }
}
