// Stand-in for GoogleTracker, the analytics service client that UsersOperatingStatistics uses to
// report installs and file opens. It is in namespace TelbeLor because the player uses it
// unqualified from there. This stand-in keeps what it is given and sends nothing.

namespace TelbeLor
{
    /// <summary>
    /// Kind of usage event; the member name is sent as the event's action.
    /// </summary>
    public enum EventType
    {
        Install,
        Open
    }

    public class GoogleTracker
    {
        private string trackingId;
        private string userId;

        public GoogleTracker(string trackingId, string userId)
        {
            this.trackingId = trackingId;
            this.userId = userId;
        }

        /// <summary>
        /// Sends nothing: no analytics service is reached from this stand-in.
        /// </summary>
        public void trackEvent(string category, string action, string label, string value)
        {
        }
    }
}
