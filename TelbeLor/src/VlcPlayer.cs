using System;
using System.Collections.Generic;
using System.IO;
using Declarations;
using Declarations.Events;
using Declarations.Media;
using Declarations.Players;
using Implementation;

namespace TelbeLor
{
    /// <summary>
    /// The one player over the video engine. It owns the engine factory, the player and the
    /// media now open, and passes the media's state and duration changes on to its own events.
    /// </summary>
    public class VlcPlayer
    {
        private static VlcPlayer instance;
        private static readonly object instanceLock = new object();

        private IMediaPlayerFactory m_factory;
        public IDiskPlayer m_player;
        /// <summary>
        /// The media now open; null until the first Play or PlayUrl.
        /// </summary>
        public IMedia m_media;
        public Implementation.Dialogs dialogHandler;

        /// <summary>
        /// The open media's state changes (Opening, Playing, Paused, Stopped, Ended, Error...).
        /// </summary>
        public event EventHandler<MediaStateChange> StateChanged;
        /// <summary>
        /// The open media's duration in ms, raised when the engine learns it after playback starts.
        /// </summary>
        public event EventHandler<MediaDurationChange> DurationChanged;

        /// <summary>
        /// The engine's values of --subsdec-encoding, in the order of the subtitle encoding list;
        /// SettingConfigXml.VlcCodepage is a position in it, and 0 keeps the engine's default.
        /// </summary>
        private static readonly string[] SubtitleEncodings = {
            "", "system", "UTF-8", "UTF-16", "UTF-16BE", "UTF-16LE", "GB18030", "ISO-8859-15",
            "Windows-1252", "IBM850", "ISO-8859-2", "Windows-1250", "ISO-8859-3", "ISO-8859-10",
            "Windows-1251", "KOI8-R", "KOI8-U", "ISO-8859-6", "Windows-1256", "ISO-8859-7",
            "Windows-1253", "ISO-8859-8", "Windows-1255", "ISO-8859-9", "Windows-1254",
            "ISO-8859-11", "Windows-874", "ISO-8859-13", "Windows-1257", "ISO-8859-14",
            "ISO-8859-16", "ISO-2022-CN-EXT", "EUC-CN", "ISO-2022-JP-2", "EUC-JP", "Shift_JIS",
            "CP949", "ISO-2022-KR", "Big5", "ISO-2022-TW", "Big5-HKSCS", "VISCII", "Windows-1258" };

        /// <summary>
        /// The engine's values of --freetype-rel-fontsize (Smaller, Small, Normal, Large, Larger);
        /// SettingConfigXml.VlcFontSize is a position in it.
        /// </summary>
        private static readonly int[] SubtitleRelativeFontSizes = { 20, 18, 16, 12, 6 };

        private VlcPlayer()
        {
            m_factory = new MediaPlayerFactory(GetEngineArgs(), true, false);
            m_player = m_factory.CreatePlayer<IDiskPlayer>();
            dialogHandler = new Implementation.Dialogs(m_factory);
        }

        public static VlcPlayer GetInstance()
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new VlcPlayer();
                }

