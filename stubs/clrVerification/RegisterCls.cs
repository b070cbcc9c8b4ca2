// Stand-in for clrVerification, the client of the registration server that the player's
// RegisterWindow calls to get a licence code for a free registration. The real server cannot be
// reached from here, so this client always refuses: it makes no network call, makes no licence
// code, and returns "", which RegisterWindow shows as its time-out message.

namespace clrVerification
{
    public static class RegisterCls
    {
        /// <summary>
        /// Always returns "" (no answer from the registration server).
        /// </summary>
        public static string Register_Free_SoftWare(string product, string name, string email, string os, string lan, string country, int n)
        {
            return "";
        }
    }
}
