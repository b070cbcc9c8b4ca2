// Stand-in for the libVLC wrapper (renders nothing): media interfaces. A parsed media reports no
// tracks, no metadata and no duration, so callers fall back to their own probe.
using Declarations.Events;

namespace Declarations.Media
{
    public interface IMedia
    {
        string Input { get; }
        MediaState State { get; }
        void Parse(bool async);
        MediaTrack[] TracksInfoEx { get; }
        void AddOptions(params string[] options);
        IMediaEvents Events { get; }
    }

    public interface IMediaFromFile : IMedia
    {
        string GetMetaData(MetaDataType dataType);
        /// <summary>Milliseconds.</summary>
        long Duration { get; }
    }
}