                return instance;
            }
        }

        /// <summary>
        /// The subtitle settings are the engine's start-up options, so a change takes effect on
        /// the next start of the player.
        /// </summary>
        private static string[] GetEngineArgs()
        {
            List<string> args = new List<string>();
            SettingConfigXml xml = SettingConfigXml.GetInstance();
            if (xml == null)
            {
                return args.ToArray();
            }

            args.Add("--freetype-font=" + xml.VlcFontFamily);
            if (xml.VlcFontSize >= 0 && xml.VlcFontSize < SubtitleRelativeFontSizes.Length)
            {
                args.Add("--freetype-rel-fontsize=" + SubtitleRelativeFontSizes[xml.VlcFontSize]);
            }
            args.Add("--freetype-color=" + GetRgb(xml.VlcFontFreeTypeColor));
            args.Add("--freetype-opacity=" + xml.VlcFontFreeTypeOpacity);
            args.Add("--freetype-background-color=" + GetRgb(xml.VlcFontFreeBackgroundColor));
            args.Add("--freetype-background-opacity=" + xml.VlcFontBackgroundOpacity);
            if (xml.VlcFontAutoDetectFuzzy >= 0)
            {
                args.Add("--sub-autodetect-fuzzy=" + xml.VlcFontAutoDetectFuzzy);
            }
            if (xml.VlcCodepage > 0 && xml.VlcCodepage < SubtitleEncodings.Length)
            {
                args.Add("--subsdec-encoding=" + SubtitleEncodings[xml.VlcCodepage]);
            }

            return args.ToArray();
        }

        /// <summary>
        /// "#AARRGGBB" to the engine's 0xRRGGBB colour number; the alpha is the separate opacity.
        /// </summary>
        private static int GetRgb(string color)
        {
            System.Windows.Media.Color c = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(color);
            return (c.R << 16) | (c.G << 8) | c.B;
        }

        /// <summary>
        /// The state of the media now open; NothingSpecial before anything was opened.
        /// </summary>
        public MediaState PlayingState
        {
            get
            {
                IMedia media = m_media;
                return media == null ? MediaState.NothingSpecial : media.State;
            }
        }

        public void SetHandle(IntPtr handle)
        {
            m_player.WindowHandle = handle;
        }

        /// <summary>
        /// Plays a local file from position (0..1). A folder, such as a disc drive "D:\" or a
        /// folder holding VIDEO_TS, is opened as a DVD.
        /// </summary>
        public void Play(string pathOrDvd, float position)
        {
            string input = Directory.Exists(pathOrDvd) ? "dvd:///" + pathOrDvd : pathOrDvd;
            Open(input, position);
        }

        /// <summary>
        /// Plays a network address from position (0..1).
        /// </summary>
        public void PlayUrl(string url, float position)
        {
            Open(url, position);
        }

        /// <summary>
        /// Opens a new media for input with the current rotation and plays it. The previous
        /// media's events are released first, so its end is not reported as the new one's.
        /// </summary>
        private void Open(string input, float position)
        {
            if (m_media != null)
            {
                m_media.Events.StateChanged -= Media_StateChanged;
                m_media.Events.DurationChanged -= Media_DurationChanged;
            }

            IMedia media = m_factory.CreateMedia<IMedia>(input);
            string[] rotateOptions = GetRotateOptions();
            if (rotateOptions.Length > 0)
            {
                media.AddOptions(rotateOptions);
            }

            media.Events.StateChanged += Media_StateChanged;
            media.Events.DurationChanged += Media_DurationChanged;
            m_media = media;

            m_player.Open(media);
            m_player.Play();
            if (position > 0f)
            {
                m_player.Position = position;
            }
        }

        /// <summary>
        /// The engine's transform filter options for PublicStaticParams.VlcRotateType; none for
        /// Default.
        /// </summary>
        private static string[] GetRotateOptions()
        {
            string type;
            switch (PublicStaticParams.VlcRotateType)
            {
                case PublicStaticParams.RotateType.Transform90:
                    type = "90";
                    break;
                case PublicStaticParams.RotateType.Transform180:
                    type = "180";
                    break;
                case PublicStaticParams.RotateType.Transform270:
                    type = "270";
                    break;
                case PublicStaticParams.RotateType.Hflip:
                    type = "hflip";
                    break;
                case PublicStaticParams.RotateType.Vflip:
                    type = "vflip";
                    break;
                case PublicStaticParams.RotateType.Transpose:
                    type = "transpose";
                    break;
                case PublicStaticParams.RotateType.Antitranspose:
                    type = "antitranspose";
                    break;
                default:
                    return new string[0];
            }

            return new string[] { ":video-filter=transform", ":transform-type=" + type };
        }

        private void Media_StateChanged(object sender, MediaStateChange e)
        {
            if (StateChanged != null)
            {
                StateChanged(this, e);
            }
        }

        private void Media_DurationChanged(object sender, MediaDurationChange e)
        {
            if (DurationChanged != null)
            {
                DurationChanged(this, e);
            }
        }

        /// <summary>
        /// Toggles between playing and paused.
        /// </summary>
        public void Pause()
        {
            m_player.Pause();
        }

        public void Stop()
        {
            m_player.Stop();
        }

        /// <summary>
        /// Applies PublicStaticParams.VlcRotateType. The engine takes the transform only when a
        /// media is opened, so the media now playing or paused is opened again at its position.
        /// </summary>
        public void Rotate()
        {
            MediaState state = PlayingState;
            if (state == MediaState.Playing || state == MediaState.Paused)
            {
                Open(m_media.Input, m_player.Position);
            }
        }

        /// <summary>
        /// position runs from 0 to 1.
        /// </summary>
        public void SetPosition(float position)
        {
            m_player.Position = position;
        }

        public void SetVolume(int volume)
        {
            m_player.Volume = volume;
        }

        public void SetDeinterlace(DeinterlaceMode mode)
        {
            m_player.SetDeinterlaceMode(mode);
        }

        public void DisableDeinterlace()
        {
            m_player.DisableDeinterlace();
        }

        /// <summary>
        /// geometry is a ratio such as "16:9"; null removes the crop.
        /// </summary>
        public void SetCrop(string geometry)
        {
            m_player.CropGeometry = geometry;
        }

        public void SetChannel(int channel)
        {
            m_player.Channel = channel;
        }

        public void SnapShot(string path)
        {
            m_player.TakeSnapShot(0, path);
        }

        public void SetSubtitleFile(string path)
        {
            m_player.SetSubtitleFile(path);
        }

        public void SetVideoTrack(int id)
        {
            m_player.VideoTrack = id;
        }

        public void SetAudioTrack(int id)
        {
            m_player.AudioTrack = id;
        }

        public void SetSubtitleTrack(int id)
        {
            m_player.SubTitle = id;
        }

        public void SetChapter(int chapter)
        {
            m_player.Chapter = chapter;
        }

        public void SetTitleTrack(int title)
        {
            m_player.Title = title;
        }
    }
}
