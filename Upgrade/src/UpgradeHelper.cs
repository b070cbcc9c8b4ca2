/*
 * Checks a remote XML release description against the running executable's version, downloads the
 * change log and, in automatic mode, the package, and records the outcome in UpgradeStatus.config
 * under the program directory. Start runs a background loop that waits ten seconds and then
 * retries the whole sequence after any failure, until it succeeds, finds the program current, or
 * Stop raises StopFlag. CheckUpgradeByUser first stops and joins that loop, then runs one check on
 * its own thread and reports through the CheckUpgrade event. Both paths share StopFlag,
 * UpgradeThread and the status file, and sysPath is concatenated directly with file names, so it
 * must end with a directory separator.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Threading;
using System.Security.Cryptography;
using System.Diagnostics;

namespace Upgrade
{
    public class UpgradeHelper
    {
        #region Overrides

        /// <summary>
        /// True after a stop was requested and until Start or CheckUpgradeByUser clears the flag
        /// again.
        /// </summary>
        public bool UserStop
        {
            get
            {
                return StopFlag;
            }
        }
        #endregion


        #region 静态方法

        /// <summary>
        /// The one instance handed out by GetUpgradeHelper; the private constructor leaves that
        /// method as the only way to get one.
        /// </summary>
        private static UpgradeHelper _UpgradeHelper = null;

        /// <summary>
        /// 状态文件名
        /// </summary>
        private static string UpgradeStatusFileName = "UpgradeStatus.config";

        /// <summary>
        /// 更新包临时名称
        /// </summary>
        private static string UpgradePackTempName = "upgrade.temp";

        /// <summary>
        /// 更新包名称
        /// </summary>
        private static string UpgradePackName = "upgrade.exe";

        /// <summary>
        /// 更新记录临时名称
        /// </summary>
        private static string UpgradeLogTempName = "upgradelog.temp";

        /// <summary>
        /// 更新记录名字
        /// </summary>
        private static string UpgradeLogName = "upgradelog.config";

        /// <summary>
        /// 状态读取的锁
        /// </summary>
        private static object UpgradeStatusLock = new object();

        private UpgradeHelper()
        {

        }


        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns></returns>
        public static UpgradeHelper GetUpgradeHelper()
        {
            // Created on the first call; later calls return the same object, so its events,
            // StopFlag and UpgradeThread are shared by every caller.
            if (_UpgradeHelper == null) _UpgradeHelper = new UpgradeHelper();
            return _UpgradeHelper;
        }

        /// <summary>
        /// 读取同步状态
        /// </summary>
        /// <returns></returns>
        public static UpgradeStatus GetUpgradeStatus(string sysPath)
        {
            // Plain concatenation: sysPath "app\" gives "app\UpgradeStatus.config", while "app"
            // would give "appUpgradeStatus.config" beside the folder.
            string UpgradeStatusPath = sysPath + UpgradeStatusFileName;
            // No file means no check has been saved yet; both check paths then start from a new
            // UpgradeStatus.
            if (!File.Exists(UpgradeStatusPath)) return null;
            lock (UpgradeStatusLock)
            {
                string xml = File.ReadAllText(UpgradeStatusPath);
                // Malformed XML yields null; a read error propagates to the caller.
                UpgradeStatus us = XmlSerializerHelper.XmlDeserialize<UpgradeStatus>(xml);
                return us;
            }
        }

        /// <summary>
        /// 保存同步状态
        /// </summary>
        public static void SaveUpgradeStatus(string sysPath, UpgradeStatus us)
        {
            // The same static lock as GetUpgradeStatus, so the user check and the background loop
            // do not read the file while the other is rewriting it.
            lock (UpgradeStatusLock)
            {
                string UpgradeStatusPath = sysPath + UpgradeStatusFileName;
                string xml = XmlSerializerHelper.XmlSerialize<UpgradeStatus>(us);
                // Replaces the whole file; write errors are thrown to the caller.
                File.WriteAllText(UpgradeStatusPath, xml);
            }
        }

        /// <summary>
        /// 获取升级记录
        /// </summary>
        /// <returns></returns>
        public static UpgradeLog GetUpgradeLog(string sysPath)
        {
            // Reads the local copy left by a log download; returns null when none exists or the
            // XML is malformed.
            string logPath = sysPath + UpgradeLogName;
            if (!File.Exists(logPath)) return null;
            string xml = File.ReadAllText(logPath);
            UpgradeLog upgradeLog = XmlSerializerHelper.XmlDeserialize<UpgradeLog>(xml);
            return upgradeLog;
        }

        #endregion

        #region 成员变量

        /// <summary>
        /// 线程停止标记
        /// </summary>
        private bool StopFlag = false;

        /// <summary>
        /// The loop thread created by Start; CheckUpgradeByUser and Stop join it so only one check
        /// runs at a time.
        /// </summary>
        private Thread UpgradeThread;
        #endregion

        #region 事件

        /// <summary>
        /// Raised on the worker thread with the status just saved, or with null when the
        /// configuration could not be downloaded or processed; UI handlers have to switch threads
        /// themselves.
        /// </summary>
        public event CheckUpgradeEventHandle CheckUpgrade;
        /// <summary>
        /// Progress messages, raised on the background loop's thread.
        /// </summary>
        public event LogEventHandle Log;
        #endregion

        #region 方法

        /// <summary>
        /// 检查升级信息
        /// </summary>
        /// <param name="sysPath">程序目录</param>
        /// <param name="upgradeConfigUrl">升级配置文件</param>
        public void CheckUpgradeByUser(string sysPath, string upgradeConfigUrl)
        {
            // All work, including waiting for the loop, runs off the caller's thread, so this
            // method returns at once.
            Thread thr = new Thread(() =>
                {
                    //检查是否自动升级线程还在运行,如果在运行,则停止运行
                    if (UpgradeThread != null)
                    {
                        // The loop notices the flag at its next check and ends; a download stops
                        // within one 2048-byte read, but a pending configuration request can hold
                        // this join for up to its 30-second timeout. The flag is then cleared so
                        // the downloads below are not cut short by it.
                        StopFlag = true;
                        UpgradeThread.Join();
                    }
                    //下载默认最新配置
                    StopFlag = false;
                    UpgradeConfig uc = null;
                    try
                    {
                        // Exceptions such as a malformed URL are swallowed, leaving uc null and
                        // producing a null report.
                        uc = DownloadUpgradeConfig(sysPath, upgradeConfigUrl);
                    }
                    catch
                    {
                    }
                    if (uc == null)
                    {
                        //如果无法从默认配置读取, 最新配置则设置为NULL
                        if (CheckUpgrade != null)
                        {
                            CheckUpgrade(this, null);
                        }
                    }
                    else
                    {
                        try
                        {
                            //保存升级信息
                            UpgradeStatus us = GetUpgradeStatus(sysPath);
                            if (us == null)
                            {
                                us = new UpgradeStatus();
                            }

                            us.CheckDate = DateTime.Now;
                            // Version compares each part numerically: current 1.2.3 against latest
                            // 1.10.0 is older, so the else branch runs. An unparsable string
                            // throws and reaches the catch below.
                            Version current = new Version(GetCurrentApplicationVersion());
                            Version newVersion = new Version(uc.LatestVersion);
                            // Already current: download fields are cleared so fields left by an
                            // earlier check are not reported again.
                            if (current >= newVersion)
                            {
                                us.Upgrade = false;
                                us.UpgradeLog = "";
                                us.UpgradePack = "";
                                us.UpgradeUrl = "";
                                us.UpgradeUrl_jp = "";
                                us.AutoUpgrade = false;
                                us.LastVersion = uc.LatestVersion;
                            }
                            else
                            {
                                // This path always stores false; only the background loop sets
                                // Upgrade to true.
                                us.Upgrade = false;
                                us.LastVersion = uc.LatestVersion;
                                // Becomes the local log path, or an empty string when deleting,
                                // downloading or renaming fails.
                                us.UpgradeLog = DownloadUpgradeLog(sysPath, uc.UpgradeLog);
                                us.AutoUpgrade = uc.AutoUpgrade;
                                // UpgradePack gets the configuration's value as is here, whereas
                                // the background loop stores a local file path.
                                if (uc.AutoUpgrade)
                                {
                                    us.UpgradePack = uc.UpgradePack;
                                }
                                else
                                {
                                    us.UpgradeUrl = uc.UpgradeUrl;
                                    us.UpgradeUrl_jp = uc.UpgradeUrl_jp;
                                }
                            }

                            // Saved before the event so handlers reading the file see this result.
                            SaveUpgradeStatus(sysPath, us);


                            if (CheckUpgrade != null)
                            {
                                CheckUpgrade(this, us);
                            }
                        }
                        catch
                        {
                            if (CheckUpgrade != null)
                            {
                                CheckUpgrade(this, null);
                            }
                        }
                    }
                });
            thr.Start();
        }

        /// <summary>
        /// 从指定的URL下载文件到指定路径
        /// 
        /// </summary>
        /// <param name="url"></param>
        /// <param name="path"></param>
        public bool DownloadFile(string url, string path)
        {
            try
            {
                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                req.Method = "GET";
                HttpWebResponse response = req.GetResponse() as HttpWebResponse;
                // Any status other than 200 counts as failure; transport errors thrown by
                // GetResponse are caught below.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                Stream rsps = response.GetResponseStream();
                FileStream fs = new FileStream(path, FileMode.Create);


                //一次下载2k
                byte[] bytes = new byte[2048];
                // Reads 2048 bytes at a time and tests StopFlag before each read, so Stop takes
                // effect within one chunk; a stopped download returns false and leaves the partial
                // file at path.
                while (true)
                {

                    if (StopFlag)
                    {
                        fs.Close();
                        rsps.Close();
                        return false;
                    }

                    int count = rsps.Read(bytes, 0, 2048);
                    // Read returns 0 only at the end of the stream.
                    if (count == 0)
                    {
                        break;
                    }

                    fs.Write(bytes, 0, count);
                }



                fs.Close();
                rsps.Close();
                return true;
            }
            catch
            {
                // Any exception, including a path that cannot be created, gives false.
                return false;
            }
        }

        /// <summary>
        /// 下载升级配置
        /// </summary>
        /// <param name="upgradeConfigUrl">升级配置文件ulr</param>
        /// <returns></returns>
        private UpgradeConfig DownloadUpgradeConfig(string sysPath, string upgradeConfigUrl)
        {
            //下载升级配置
            HttpWebRequest req = WebRequest.Create(upgradeConfigUrl) as HttpWebRequest;
            req.Method = "GET";
            // In milliseconds; bounds the wait for the response.
            req.Timeout = 30000; //30S
            HttpWebResponse response = null;
            try
            {
                // Network and HTTP errors are swallowed so this returns null; WebRequest.Create
                // above still throws on a bad URL, which both callers catch.
                response = req.GetResponse() as HttpWebResponse;
            }
            catch
            {
            }
            if (response == null || response.StatusCode != HttpStatusCode.OK)
            {
                return null;
            }

            Stream rsps = response.GetResponseStream();
            StreamReader streamReader = new StreamReader(rsps, Encoding.UTF8);
            string xml = streamReader.ReadToEnd();
            response.Close();
            streamReader.Close();
            // Null when the body is not a valid UpgradeConfig document.
            UpgradeConfig uc = XmlSerializerHelper.XmlDeserialize<UpgradeConfig>(xml);
            return uc;
        }


        /// <summary>
        /// 下载升级记录
        /// </summary>
        /// <param name="sysPath">程序路径</param>
        /// <param name="upgradeLogUrl">升级记录文件路径</param>
        /// <returns>升级记录文件的完全路径</returns>
        private string DownloadUpgradeLog(string sysPath, string upgradeLogUrl)
        {
            // Downloads to a temporary name and renames only on success, so a partial file never
            // sits under the final name.
            string logTempPath = sysPath + UpgradeLogTempName;
            string logPath = sysPath + UpgradeLogName;

            try
            {
                // Delete does nothing for a missing file but throws for a locked file or a missing
                // directory, which gives an empty result.
                File.Delete(logTempPath);
                File.Delete(logPath);
            }
            catch
            {
                return "";
            }

            if (DownloadFile(upgradeLogUrl, logTempPath))
            {
                try
                {
                    FileInfo fi = new FileInfo(logTempPath);
                    // MoveTo fails if the target exists, which the deletion above prevents.
                    fi.MoveTo(logPath);
                    return logPath;
                }
                catch
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }


        /// <summary>
        /// 输出日志
        /// </summary>
        /// <param name="log"></param>
        private void OutputLog(string log)
        {
            if (Log != null)
            {
                Log(this, log);
            }
        }

        /// <summary>
        /// 开始检查更新
        /// 启动一个检测线程
        /// 启动10秒后开始检查
        /// </summary>
        /// <param name="sysPath">程序目录路径</param>
        /// <param name="upgradeConfigUrl">升级配置文件</param>
        public void Start(string sysPath, string upgradeConfigUrl)
        {
            // Invalid arguments return silently, with no thread started.
            if (string.IsNullOrWhiteSpace(sysPath)) return;
            if (!Directory.Exists(sysPath)) return;
            if (string.IsNullOrWhiteSpace(upgradeConfigUrl)) return;


            // Cleared so an earlier Stop does not end the new loop immediately.
            StopFlag = false;
            UpgradeThread = new Thread(() =>
            {
                UpgradeConfig uc = null;
                UpgradeStatus us = null;
                // Each continue goes back to the top, so every failure below means another
                // ten-second wait and a full retry; the loop ends only through a return or one of
                // the two breaks.
                while (true)
                {
                    //启动线程
                    OutputLog("开始自动更新线程");

                    //延时10秒
                    for (int i = 0; i < 20; i++)
                    {
                        // Twenty 500 ms sleeps make the ten seconds while checking the stop flag
                        // twice a second.
                        if (StopFlag)
                        {
                            return;
                        }
                        Thread.Sleep(500);
                    }
                    OutputLog("延时结束");

                    //下载升级配置文件
                    OutputLog("开始下载更新配置文件");
                    uc = null;
                    try
                    {
                        uc = DownloadUpgradeConfig(sysPath, upgradeConfigUrl);
                    }
                    catch
                    {
                        continue;
                    }
                    // A null configuration retries just as an exception does.
                    if (uc == null)
                    {
                        OutputLog("下载更新配置文件出错 更新停止");
                        continue;
                    }

                    //如果用户选择了停止更新
                    if (StopFlag)
                    {
                        return;
                    }

                    try
                    {
                        //获取上一次升级状态
                        us = GetUpgradeStatus(sysPath);
                        if (us == null)
                        {
                            OutputLog("没有更新状态 第一次检查更新");
                            us = new UpgradeStatus();
                        }

                        //保存本次升级日期
                        us.CheckDate = DateTime.Now;

                        //判断现在应用是否需要升级
                        string currentVersion = GetCurrentApplicationVersion();
                        OutputLog("当前版本 :" + currentVersion);
                        OutputLog("最新版本 :" + uc.LatestVersion);
                        // An empty current version from GetExeVersion makes this throw, which
                        // sends the loop back to retry.
                        Version current = new Version(currentVersion);
                        Version newVersion = new Version(uc.LatestVersion);
                        // Program is current: the status is saved and the thread ends without
                        // setting Upgrade and without raising CheckUpgrade.
                        if (current >= newVersion)
                        {
                            OutputLog("当前使用的是最新版本 更新停止");
                            us.Upgrade = false;
                            us.UpgradeLog = "";
                            us.UpgradePack = "";
                            us.AutoUpgrade = false;
                            SaveUpgradeStatus(sysPath, us);
                            return;
                        }
                        // Saved now so LastVersion is recorded even if a later download step
                        // fails.
                        us.LastVersion = uc.LatestVersion;
                        us.Upgrade = false;
                        SaveUpgradeStatus(sysPath, us);
                    }
                    catch
                    {
                        continue;
                    }

                    //如果用户选择了停止更新
                    if (StopFlag)
                    {
                        return;
                    }

                    //获取升级记录
                    OutputLog("开始下载更新记录");
                    string logTempPath = sysPath + UpgradeLogTempName;
                    string logPath = sysPath + UpgradeLogName;
                    try
                    {
                        // Old files are removed so MoveTo below can take the final name.
                        if (File.Exists(logTempPath)) File.Delete(logTempPath);
                        if (File.Exists(logPath)) File.Delete(logPath);
                    }
                    catch
                    {
                        OutputLog("删除原来的更新记录时出现异常 更新停止");
                        continue;
                    }
                    if (DownloadFile(uc.UpgradeLog, logTempPath))
                    {
                        try
                        {
                            FileInfo fi = new FileInfo(logTempPath);
                            fi.MoveTo(logPath);
                            us.UpgradeLog = logPath;
                        }
                        catch
                        {
                            OutputLog("重命名更新记录文件时出现异常 更新停止");
                            continue;
                        }
                        OutputLog("更新记录下载完成");
                    }
                    else
                    {
                        OutputLog("更新记录下载失败");
                        continue;
                    }


                    //设置升级设置
                    us.AutoUpgrade = uc.AutoUpgrade;
                    // Reset after the downloads, which can take time.
                    us.CheckDate = DateTime.Now;

                    //如果不是自动升级
                    if (!uc.AutoUpgrade)
                    {
                        // Manual mode downloads nothing more; the URLs are recorded and the break
                        // leads to the save that sets Upgrade.
                        OutputLog("使用手工模式更新 跟新地址为:" + uc.UpgradeUrl);
                        us.UpgradeUrl = uc.UpgradeUrl;
                        us.UpgradeUrl_jp = uc.UpgradeUrl_jp;
                        break;
                    }

                    OutputLog("使用自动模式更新 开始下载更新包");
                    // Same temporary-then-rename steps as the log, using upgrade.temp and
                    // upgrade.exe.
                    string upgradePackTempPath = sysPath + UpgradePackTempName;
                    string upgradePackPath = sysPath + UpgradePackName;
                    try
                    {
                        if (File.Exists(upgradePackTempPath)) File.Delete(upgradePackTempPath);
                        if (File.Exists(upgradePackPath)) File.Delete(upgradePackPath);
                    }
                    catch
                    {
                        OutputLog("删除原有更新包时出现异常 更新停止");
                        continue;
                    }


                    //下载
                    OutputLog("开始下载更新包");
                    if (DownloadFile(uc.UpgradePack, upgradePackTempPath))
                    {
                        try
                        {
                            OutputLog("更新包下载完毕, 开始校验");
                            // Checked while still under the temporary name, so a mismatching
                            // package never reaches upgrade.exe; a mismatch retries the whole
                            // sequence.
                            string md5 = UpgradeConfig.GetFileMD5(upgradePackTempPath);
                            // Case-sensitive, so uc.MD5 must match the uppercase hex from
                            // GetFileMD5; a null MD5 throws and is handled by the catch below.
                            if (!uc.MD5.Equals(md5))
                            {
                                OutputLog("校验失败 更新停止");
                                continue;
                            }
                            else
                            {
                                OutputLog("校验成功.");
                            }

                            FileInfo fi = new FileInfo(upgradePackTempPath);
                            fi.MoveTo(upgradePackPath);
                            us.UpgradePack = upgradePackPath;
                        }
                        catch
                        {
                            OutputLog("重命名更新包时出现异常 更新停止");
                            continue;
                        }
                    }
                    else
                    {
                        OutputLog("下载更新包时出现异常 更新停止");
                        continue;
                    }
                    // Reached only after a verified package has been renamed.
                    break;
                }


                // True marks a finished result: a local verified package in automatic mode or the
                // recorded URLs in manual mode.
                us.Upgrade = true;
                try
                {
                    SaveUpgradeStatus(sysPath, us);
                }
                catch
                {
                    return;
                }

                OutputLog("更新线程完成");
            });
            // Below-normal priority keeps the background check from competing with the program's
            // own threads.
            UpgradeThread.Priority = ThreadPriority.BelowNormal;
            UpgradeThread.Start();
        }

        /// <summary>
        /// 停止线程
        /// </summary>
        public void Stop()
        {
            // Acts only while the loop is running; Join blocks the caller until the loop reaches a
            // StopFlag check.
            if (UpgradeThread != null && UpgradeThread.IsAlive)
            {
                OutputLog("用户停止更新");
                StopFlag = true;
                this.UpgradeThread.Join();
                // Cleared so later CheckUpgradeByUser calls skip the stop-and-join step.
                this.UpgradeThread = null;
                OutputLog("更新停止");
            }
        }


        /// <summary>
        /// 获取当前程序的版本
        /// </summary>
        /// <returns></returns>
        private string GetCurrentApplicationVersion()
        {
            // The host process's main executable supplies the current version, not this library's
            // assembly.
            string path = Process.GetCurrentProcess().MainModule.FileName;
            return UpgradeConfig.GetExeVersion(path);
        }

        #endregion

    }

    /// <summary>
    /// us is null when the check failed.
    /// </summary>
    public delegate void CheckUpgradeEventHandle(object sender, UpgradeStatus us);
    public delegate void LogEventHandle(object sender, string log);
}
