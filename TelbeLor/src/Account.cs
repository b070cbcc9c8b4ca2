/*
 * Keeps one shared user record for the process. The first read of Instance loads it from
 * User.config in the config folder by deserializing XML. If the file is absent or the result is
 * null, it creates a new record with a fresh identifier and NewUser set. Double-checked locking on
 * syncObject ensures only one thread builds the instance. Save serializes that shared instance
 * back to the same file.
 */
using System;
using System.IO;

namespace TelbeLor
{
    public class Account
    {
        private Account() {}

        /// <summary>
        /// Volatile so the unlocked null check in Instance sees the value that another thread
        /// published inside the lock.
        /// </summary>
        private static volatile Account _instance = null;

        private static object syncObject = new object();

        public static Account Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (syncObject)
                    {
                        if (_instance == null)
                        {
                            var userConfigFile = General.GetConfigPath() + "User.config";
                            if (File.Exists(userConfigFile))
                            {
                                var userFileText = File.ReadAllText(userConfigFile);
                                _instance = Upgrade.XmlSerializerHelper.XmlDeserialize<Account>(userFileText);
                            }

                            // Also reached when deserialization yields null, so a readable file
                            // without a usable record still produces a fresh one.
                            if (_instance == null)
                            {
                                _instance = new Account();
                                // The "N" format gives 32 hex digits with no hyphens.
                                _instance.UserID = Guid.NewGuid().ToString("N");
                                _instance.NewUser = true;
                                _instance.LastUsed = DateTime.MinValue;
                            }
                        }
                    }
                }
                return _instance;
            }
        }

        public string UserID;
        public bool NewUser;
        public DateTime LastUsed;

        /// <summary>
        /// Writes the static instance, not necessarily this object, and does nothing if Instance
        /// was never read.
        /// </summary>
        public void Save()
        {
            if (_instance != null)
            {
                var userConfigFile = General.GetConfigPath() + "User.config";
                var userXmlText = Upgrade.XmlSerializerHelper.XmlSerialize(_instance);
                File.WriteAllText(userConfigFile, userXmlText);
            }
        }
    }
}
