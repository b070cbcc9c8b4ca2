// Stand-in for the libVLC wrapper (renders nothing): the event arguments and event interfaces.
using System;

namespace Declarations.Events
{
    public class MediaStateChange : EventArgs
    {
        public MediaState NewState { get; set; }
    }

    public class MediaDurationChange : EventArgs
    {
        /// <summary>Milliseconds.</summary>
        public long NewDuration { get; set; }
    }

    public class MediaPlayerPositionChanged : EventArgs
    {
        /// <summary>0..1</summary>
        public float NewPosition { get; set; }
    }

    public class MediaPlayerTimeChanged : EventArgs
    {
        /// <summary>Milliseconds.</summary>
        public long NewTime { get; set; }
    }

    public class MediaPlayerTitleChanged : EventArgs
    {
        public int NewTitle { get; set; }
    }

    public class MediaPlayerMediaChanged : EventArgs
    {
        public Declarations.Media.IMedia NewMedia { get; set; }
    }

    public interface IMediaEvents
    {
        event EventHandler<MediaStateChange> StateChanged;
        event EventHandler<MediaDurationChange> DurationChanged;
    }

    public interface IMediaPlayerEvents
    {
        event EventHandler<MediaPlayerPositionChanged> PlayerPositionChanged;
        event EventHandler<MediaPlayerTimeChanged> TimeChanged;
        event EventHandler<MediaPlayerMediaChanged> MediaChanged;
        event EventHandler<MediaPlayerTitleChanged> PlayerTitleChanged;
        event EventHandler PlayerPlaying;
        event EventHandler PlayerPaused;
        event EventHandler PlayerStopped;
        event EventHandler PlayerEndReached;
        event EventHandler PlayerEncounteredError;
    }
}
