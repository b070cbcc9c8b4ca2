/*
 * Keeps one process-wide record of the last update time and the installed package version, stored
 * as XML in the config directory. It updates the package from PublicStaticParams.YouTubeUpdateUrl.
 * Instance loads the record from YouTube.config or starts an empty one. StartAutoUpgrade arms a
 * DispatcherTimer whose tick starts a worker thread; the worker calls UpgradeNow and re-arms the
 * timer for 24 hours on success or one hour on failure. UpgradeNow orders attempts with a Mutex
 * and, unless forced, skips work within a day of the last update. It then downloads and unpacks
 * the archive synchronously and saves the new version.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using TelbeLor.youtube;

namespace TelbeLor.youtube
{
    /// <summary>
    /// Shape of the youtube_upgrade.config file inside the archive. MinimumVersion must parse as a
    /// System.Version, otherwise UpgradeNow fails through its catch.
    /// </summary>
    public class UpgradeConfig
    {
        public string MinimumVersion;
    }

    public class Upgrade
    {
        #region 非运行期访问的函数与变量

        /// <summary>
        /// The Mutex is unnamed, so it only orders upgrade attempts within this process.
        /// </summary>
        private Upgrade(){
            Upgrading = new Mutex();
            autoUpgradeTimer = new DispatcherTimer();
            autoUpgradeTimer.Tick += new EventHandler(autoUpgradeTimer_Tick);
        }

        private Mutex Upgrading;
        private DispatcherTimer autoUpgradeTimer;
        private static string ConfigPath;


        #endregion

        #region 单例模式

        private static volatile Upgrade thisUpgrade = null;
        private static object syncLock = new object();

        public static Upgrade Instance
        {
            get
            {
                // Double-checked locking: the volatile field lets the unlocked read see a fully
                // built instance, and the lock means only one thread loads the file. ConfigPath is
                // set only here, so SaveConfig depends on Instance having run first.
                if (thisUpgrade == null)
                {
                    lock (syncLock)
                    {
                        if (thisUpgrade == null)
                        {
                            ConfigPath = General.GetConfigPath() + "YouTube.config";//初始化配置文件路径
                            if (File.Exists(ConfigPath))
                            {
                                string txt = File.ReadAllText(ConfigPath);
                                thisUpgrade = global::Upgrade.XmlSerializerHelper.XmlDeserialize<Upgrade>(txt); //反序列化
                            }
                            // Falls back to defaults when the file is missing or deserializes to
                            // null. UpgradeTime of MinValue makes the next non-forced check see
                            // more than a day elapsed.
                            if (null == thisUpgrade)
                            {
                                thisUpgrade = new Upgrade();
                                thisUpgrade.UpgradeTime = DateTime.MinValue;
                                thisUpgrade.Version = "";
                            }
                        }
                    }
                }
                return thisUpgrade;
            }
        }


        #endregion

        /// <summary>
        /// 上次升级的时间
        /// </summary>
        public DateTime UpgradeTime;
        /// <summary>
        /// 当前版本
        /// </summary>
        public string Version;

        /// <summary>
        /// 把配置写到文件
        /// </summary>
        public void SaveConfig()
        {
            //序列化并且写到文件
            string xml = global::Upgrade.XmlSerializerHelper.XmlSerialize<Upgrade>(this);
            File.WriteAllText(ConfigPath, xml);
        }

        public void StartAutoUpgrade()
        {
            // The first attempt runs ten minutes after this call; UpgradeThreadStart sets every
            // later interval.
            this.autoUpgradeTimer.Interval = new TimeSpan(0, 10, 0);
            this.autoUpgradeTimer.IsEnabled = true;
        }
        /// <summary>
        /// 开始升级
        /// </summary>
        private void UpgradeThreadStart()
        {
            // Not forced, so within a day of the last update this returns true at once and the
            // timer waits 24 hours.
            if (UpgradeNow(false))
            {//十分钟尝试更新成功
                this.autoUpgradeTimer.Interval = new TimeSpan(24, 0, 0);
                this.autoUpgradeTimer.IsEnabled = true;
                return;
            }
            this.autoUpgradeTimer.Interval = new TimeSpan(1, 0, 0);//一小时尝试更新
            this.autoUpgradeTimer.IsEnabled = true;
        }

        /// <summary>
        /// 开始升级 同步函数
        /// </summary>
        /// <param name="force">true 强制更新 false 一天尝试更新一次</param>
        /// <returns></returns>
        public bool UpgradeNow(bool force)
        {
            try
            {
                // Every exit below releases the mutex itself, and it must do so on this same
                // thread, because a Mutex belongs to the thread that acquired it.
                this.Upgrading.WaitOne();
                #region 检查间隔时间
                if (!force)
                {//不强制检查是否是24小时的间隔
                    var ts = DateTime.Now - UpgradeTime;
                    // Days counts whole days, so 23 hours 59 minutes gives 0 and skips the
                    // attempt; a negative span after a clock change also skips.
                    if (ts.Days < 1)
                    {
                        this.Upgrading.ReleaseMutex();
                        return true;
                    }
                }
                #endregion
                // The same URL is queried here for the version string and later downloaded as the
                // archive.
                string result = CheckNewVersion.GetNewVersion(PublicStaticParams.YouTubeUpdateUrl);
                #region 检查版本号
                // An unchanged version returns success without updating UpgradeTime, so the next
                // non-forced call checks again.
                if (result.Equals(Version))
                {//YouTube更新地址
                    this.Upgrading.ReleaseMutex();
                    return true;// YouTube当前使用的就是最新的;
                }
                #endregion
                string dllpath = General.GetConfigPath() + "youtube_dl.zip";
                DownloadFile thisDownloadFile = new DownloadFile();
                if (!thisDownloadFile.StartDownloadFileSync(dllpath, PublicStaticParams.YouTubeUpdateUrl))//YouTube更新地址
                {
                    this.Upgrading.ReleaseMutex();
                    return false;
                }
                #region 检查更新的最低版本限制
                // Only the config file is extracted first, so the minimum-version check happens
                // before the rest of the package is written.
                Zip.UnZipFile(dllpath, General.GetConfigPath() + "package\\", "youtube_upgrade.config");
                string NewConfigFile = General.GetConfigPath() + "package\\youtube_upgrade.config";
                if (!File.Exists(NewConfigFile))
                {
                    this.Upgrading.ReleaseMutex();
                    return false;
                }
                string NewxmlString = File.ReadAllText(NewConfigFile);
                UpgradeConfig NewUpgradeConfig = global::Upgrade.XmlSerializerHelper.XmlDeserialize<UpgradeConfig>(NewxmlString);
                System.Version NewServerVersion = new System.Version(NewUpgradeConfig.MinimumVersion);
                System.Version MyClientVersion = General.GetVersion();
                // For example, client 3.4.19 against a minimum of 3.6.0 installs nothing. It still
                // returns true and leaves UpgradeTime and Version unchanged.
                if (MyClientVersion < NewServerVersion)//如果客户端版本低于服务器要求的最低版本，则不更新
                {
                    this.Upgrading.ReleaseMutex();
                    return true;
                }
                #endregion
                Zip.UnZipFile(dllpath, General.GetConfigPath() + "package\\", "");

                // The record is saved before the mutex is released. Cleanup errors afterwards are
                // ignored and the call still returns true.
                UpgradeTime = DateTime.Now;
                Version = result;
                SaveConfig();
                this.Upgrading.ReleaseMutex();
                try //删除下载文件
                {
                    File.Delete(dllpath);
                    File.Delete(General.GetConfigPath() + @"package\youtube_upgrade.config");
                }
                catch
                {
                }
                return true;
            }
            catch
            {
                // Any exception above reports false, including an unparsable MinimumVersion, a
                // failed extraction or a failed save.
                this.Upgrading.ReleaseMutex();
                return false;
            }
        }



        private void autoUpgradeTimer_Tick(object sender, EventArgs e)
        {
            // The timer is disabled before the worker starts so ticks cannot pile up while an
            // attempt runs; the worker re-enables it.
            autoUpgradeTimer.IsEnabled = false;
            Thread thrd;
            thrd = new Thread(new ThreadStart(this.UpgradeThreadStart));
            thrd.Start();
        }

        public delegate void YouTubeDlFinishHandle(object sender, bool success);

  
    }


}
