// Stand-in for the libVLC wrapper (renders nothing): the factory, the media and the player.
// They keep state and raise the player's events; no engine runs and nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using Declarations;
using Declarations.Events;
using Declarations.Media;
using Declarations.Players;

namespace Implementation
{
    public class MediaPlayerFactory : IMediaPlayerFactory
    {
        private string[] _Args;

        /// <summary>
        /// args are libVLC command-line options; they are kept, not interpreted.
        /// </summary>
        public MediaPlayerFactory(string[] args, bool findLibvlc, bool enableLog)
        {
            _Args = args;
        }

        public T CreatePlayer<T>()
        {
            return (T)(object)new DiskPlayer();
        }

        public T CreateMedia<T>(string input, params string[] options)
        {
            MediaFromFile media = new MediaFromFile(input);
            media.AddOptions(options);
            return (T)(object)media;
        }
    }

    /// <summary>
    /// The engine's progress dialogs. The stand-in never raises them.
    /// </summary>
    public class Dialogs
    {
        public delegate void StartProgressDialogEventHandle(string title, string message, string cancel);
        public delegate void DestrayProgressDialogEventHandle();

        public event StartProgressDialogEventHandle StartProgressDialog;
        public event DestrayProgressDialogEventHandle DestrayProgressDialog;

        public Dialogs(IMediaPlayerFactory factory)
        {
        }
    }

    internal class MediaFromFile : IMediaFromFile, IMediaEvents
    {
        private string _Input;
        private MediaState _State = MediaState.NothingSpecial;
        private List<string> _Options = new List<string>();

        public event EventHandler<MediaStateChange> StateChanged;
        public event EventHandler<MediaDurationChange> DurationChanged;

        public MediaFromFile(string input)
        {
            _Input = input;
        }

        public string Input { get { return _Input; } }
        public MediaState State { get { return _State; } }
        public IMediaEvents Events { get { return this; } }

        /// <summary>Nothing is parsed: no tracks, no metadata, no duration.</summary>
        public void Parse(bool async)
        {
        }

        public MediaTrack[] TracksInfoEx { get { return null; } }

        public void AddOptions(params string[] options)
        {
            if (options != null)
            {
                _Options.AddRange(options);
            }
        }

        public string GetMetaData(MetaDataType dataType)
        {
            return null;
        }

        public long Duration { get { return 0; } }

        /// <summary>
        /// True for a path on disk, false for an address such as http://... or dvd:///D:\.
        /// </summary>
        internal bool IsLocalPath
        {
            get { return !string.IsNullOrEmpty(_Input) && !_Input.Contains("://"); }
        }

        internal void SetState(MediaState state)
        {
            _State = state;
            if (StateChanged != null)
            {
                StateChanged(this, new MediaStateChange { NewState = state });
            }
        }

        internal void SendDuration()
        {
            if (DurationChanged != null)
            {
                DurationChanged(this, new MediaDurationChange { NewDuration = Duration });
            }
        }
    }

    internal class Adjust : IAdjust
    {
        public bool Enabled { get; set; }
        // The engine's neutral picture: no change until the user moves a slider.
        public float Contrast { get; set; } = 1;
        public float Brightness { get; set; } = 1;
        public float Hue { get; set; }
        public float Saturation { get; set; } = 1;
        public float Gamma { get; set; } = 1;
    }

    internal class DiskPlayer : IDiskPlayer, IMediaPlayerEvents
    {
        private MediaFromFile _Media;
        private float _Position;
        private IAdjust _Adjust = new Adjust();

        public event EventHandler<MediaPlayerPositionChanged> PlayerPositionChanged;
        public event EventHandler<MediaPlayerTimeChanged> TimeChanged;
        public event EventHandler<MediaPlayerMediaChanged> MediaChanged;
        public event EventHandler<MediaPlayerTitleChanged> PlayerTitleChanged;
        public event EventHandler PlayerPlaying;
        public event EventHandler PlayerPaused;
        public event EventHandler PlayerStopped;
        public event EventHandler PlayerEndReached;
        public event EventHandler PlayerEncounteredError;

        public IMediaPlayerEvents Events { get { return this; } }
        public IAdjust Adjust { get { return _Adjust; } }

