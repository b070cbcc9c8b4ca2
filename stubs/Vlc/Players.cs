// Stand-in for the libVLC wrapper (renders nothing): the player interface.
using System;
using System.Collections.Generic;
using Declarations.Events;
using Declarations.Media;

namespace Declarations.Players
{
    public interface IDiskPlayer
    {
        void Open(IMedia media);
        void Play();
        void Pause();
        void Stop();
        /// <summary>0..1</summary>
        float Position { get; set; }
        /// <summary>Milliseconds.</summary>
        long Time { get; set; }
        /// <summary>Milliseconds.</summary>
        long Length { get; }
        int Volume { get; set; }
        bool IsSeekable { get; }
        bool IsPlaying { get; }
        IntPtr WindowHandle { get; set; }
        IMediaPlayerEvents Events { get; }
        IAdjust Adjust { get; }
        void Equalizer(string presetName);
        string CropGeometry { get; set; }
        void SetDeinterlaceMode(DeinterlaceMode mode);
        void DisableDeinterlace();
        int Channel { get; set; }
        void TakeSnapShot(uint num, string path);
        bool SetSubtitleFile(string path);
        int ChapterCount { get; }
        int TitleCount { get; }
        int Chapter { get; set; }
        int Title { get; set; }
        int SubTitle { get; set; }
        int AudioTrack { get; set; }
        int VideoTrack { get; set; }
        IEnumerable<TrackDescription> GetChapterDescription(int title);
        IEnumerable<TrackDescription> SubtitleTracksInfo { get; }
        IEnumerable<TrackDescription> AudioTracksInfo { get; }
        IEnumerable<TrackDescription> VideoTracksInfo { get; }
        IEnumerable<TrackDescription> TitleInfo { get; }
        /// <summary>Microseconds.</summary>
        long Delay { get; set; }
        /// <summary>Microseconds.</summary>
        long SubDelay { get; set; }
    }
}
