using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace TelbeLor.youtube
{
    /// <summary>
    /// Runs the downloader program (Parameters.ExeFile) on its own thread, reads what it prints
    /// and reports it through the events below. The events are raised on that thread.
    /// An error string of "" means success, "USERSTOP" means StopThread ended the run, and any
    /// other text is what the downloader reported ("ERROR: ..." for a failure).
    /// </summary>
    public class YDThreading
    {
        public delegate void AnalysisEventHandler(object sender, AnalysisEventArgs e);
        public delegate void AnalysisFinishEventHandle(object sender, string error);
        public delegate void StartDownloadEventHandler(object sender);
        public delegate void DownloadProgressEventHandler(object sender, DownloadProgressEventArgs e);
        public delegate void DownloadFileEventHandler(object sender, DownloadFileEventArgs e);
        public delegate void DownloadFileFinishEventHandle(object sender, DownloadFileFinishEventArgs e);
        public delegate void DownloadFinishEventHandle(object sender, string err);

        /// <summary>
        /// The analysed page: the parameters it was started with, the parsed information and the
        /// JSON text it was parsed from.
        /// </summary>
        public class AnalysisEventArgs : EventArgs
        {
            public Parameters param;
            public VideoInfo vi;
            public string viJson;
        }

        /// <summary>
        /// A file the downloader has started writing, with its full path.
        /// </summary>
        public class DownloadFileEventArgs : EventArgs
        {
            public string FileName;
        }

        /// <summary>
        /// Progress is 0 to 100; FileSize is the file's size in FileSizeUnit ("KiB", "MiB", "GiB").
        /// </summary>
        public class DownloadProgressEventArgs : EventArgs
        {
            public double Progress;
            public double FileSize;
            public string FileSizeUnit;
        }

        public class DownloadFileFinishEventArgs : EventArgs
        {
        }

        public event AnalysisEventHandler AnalysisEvent;
        public event AnalysisFinishEventHandle AnalysisFinishEvent;
        public event StartDownloadEventHandler StartDownload;
        public event DownloadProgressEventHandler DownloadProgressEvent;
        public event DownloadFileEventHandler DownloadFileEvent;
        public event DownloadFileFinishEventHandle DownloadFileFinishEvent;
        public event DownloadFinishEventHandle DownloadFinishEvent;

        /// <summary>
        /// "[download]  42.0% of 10.00MiB at 1.00MiB/s ETA 00:05" (the size may start with "~").
        /// </summary>
        private static readonly Regex ProgressLine = new Regex(@"^\[download\]\s+([\d.]+)%\s+of\s+~?\s*([\d.]+)\s*([KMGT]?i?B)");
        private static readonly Regex DestinationLine = new Regex(@"^\[download\]\s+Destination:\s+(.+)$");
        private static readonly Regex AlreadyDownloadedLine = new Regex(@"^\[download\]\s+(.+) has already been downloaded");

        private Thread thread;
        private Process process;
        private volatile bool userStop;

        public YDThreading()
        {
        }

        /// <summary>
        /// Runs the analysis of param.WebpageUrl. AnalysisEvent carries the parsed page, then
        /// AnalysisFinishEvent reports "" or the error.
        /// </summary>
        public void StartAnalysisThread(Parameters param)
        {
            thread = new Thread(() => Analysis(param));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Downloads the formats in param. StartDownload comes first, then DownloadFileEvent for
        /// each file begun, DownloadProgressEvent for each progress line, DownloadFileFinishEvent
        /// when a file is done, and DownloadFinishEvent at the end.
        /// </summary>
        public void StartDownloadThread(Parameters param)
        {
            thread = new Thread(() => Download(param));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Ends the downloader and all it started; the run then finishes with "USERSTOP".
        /// </summary>
        public void StopThread()
        {
            userStop = true;
            try
            {
                Process p = process;
                if (p != null && !p.HasExited)
                {
                    p.Kill(true);
                }
            }
            catch (Exception ex)
            {
                LogHelperNameSpace.LogHelper.WriteLog(string.Format("Stop downloader failed, {0}", ex.Message));
            }
        }

        private void Analysis(Parameters param)
        {
            string error;
            List<string> output = new List<string>();
            try
            {
                error = Run(param, param.GetAnalysisParameters(), line => output.Add(line));
                if (error == "")
                {
                    string json = output.Find(line => line.TrimStart().StartsWith("{"));
                    VideoInfo vi = json == null ? null : new VideoInfo(json);
                    if (vi == null || vi.baseItem == null)
                    {
                        error = "ERROR: no video information found";
                    }
                    else if (AnalysisEvent != null)
                    {
                        AnalysisEvent(this, new AnalysisEventArgs { param = param, vi = vi, viJson = json });
                    }
                }
            }
            catch (Exception ex)
            {
                error = "ERROR: " + ex.Message;
            }

            if (AnalysisFinishEvent != null)
            {
                AnalysisFinishEvent(this, error);
            }
        }

        private void Download(Parameters param)
        {
            if (StartDownload != null)
            {
                StartDownload(this);
            }

            string error;
            bool fileOpen = false;
            try
            {
                error = Run(param, param.GetDownloadParameters(), line =>
                {
                    Match m = ProgressLine.Match(line);
                    if (m.Success)
                    {
                        if (DownloadProgressEvent != null)
                        {
                            DownloadProgressEvent(this, new DownloadProgressEventArgs
                            {
                                Progress = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture),
                                FileSize = double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture),
                                FileSizeUnit = m.Groups[3].Value
                            });
                        }
                        return;
                    }

                    m = DestinationLine.Match(line);
                    if (!m.Success)
                    {
                        m = AlreadyDownloadedLine.Match(line);
                    }
                    if (m.Success)
                    {
                        if (fileOpen && DownloadFileFinishEvent != null)
                        {
                            DownloadFileFinishEvent(this, new DownloadFileFinishEventArgs());
                        }
                        fileOpen = true;
                        if (DownloadFileEvent != null)
                        {
                            DownloadFileEvent(this, new DownloadFileEventArgs { FileName = m.Groups[1].Value.Trim() });
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                error = "ERROR: " + ex.Message;
            }

            if (fileOpen && error == "" && DownloadFileFinishEvent != null)
            {
                DownloadFileFinishEvent(this, new DownloadFileFinishEventArgs());
            }

            if (DownloadFinishEvent != null)
            {
                DownloadFinishEvent(this, error);
            }
        }

        /// <summary>
        /// Runs the downloader with arguments and hands each printed line to onLine. Returns ""
        /// when it succeeds, "USERSTOP" after StopThread, else the "ERROR:" lines it printed (or
        /// its exit code when it printed none).
        /// </summary>
        private string Run(Parameters param, string arguments, Action<string> onLine)
        {
            StringBuilder errors = new StringBuilder();
            object outputLock = new object();

            ProcessStartInfo info = new ProcessStartInfo(param.ExeFile, arguments);
            info.WorkingDirectory = param.ScriptPath;
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.StandardOutputEncoding = Encoding.UTF8;
            info.StandardErrorEncoding = Encoding.UTF8;
            info.EnvironmentVariables["PYTHONIOENCODING"] = "utf-8";

            using (Process p = new Process())
            {
                p.StartInfo = info;
                DataReceivedEventHandler received = (sender, e) =>
                {
                    if (e.Data == null)
                    {
                        return;
                    }
                    lock (outputLock)
                    {
                        if (e.Data.IndexOf("ERROR:") >= 0)
                        {
                            errors.AppendLine(e.Data);
                        }
                        onLine(e.Data);
                    }
                };
                p.OutputDataReceived += received;
                p.ErrorDataReceived += received;

                p.Start();
                process = p;
                if (userStop)
                {
                    p.Kill(true);
                }
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                p.WaitForExit();
                process = null;

                if (userStop)
                {
                    return "USERSTOP";
                }
                if (errors.Length > 0)
                {
                    return errors.ToString().Trim();
                }
                if (p.ExitCode != 0)
                {
                    return string.Format("ERROR: the downloader exited with code {0}", p.ExitCode);
                }
                return "";
            }
        }
    }
}
