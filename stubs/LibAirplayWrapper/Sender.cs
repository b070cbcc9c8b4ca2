// Stand-in for LibAirplayWrapper's sender: it finds AirPlay devices on the network and plays the
// player's files on them. Browsing finds no device here, so ServerFound, ServerLost,
// ServerResolved and ClientEvent are never raised and the sender is never connected; Play, Seek,
// Stop and Close only keep the sender's state.

using System;

namespace LibAirplayWrapper
{
    /// <summary>
    /// State of the sender's connection to a device.
    /// </summary>
    public enum ClientEventType
    {
        CE_STATUS_DISCONNECTED,
        CE_STATUS_CONNECTING,
        CE_STATUS_CONNECTED,
        CE_STATUS_BUFFERING,
        CE_END_PHOTO_STREAM,
        CE_END_VIDEO_STREAM
    }

    /// <summary>
    /// An AirPlay device found on the network.
    /// </summary>
    public class AirPlayServer
    {
        public string serviceName;
    }

    public class Sender
    {
        /// <summary>
        /// The file being sent, its duration and position in seconds.
        /// </summary>
        public class SenderPlayInfo
        {
            public string File;
            public double Duration;
            public double Position;
        }

        private static Sender sender = new Sender();

#pragma warning disable CS0067 // never raised: browsing finds no device
        public event EventHandler<AirPlayServer> ServerFound;
        public event EventHandler<AirPlayServer> ServerLost;
        public event EventHandler<AirPlayServer> ServerResolved;
        public event EventHandler<ClientEventType> ClientEvent;
#pragma warning restore CS0067

        private AirPlayServer server;
        private SenderPlayInfo playInfo = new SenderPlayInfo();

        public static Sender GetSender()
        {
            return sender;
        }

        /// <summary>
        /// Starts looking for devices; none is found.
        /// </summary>
        public void StartBrowse()
        {
        }

        public void Connect(AirPlayServer airPlayServer)
        {
            server = airPlayServer;
        }

        /// <summary>
        /// Always not connected: no device answers.
        /// </summary>
        public ClientEventType GetStatus()
        {
            return ClientEventType.CE_STATUS_DISCONNECTED;
        }

        public SenderPlayInfo GetSenderPlayInfo()
        {
            return playInfo;
        }

        /// <summary>
        /// Current position and duration of the file being sent, in seconds.
        /// </summary>
        public void GetPosition(ref double current, ref double duration)
        {
            current = playInfo.Position;
            duration = playInfo.Duration;
        }

        /// <summary>
        /// Sends the file from the given position (0..1 of its duration).
        /// </summary>
        public void Play(string path, double position)
        {
            playInfo = new SenderPlayInfo();
            playInfo.File = path;
            playInfo.Position = position * playInfo.Duration;
        }

        /// <summary>
        /// Moves to the given position (0..1 of the duration).
        /// </summary>
        public void Seek(double position)
        {
            playInfo.Position = position * playInfo.Duration;
        }

        /// <summary>
        /// Does nothing: no device is playing the file.
        /// </summary>
        public void Pause()
        {
        }

        /// <summary>
        /// Ends sending; the info got before stays as it was.
        /// </summary>
        public void Stop()
        {
            playInfo = new SenderPlayInfo();
        }

        /// <summary>
        /// Ends sending and leaves the device.
        /// </summary>
        public void Close()
        {
            Stop();
            server = null;
        }
    }
}
