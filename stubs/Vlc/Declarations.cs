// Stand-in for the libVLC wrapper (renders nothing): enums, track descriptions and the factory
// and adjust interfaces.
namespace Declarations
{
    public enum MediaState { NothingSpecial, Opening, Buffering, Playing, Paused, Stopped, Ended, Error }

    public enum TrackType { Audio, Video, Text, Unknown }

    public enum MetaDataType { Title, Artist, Album }

    public enum DeinterlaceMode { Discard, Blend, Mean, Bob, Linear, X, Yadif, Yadif2x }

    public class MediaTrack
    {
        public TrackType TrackType { get; set; }
        public string Codec { get; set; }
        public int Id { get; set; }
        public string Language { get; set; }
        public string Description { get; set; }
        public uint Bitrate { get; set; }
    }

    public class VideoTrack : MediaTrack
    {
        public uint Width { get; set; }
        public uint Height { get; set; }
        public uint Frame_rate_num { get; set; }
        public uint Frame_rate_den { get; set; }
    }

    public class AudioTrack : MediaTrack
    {
        public uint Channels { get; set; }
        public uint Rate { get; set; }
    }

    public class SubtitlesTrack : MediaTrack
    {
        public string Encoding { get; set; }
    }

    public class TrackDescription
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public interface IMediaPlayerFactory
    {
        T CreatePlayer<T>();
        T CreateMedia<T>(string input, params string[] options);
    }

    public interface IAdjust
    {
        bool Enabled { get; set; }
        float Contrast { get; set; }
        float Brightness { get; set; }
        float Hue { get; set; }
        float Saturation { get; set; }
        float Gamma { get; set; }
    }
}
