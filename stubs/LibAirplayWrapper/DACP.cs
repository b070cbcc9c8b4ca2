// Stand-in for LibAirplayWrapper's DACP part: the lookup of the remote-control service of the
// device playing audio to the receiver, which gives the player the device's host name. No device
// connects, so the lookup never finds one and OnFindDACPServerName is never called.

using System;

namespace LibAirplayWrapper
{
    /// <summary>
    /// A device's remote-control service, e.g. host name "Phone.local." in domain "local.".
    /// </summary>
    public class DacpService
    {
        public string hostName;
        public string domain;
    }

    public class DACP
    {
        private static DACP dacp = new DACP();

        public Action<DacpService> OnFindDACPServerName;

        public static DACP GetDacp()
        {
            return dacp;
        }
    }
}
