/*
 * Appends timestamped lines to the file named by logFile and can delete that file; logFile must be
 * set before either is used.
 */
using System;
using System.Text;
using TelbeLor;
using System.IO;
using TelbeLor.global;

namespace LogHelperNameSpace
{
    public class LogHelper
    {
        public static string logFile = "";

        /// <summary>
        /// 删除日志文件。
        /// </summary>
        public static void DeleteLog()
        {
            if (File.Exists(logFile))
            {
                File.Delete(logFile);
            }
        }

        /// <summary>
        /// 写日志文件。
        /// </summary>
        /// <param name="text">日志内容</param>
        public static void WriteLog(string text)
        {
            try
            {
                // Each entry ends with CRLF and starts with a local timestamp in the form
                // [yyyy-MM-dd HH:mm:ss].
                text += "\r\n";

                // The file is opened in append mode for each call and closed at once; any write
                // failure is swallowed, so logging never throws to the caller.
                using (StreamWriter sw = new StreamWriter(logFile, true, Encoding.UTF8))
                {
                    sw.Write(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss] ") + text);
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
