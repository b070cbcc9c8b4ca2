/*
 * Kinds of stream within a media file: video, audio or subtitle, numbered 0 to 2.
 */
namespace NewPlaylist
{
    public enum MediaStreamType
    {
        Video,
        Audio,
        Subtitle,
    }
}
