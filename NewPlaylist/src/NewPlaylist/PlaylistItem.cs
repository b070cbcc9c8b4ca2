namespace NewPlaylist
{
    /// <summary>
    /// One file in a list held in memory. The owning Playlist's ID is the ListID; mediaFile is
    /// filled in lazily by Load and MediaSeek.
    /// </summary>
    public class PlaylistItem
    {
        private string _PIN;

        public PlaylistItem(MediaFileInfo mediaFile)
        {
            this.mediaFile = mediaFile;
            _PIN = mediaFile.PIN;
        }

        public PlaylistItem(string pin)
        {
            _PIN = pin;
        }

        public string PIN
        {
            get { return _PIN; }
        }

        /// <summary>
        /// OrderIndex
        /// </summary>
        public uint Index { get; set; }

        /// <summary>
        /// True when the current filter hides the item.
        /// </summary>
        public bool Filtered { get; set; }

        public MediaFileInfo mediaFile { get; set; }
    }
}
