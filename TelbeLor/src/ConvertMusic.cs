using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using TelbeLor;
using TelbeLor.global;

namespace TelbeLor
{
	/// <summary>
	/// MusicConvert 转换进度 委托
	/// </summary>
	/// <param name="UserData">allows the caller to pass any 'tag', this parameter is passed unmodified to listener</param>
	/// <param name="percent">转换进度</param>
	public delegate void OnConvertPosition(object UserData, ulong percent); //移动方法 委托

    /// <summary>
	/// 音频格式转换器
	/// </summary>
    public class ConvertMusic
	{
		/// <summary>
		/// 外部UserData 对象
		/// </summary>
		public object UserData = null;

		/// <summary>
		/// 移动方法 实例
		/// </summary>
		public OnConvertPosition ConvertPosition = null;

		/// <summary>
		/// Duration in milliseconds, parsed from ffmpeg's "Duration:" line. While it is 0, no
		/// progress is reported.
		/// </summary>
		private UInt64 MusicDuration = 0;

	
		private Process proc = null;                    //转换线程
		
		/// <summary>
		/// 开始转换
		/// </summary>
		/// <param name="inputFile">音频文件路径</param>
		/// <param name="outputFile">转换后音频文件路径</param>
		/// <param name="outType">转换为MP3或者AAC</param>
		public void Start(string inputFile, string outputFile, string outType)
		{
            MusicDuration = 0;
			// Start blocks until ffmpeg exits. StopThread, called from another thread, is the way
			// to end it early.
			proc = new Process();
            proc.StartInfo.FileName = General.GetConfigPath() + "package\\ffmpeg.exe";
			if(outType.ToUpper().Equals("AAC"))
			{
				// -y overwrites the output file. -vn and -sn drop video and subtitle streams.
				// Output is 44100 Hz, 320k, stereo.
				proc.StartInfo.Arguments = string.Format("-hide_banner -y -i \"{0}\" -c:a libfdk_aac -ar 44100 -b:a 320K -ac 2 -vn -sn \"{1}\"", inputFile, outputFile);
            }
            else
			{
                proc.StartInfo.Arguments = string.Format("-hide_banner -y -i \"{0}\" -ar 44100 -b:a 320K -ac 2 -vn -sn -f mp3 \"{1}\"", inputFile, outputFile);
            }

			proc.StartInfo.ErrorDialog = false;
            // ffmpeg writes both the Duration and progress lines to stderr, which is read line by
            // line asynchronously.
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.RedirectStandardOutput = true;
			proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.ErrorDataReceived += new DataReceivedEventHandler(proc_ErrorDataReceived);
            proc.Start();
            proc.BeginErrorReadLine();
            proc.WaitForExit();
            proc.CancelErrorRead();
            proc.Close();
            proc = null;
		}

        /// <summary>
        /// Runs on a thread-pool thread, so ConvertPosition is raised there and not on the UI
        /// thread.
        /// </summary>
        private void proc_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                //匹配时长
                Regex durationRegex = new Regex(@"Duration: (\d{2}):(\d{2}):(\d{2}).(\d{1,3}), start: [\d\.]{1,}, bitrate: \d+ kb/s");
                //匹配时间
                Regex timeRegex = new Regex(@"size=\s*\d*\w*\s*time=(\d{2}):(\d{2}):(\d{2}).(\d{1,3}) bitrate= [\d\.]*\w*/\w*");
                // Progress lines are tried first, and only after a duration has been parsed.
                Match matchText = timeRegex.Match(e.Data);
                if (MusicDuration > 0 && matchText.Success)
                {
                    int hour = Convert.ToInt32(matchText.Groups[1].Value);
                    int minute = Convert.ToInt32(matchText.Groups[2].Value);
                    int second = Convert.ToInt32(matchText.Groups[3].Value);
                    int Millisec = Convert.ToInt32(matchText.Groups[4].Value);

                    // The fraction is in hundredths of a second. For example, time=00:01:30.50 gives
                    // 90 s * 1000 + 50 * 10 = 90500 ms. Against a duration of 180000 ms, the reported
                    // percent is 90500*100/180000 = 50, using integer division.
                    UInt64 Duration = (UInt64)((hour * 60 + minute) * 60 + second) * 1000 + (UInt64)Millisec * 10;

                    //返回进度
                    if (ConvertPosition != null)
                    {
                        ConvertPosition(UserData, Duration * 100 / MusicDuration);
                    }

                    return;
                }

                matchText = durationRegex.Match(e.Data);
                if (matchText.Success)
                {
                    int hour = Convert.ToInt32(matchText.Groups[1].Value);
                    int minute = Convert.ToInt32(matchText.Groups[2].Value);
                    int second = Convert.ToInt32(matchText.Groups[3].Value);
                    int Millisec = Convert.ToInt32(matchText.Groups[4].Value);

                    MusicDuration = (UInt64)((hour * 60 + minute) * 60 + second) * 1000 + (UInt64)Millisec * 10;
                }
            }
        }

        /// <summary>
        /// 终止线程
        /// </summary>
        public void StopThread()
        {
            // Read once: Start closes and clears proc on its own thread when ffmpeg ends.
            Process p = proc;
            if(p != null)
            {
                // proc is non-null only while Start is running. Killing the process makes
                // WaitForExit in Start return. If Start has just closed it, ffmpeg has
                // already ended and there is nothing to kill.
                try { p.Kill(); }
                catch (InvalidOperationException) { }
            }
        }
	}
}
