// Stand-in for LibAirplayWrapper, the AirPlay library the player uses to receive AirPlay audio,
// video and screen mirroring from other devices. This is the receiver side: StartServer starts
// it (it records the name, config path and port), but no device ever connects, so none of the
// handlers below is ever called and there is no session to send commands or events to.

using System;
using System.Drawing;

namespace LibAirplayWrapper
{
    /// <summary>
    /// Video commands a sending device gives the receiver.
    /// </summary>
    public enum VideoControlCMD
    {
        pause,
        play,
        stop
    }

    /// <summary>
    /// Remote-control (DACP) commands the receiver sends back to the device playing audio to it.
    /// </summary>
    public enum DacpCmd
    {
        CtrlInt_ScrubFF,
        CtrlInt_MuteToggle,
        CtrlInt_Pause,
        previtem,
        pause,
        PauseCmd
    }

    /// <summary>
    /// Artist and title of the audio a device sends.
    /// </summary>
    public class MP3TAG
    {
        public string artist;
        public string title;
    }

    public class Airplay
    {
        // Called by the receiver when a device does something; the player sets them.
        public Action NoBonjourServerHandle;
        public Action StartAirPlayHandle;
        public Action<string, double> VideoPlayHandle;
        public Action<VideoControlCMD> VideoControlHandle;
        public Action<double> VideoSeekHandle;
        public Action<int, int> AudioPlayHandle;
        public Action<Image> AudioImageHandle;
        public Action<MP3TAG> AudioMetadataHandle;
        public Action<float> AudioVolumeChangeHandle;
        public Action AudioDestroyHandle;
        public Action AudioPauseHandle;
        public Action AudioStartHandle;
        public Action<string> RecordFinishHandle;
        public Action<int> ScreenMirrorStartHandle;

        private string serverName;
        private string configPath;
        private int port;
        private string savePath;
        private double audioProgress;
        private float videoProgress;
        private long videoDuration;

        public Airplay()
        {
        }

        /// <summary>
        /// Starts the receiver under the given name on the given port. Always succeeds.
        /// </summary>
        public bool StartServer(string name, string configPath, int port)
        {
            this.serverName = name;
            this.configPath = configPath;
            this.port = port;
            return true;
        }

        /// <summary>
        /// Stops the receiver: it no longer runs under any name.
        /// </summary>
        public void StopServer()
        {
            serverName = null;
        }

        /// <summary>
        /// Folder where screen mirroring recordings would be saved.
        /// </summary>
        public void SetSavePath(string path)
        {
            savePath = path;
        }

        /// <summary>
        /// Does nothing: no device is playing audio to the receiver.
        /// </summary>
        public void SendAudioCmd(DacpCmd cmd)
        {
        }

        /// <summary>
        /// Does nothing: no device is playing video to the receiver.
        /// </summary>
        public void SendEvent(string state)
        {
        }

        /// <summary>
        /// Does nothing: there is no audio (RAOP) session to close.
        /// </summary>
        public void CloseRaop()
        {
        }

        public double GetAudioProgress()
        {
            return audioProgress;
        }

        /// <summary>
        /// 0: no device is playing audio to the receiver, so there is no duration.
        /// </summary>
        public double GetAudioDuration()
        {
            return 0;
        }

        public void SetAudioProgress(double progress)
        {
            audioProgress = progress;
        }

        public void SetVideoProgress(float position)
        {
            videoProgress = position;
        }

        public void SetVideoDuration(long duration)
        {
            videoDuration = duration;
        }
    }
}
