/*
 * Sends usage events through the inherited statistics methods; Instance is a lazily created
 * singleton. Start first calls Init with the product name and the account's user ID. If the
 * install.ini marker exists in the config folder, it reports Install for a new user or Upgrade
 * otherwise, with the major.minor.build version. It then deletes the marker so that report is sent
 * once. Unless the process was started with -auto, it reports Open and, when enough days have
 * passed since LastUsed, a DAU.
 */
using LogHelperNameSpace;
using System;
using System.Windows;
using System.IO;

namespace TelbeLor
{
    public class Statistics : UsersOperatingStatistics
    {
        /// <summary>
        /// volatile so that a thread reading outside the lock sees a fully constructed instance
        /// once another thread has assigned it.
        /// </summary>
        private static volatile Statistics _instance = null;
        private static object syncLock = new object();
        private Statistics() { 
        }
        public static Statistics Instance{
            get {
                if (_instance == null)
                {
                    lock (syncLock)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance while this one waited.
                        if (null == _instance)
                        {
                            _instance = new Statistics();
                        }
                    }
                }
                return _instance;
            }
        }
        public void Start(){
            try{
                Init("UA-XXXXXXXX-X", "win-"+General.GetProductName(), Account.Instance.UserID);
                string fileName = General.GetConfigPath() + "install.ini";
                if (File.Exists(fileName))
                {
                    int major = 0,minor=0,build=0;
                    General.GetVersion(ref major, ref minor, ref build);
                    string sVersion = string.Format("{0}.{1}.{2}", major, minor, build);
                    if (Account.Instance.NewUser)
                    {
                        // NewUser is cleared and saved straight away, so later runs with a fresh
                        // marker report Upgrade instead.
                        Install(sVersion);
                        Account.Instance.NewUser = false;
                        Account.Instance.Save();
                    }
                    else {
                        Upgrade(sVersion);
                    }
                    File.Delete(fileName);
                }
                string[] cmdLines = System.Environment.GetCommandLineArgs();
                bool bIsAutoRun = false;
                foreach (string cmdLine in cmdLines)
                {
                    if (cmdLine.Equals("-auto"))
                    {
                        bIsAutoRun = true;
                        break;
                    }
                }
                // Only an exact "-auto" argument suppresses Open and DAU.
                if (!bIsAutoRun)
                {
                    Open(OpenType.user);
                    TimeSpan ts = DateTime.Now - Account.Instance.LastUsed;
                    // Days counts whole days only, so 36 hours gives 1 and sends nothing, while 49
                    // hours gives 2 and sends DAU.
                    if (ts.Days > 1)
                    {
                        DAU();
                        Account.Instance.LastUsed = DateTime.Now;
                        Account.Instance.Save();
                    }
                }

            }catch (System.Exception ex){
                // Any failure is logged and swallowed, so startup continues without statistics.
                LogHelper.WriteLog(string.Format("Statistics start failed, {0}",ex.Message));
            }
        }
    }
}