        private MediaState State
        {
            get { return _Media == null ? MediaState.NothingSpecial : _Media.State; }
        }

        private static void Raise(EventHandler handler, object sender)
        {
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }

        public void Open(IMedia media)
        {
            _Media = media as MediaFromFile;
            _Position = 0;
            if (MediaChanged != null)
            {
                MediaChanged(this, new MediaPlayerMediaChanged { NewMedia = media });
            }
            if (_Media != null)
            {
                _Media.SetState(MediaState.Opening);
            }
        }

        public void Play()
        {
            if (_Media == null)
            {
                return;
            }
            if (_Media.IsLocalPath && !File.Exists(_Media.Input))
            {
                _Media.SetState(MediaState.Error);
                Raise(PlayerEncounteredError, this);
                return;
            }
            _Media.SetState(MediaState.Opening);
            _Media.SetState(MediaState.Playing);
            Raise(PlayerPlaying, this);
            _Media.SendDuration();
        }

        public void Pause()
        {
            if (State == MediaState.Playing)
            {
                _Media.SetState(MediaState.Paused);
                Raise(PlayerPaused, this);
            }
            else if (State == MediaState.Paused)
            {
                _Media.SetState(MediaState.Playing);
                Raise(PlayerPlaying, this);
            }
        }

        public void Stop()
        {
            if (_Media == null)
            {
                return;
            }
            _Media.SetState(MediaState.Stopped);
            Raise(PlayerStopped, this);
        }

        public float Position
        {
            get { return _Position; }
            set
            {
                _Position = value;
                SendPosition();
            }
        }

        public long Time
        {
            get { return (long)(_Position * Length); }
            set
            {
                _Position = Length > 0 ? (float)value / Length : 0;
                SendPosition();
            }
        }

        private void SendPosition()
        {
            if (PlayerPositionChanged != null)
            {
                PlayerPositionChanged(this, new MediaPlayerPositionChanged { NewPosition = _Position });
            }
            if (TimeChanged != null)
            {
                TimeChanged(this, new MediaPlayerTimeChanged { NewTime = Time });
            }
            if (_Position >= 1 && _Media != null)
            {
                _Media.SetState(MediaState.Ended);
                Raise(PlayerEndReached, this);
            }
        }

        public long Length { get { return _Media == null ? 0 : _Media.Duration; } }
        public int Volume { get; set; }
        public bool IsSeekable { get { return _Media != null; } }
        public bool IsPlaying { get { return State == MediaState.Playing; } }
        public IntPtr WindowHandle { get; set; }

        private string _EqualizerPreset = "Default";
        public void Equalizer(string presetName)
        {
            _EqualizerPreset = presetName;
        }

        public string CropGeometry { get; set; }

        private DeinterlaceMode? _Deinterlace;
        public void SetDeinterlaceMode(DeinterlaceMode mode)
        {
            _Deinterlace = mode;
        }

        public void DisableDeinterlace()
        {
            _Deinterlace = null;
        }

        public int Channel { get; set; }

        /// <summary>Nothing is rendered, so no snapshot is written.</summary>
        public void TakeSnapShot(uint num, string path)
        {
        }

        public bool SetSubtitleFile(string path)
        {
            return File.Exists(path);
        }

        public int ChapterCount { get { return 0; } }
        public int TitleCount { get { return 0; } }
        public int Chapter { get; set; }
        public int Title { get; set; }
        public int SubTitle { get; set; }
        public int AudioTrack { get; set; }
        public int VideoTrack { get; set; }

        public IEnumerable<TrackDescription> GetChapterDescription(int title)
        {
            return new List<TrackDescription>();
        }

        public IEnumerable<TrackDescription> SubtitleTracksInfo { get { return new List<TrackDescription>(); } }
        public IEnumerable<TrackDescription> AudioTracksInfo { get { return new List<TrackDescription>(); } }
        public IEnumerable<TrackDescription> VideoTracksInfo { get { return new List<TrackDescription>(); } }
        public IEnumerable<TrackDescription> TitleInfo { get { return new List<TrackDescription>(); } }

        public long Delay { get; set; }
        public long SubDelay { get; set; }
    }
}
