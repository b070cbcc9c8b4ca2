/*
 * Integration tests for the Upgrade library that run UpgradeHelper against a local HTTP server and
 * a fresh temporary folder per test. TestHttpServer answers each path from a route callback that
 * receives that path's request count, so a config or hash can change between checks. Each test
 * builds a config with ServeConfig, then either waits for the CheckUpgrade event through
 * CheckByUser or for a given Log message through StartAndWaitFor. After that it inspects the
 * returned status, the status and log files saved under sysPath, and the downloaded package.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Upgrade;
using Xunit;

namespace TelbeLor.Tests
{
    /// <summary>Serves fixed bodies by path on 127.0.0.1 and counts the requests.</summary>
    sealed class TestHttpServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Maps a path without its leading slash to a body builder; the int passed in is the
        /// 1-based count of requests to that path so far, including the current one.
        /// </summary>
        public readonly Dictionary<string, Func<int, byte[]>> Routes = new Dictionary<string, Func<int, byte[]>>();
        public readonly Dictionary<string, int> Hits = new Dictionary<string, int>();
        public string Root { get; }

        public TestHttpServer()
        {
            Root = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(Root);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Binding port 0 makes the OS pick an unused port, which is read back and released, so
        /// nothing listens on it when this returns.
        /// </summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContext throws once Dispose stops the listener, which ends this background
                // thread.
                try { ctx = listener.GetContext(); } catch { return; }
                string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
                int hit;
                // The lock makes the read and the increment one step, so the count handed to the
                // route is exact.
                lock (Hits) { Hits.TryGetValue(path, out hit); Hits[path] = ++hit; }
                if (Routes.TryGetValue(path, out var body))
                {
                    byte[] bytes = body(hit);
                    if (bytes == null)
                    {
                        // A null body sends the headers and one byte of a longer body, then drops the connection.
                        ctx.Response.ContentLength64 = 100;
                        ctx.Response.OutputStream.Write(new byte[1], 0, 1);
                        // Abort is used instead of Close, so the client gets a truncated body on a
                        // broken connection.
                        ctx.Response.Abort();
                        continue;
                    }
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else ctx.Response.StatusCode = 404;
                ctx.Response.Close();
            }
        }

        public void Dispose() { listener.Stop(); listener.Close(); }
    }

    /// <summary>
    /// xUnit runs tests that share this collection name one after another, not in parallel.
    /// </summary>
    [Collection("UpgradeHelper")]
    public class UpgradeTests : IDisposable
    {
        /// <summary>
        /// The folder name is unique per test instance, and it keeps a trailing separator because
        /// the assertions append file names directly, as in sysPath + "upgradelog.config".
        /// </summary>
        readonly string sysPath = Path.Combine(Path.GetTempPath(), "upgrade-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        readonly TestHttpServer server = new TestHttpServer();
        readonly UpgradeHelper helper = UpgradeHelper.GetUpgradeHelper();
        /// <summary>
        /// The version of the running process's main executable, used as the baseline that
        /// NewerThan and the no-update case compare against.
        /// </summary>
        static readonly string Current = UpgradeConfig.GetExeVersion(Process.GetCurrentProcess().MainModule.FileName);

        public UpgradeTests() { Directory.CreateDirectory(sysPath); }

        public void Dispose()
        {
            // The helper is stopped before the server and folder are removed, so it is not left
            // working with them.
            helper.Stop();
            server.Dispose();
            Directory.Delete(sysPath, true);
        }

        string ServeConfig(string version, bool auto, Func<int, string> md5 = null)
        {
            server.Routes["log.xml"] = _ => Encoding.UTF8.GetBytes("<UpgradeLog/>");
            // The config is serialized again on every request, so an md5 callback can return a
            // different hash per hit; without a callback MD5 is empty.
            server.Routes["config.xml"] = hit => Encoding.UTF8.GetBytes(new UpgradeConfig
            {
                LatestVersion = version,
                AutoUpgrade = auto,
                UpgradeLog = server.Root + "log.xml",
                UpgradePack = server.Root + "pack.exe",
                UpgradeUrl = "http://example.com/download",
                UpgradeUrl_jp = "http://example.com/jp/download",
                MD5 = md5 == null ? "" : md5(hit),
            }.XmlSerialize());
            return server.Root + "config.xml";
        }

        /// <summary>
        /// Subscribes, starts a user check and waits up to 40 seconds for CheckUpgrade, failing if
        /// it never fires. It then unsubscribes and returns the reported status, which may be null.
        /// </summary>
        UpgradeStatus CheckByUser(string configUrl)
        {
            UpgradeStatus result = null;
            var done = new ManualResetEventSlim();
            CheckUpgradeEventHandle handler = (s, us) => { result = us; done.Set(); };
            helper.CheckUpgrade += handler;
            helper.CheckUpgradeByUser(sysPath, configUrl);
            Assert.True(done.Wait(TimeSpan.FromSeconds(40)));
            helper.CheckUpgrade -= handler;
            return result;
        }

        /// <summary>
        /// Builds a version with the next major part and zeros, so "2.3.1" gives "3.0.0"; a string
        /// that Version cannot parse throws here.
        /// </summary>
        static string NewerThan(string version)
        {
            var v = new Version(version);
            return new Version(v.Major + 1, 0, 0).ToString();
        }

        [Fact]
        public void CheckByUser_ReportsNewerVersionWithLogAndSavesStatus()
        {
            string newer = NewerThan(Current);
            UpgradeStatus us = CheckByUser(ServeConfig(newer, false));

            Assert.Equal(newer, us.LastVersion);
            Assert.Equal("http://example.com/download", us.UpgradeUrl);
            Assert.Equal("http://example.com/jp/download", us.UpgradeUrl_jp);
            // The log is downloaded from the server and stored locally, and the status points at
            // the local copy rather than the served URL.
            Assert.Equal(sysPath + "upgradelog.config", us.UpgradeLog);
            Assert.Equal("<UpgradeLog/>", File.ReadAllText(us.UpgradeLog));
            UpgradeStatus saved = UpgradeHelper.GetUpgradeStatus(sysPath);
            Assert.Equal(newer, saved.LastVersion);
            Assert.Equal(us.UpgradeUrl, saved.UpgradeUrl);
        }

        [Fact]
        public void CheckByUser_CurrentVersionGivesNoUpdate_AndSilentOrDroppedAddressGivesNull()
        {
            UpgradeStatus us = CheckByUser(ServeConfig(Current, false));
            Assert.Equal(Current, us.LastVersion);
            // When the version is not newer, the download page and log come back empty and Upgrade
            // stays false.
            Assert.Equal("", us.UpgradeUrl);
            Assert.Equal("", us.UpgradeLog);
            Assert.False(us.Upgrade);

            // A port that was free when checked has no listener, so the request fails and the
            // event reports null; a connection dropped mid-body also gives null.
            Assert.Null(CheckByUser("http://127.0.0.1:" + TestHttpServer.FreePort() + "/config.xml"));
            server.Routes["cut.xml"] = _ => null;
            Assert.Null(CheckByUser(server.Root + "cut.xml"));
        }

        /// <summary>
        /// Collects every Log message and waits until lastLog has appeared `times` times. The lock
        /// is there because the handler may run on the helper's thread while the list is read.
        /// </summary>
        List<string> StartAndWaitFor(string configUrl, string lastLog, int times = 1)
        {
            var logs = new List<string>();
            var done = new ManualResetEventSlim();
            // times counts down only on matching messages, so with times = 2 the wait ends at the
            // second occurrence.
            LogEventHandle handler = (s, log) => { lock (logs) logs.Add(log); if (log == lastLog && --times == 0) done.Set(); };
            helper.Log += handler;
            helper.Start(sysPath, configUrl);
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
            helper.Log -= handler;
            return logs;
        }

        [Fact]
        public void BackgroundRun_DownloadsPackageOnlyWhenMd5Matches()
        {
            byte[] pack = Encoding.ASCII.GetBytes("new program");
            server.Routes["pack.exe"] = _ => pack;
            // Convert.ToHexString gives uppercase hex, the same form GetFileMD5 returns.
            string good = Convert.ToHexString(MD5.HashData(pack));
            string packPath = sysPath + "upgrade.exe";
            bool sawMismatch = false;
            string url = ServeConfig(NewerThan(Current), true, hit =>
            {
                // The first check sees a corrupt package; the next one a good one.
                if (hit > 1) sawMismatch = !File.Exists(packPath);
                // The first config request gets "00", which cannot match, and every later request
                // gets the real hash.
                return hit == 1 ? "00" : good;
            });

            List<string> logs = StartAndWaitFor(url, "更新线程完成");

            Assert.Contains("校验失败 更新停止", logs);
            Assert.True(sawMismatch);
            Assert.Equal(pack, File.ReadAllBytes(packPath));
            UpgradeStatus us = UpgradeHelper.GetUpgradeStatus(sysPath);
            Assert.True(us.Upgrade);
            Assert.True(us.AutoUpgrade);
            Assert.Equal(packPath, us.UpgradePack);
        }

        [Fact]
        public void BackgroundRun_ManualUpgradeKeepsLocalLogAndStoresDownloadPages()
        {
            StartAndWaitFor(ServeConfig(NewerThan(Current), false), "更新线程完成");

            UpgradeStatus us = UpgradeHelper.GetUpgradeStatus(sysPath);
            Assert.True(us.Upgrade);
            Assert.False(us.AutoUpgrade);
            Assert.Equal(sysPath + "upgradelog.config", us.UpgradeLog);
            Assert.Equal("http://example.com/download", us.UpgradeUrl);
            Assert.Equal("http://example.com/jp/download", us.UpgradeUrl_jp);
            // Without AutoUpgrade, no package is downloaded even though a pack URL is served.
            Assert.False(File.Exists(sysPath + "upgrade.exe"));
        }

        [Fact]
        public void BackgroundRun_BadVersionChecksAgainInsteadOfEndingTheProgram()
        {
            // The unparsable version "abc" must make the background loop log its start message a
            // second time instead of stopping. It must also save no status, which the null read
            // below confirms.
            List<string> logs = StartAndWaitFor(ServeConfig("abc", false), "开始自动更新线程", 2);

            Assert.Contains("最新版本 :abc", logs);
            Assert.Null(UpgradeHelper.GetUpgradeStatus(sysPath));
        }

        [Fact]
        public void StatusLogAndVersionHelpers_ReadBackWhatWasWritten()
        {
            Assert.Null(UpgradeHelper.GetUpgradeStatus(sysPath));
            Assert.Null(UpgradeHelper.GetUpgradeLog(sysPath));

            var status = new UpgradeStatus { LastVersion = "2.1.0", SkipVersion = "2.0.0", UpgradeUrl = "http://example.com/d", Upgrade = true };
            UpgradeHelper.SaveUpgradeStatus(sysPath, status);
            UpgradeStatus read = UpgradeHelper.GetUpgradeStatus(sysPath);
            Assert.Equal("2.1.0", read.LastVersion);
            Assert.Equal("2.0.0", read.SkipVersion);
            Assert.Equal("http://example.com/d", read.UpgradeUrl);
            Assert.True(read.Upgrade);
            int generated = AppDomain.CurrentDomain.GetAssemblies().Count(a => a.IsDynamic);
            Assert.Equal("2.1.0", UpgradeHelper.GetUpgradeStatus(sysPath).LastVersion);
            Assert.Equal(generated, AppDomain.CurrentDomain.GetAssemblies().Count(a => a.IsDynamic)); // the serializer is built once per type

            var log = new UpgradeLog { Logs = new List<UpgradeItem> { new UpgradeItem { Version = "2.1.0", Descriptions = new[] { "Fixed playback" } } } };
            Assert.True(log.Save(sysPath + "upgradelog.config"));
            UpgradeLog readLog = UpgradeHelper.GetUpgradeLog(sysPath);
            Assert.Equal("2.1.0", readLog.Logs[0].Version);
            Assert.Equal("Fixed playback", readLog.Logs[0].Descriptions[0]);

            string dll = typeof(UpgradeHelper).Assembly.Location;
            FileVersionInfo vi = FileVersionInfo.GetVersionInfo(dll);
            Assert.Equal($"{vi.FileMajorPart}.{vi.FileMinorPart}.{vi.FileBuildPart}", UpgradeConfig.GetExeVersion(dll));
            Assert.Equal($"{vi.FileMajorPart}.{vi.FileMinorPart}", UpgradeConfig.GetMajorExeVersion(dll));
            Assert.Equal(Convert.ToHexString(MD5.HashData(File.ReadAllBytes(dll))), UpgradeConfig.GetFileMD5(dll));
            // A file that does not exist yields an empty hash instead of an exception.
            Assert.Equal("", UpgradeConfig.GetFileMD5(sysPath + "missing"));
        }
    }
}
