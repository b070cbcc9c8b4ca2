/*
 * Stream records of a media file. The abstract base carries the columns that every StreamTable row
 * has, and each subclass adds its own columns and fixes Type. MediaFileInfo.Insert writes that
 * Type, and MediaFileInfo.Load reads it back to choose the subclass.
 */
namespace NewPlaylist
{
    /// <summary>
    /// One stream of a media file, stored as a StreamTable row whose Type is a MediaStreamType.
    /// </summary>
    public abstract class MediaStream
    {
        public int ID { get; set; }
        public uint Index { get; set; }
        public string Codec { get; set; }
        public string Language { get; set; }
        public string Description { get; set; }
        public uint Bitrate { get; set; }

        /// <summary>
        /// Read-only and fixed by each subclass, so the stored Type cannot disagree with the
        /// object's class.
        /// </summary>
        public abstract MediaStreamType Type { get; }
    }

    public class VideoStream : MediaStream
    {
        public uint Width { get; set; }
        public uint Height { get; set; }
        public uint Frame_rate_num { get; set; }
        public uint Frame_rate_den { get; set; }

        public override MediaStreamType Type
        {
            get { return MediaStreamType.Video; }
        }
    }

    public class AudioStream : MediaStream
    {
        public uint Channel { get; set; }
        public uint Rate { get; set; }

        public override MediaStreamType Type
        {
            get { return MediaStreamType.Audio; }
        }
    }

    public class SubtitleStream : MediaStream
    {
        /// <summary>
        /// Written to StreamTable's Encoding column; the other stream kinds store NULL there.
        /// </summary>
        public string Encoding { get; set; }

        public override MediaStreamType Type
        {
            get { return MediaStreamType.Subtitle; }
        }
    }
}
