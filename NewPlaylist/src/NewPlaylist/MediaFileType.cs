/*
 * Classifies a media file as video, audio or unknown, with uppercase aliases.
 */
namespace NewPlaylist
{
    public enum MediaFileType
    {
        Video = 0x0,
        Audio = 0x1,
        Unknown = 1000,
        VIDEO = Video,
        AUDIO = Audio,
        BOTH = Unknown,
        YDDownload = Unknown
    }
}
