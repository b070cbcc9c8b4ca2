/*
 * Holds user-supplied download settings and turns them into command-line argument strings for an
 * external tool. GetGeneralParameters gathers credentials, proxy and rate limit into one quoted -c
 * group. Both GetAnalysisParameters and GetDownloadParameters embed that group after a mode flag
 * and the application version from General.GetVersion, and both end with -i and the quoted page
 * URL. The download variant also adds the output path and the format list. The properties are
 * plain fields with no validation, so values enter the string exactly as given.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
namespace TelbeLor.youtube
{
    public class Parameters
    {
        private string _UserName;
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }
        private string _Password;
        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }
        private string _WebpageUrl;
        /// <summary>
        /// 网页地址
        /// </summary>
        public string WebpageUrl
        {
            get { return _WebpageUrl; }
            set { _WebpageUrl = value; }
        }

        private string _VideoInfoJson;
        public string VideoInfoJson
        {
            get { return _VideoInfoJson; }
            set { _VideoInfoJson = value; }
        }

        private string _Proxy;
        /// <summary>
        /// 内网代理 (域名 || IP): (port)
        /// </summary>
        public string Proxy
        {
            get { return _Proxy; }
            set { _Proxy = value; }
        }

        private string _AudioID;
        /// <summary>
        /// 如果配置了，将使用自定义的音频下载
        /// </summary>
        public string AudioID
        {
            get { return _AudioID; }
            set { _AudioID = value; }
        }

        private string _VideoID;
        /// <summary>
        /// 如果配置了，将使用自定义的视频下载
        /// </summary>
        public string VideoID
        {
            get { return _VideoID; }
            set { _VideoID = value; }
        }
        private string _RateLimit;
        /// <summary>
        /// 下载的速率限制
        /// </summary>
        public string RateLimit
        {
            get { return _RateLimit; }
            set { _RateLimit = value; }
        }
        private string _ExeFile;
        
        /// <summary>
        /// youtube-dl可执行文件，绝对地址
        /// </summary>
        public string ExeFile
        {
            get { return _ExeFile; }
            set { _ExeFile = value; }
        }
        private string _ScriptPath;
        /// <summary>
        /// PythonLib压缩包地址，绝对地址
        /// </summary>
        public string ScriptPath
        {
            get { return _ScriptPath; }
            set { _ScriptPath = value; }
        }

        /// <summary>
        /// The list reference is fixed and read-only; callers fill it in place, and
        /// GetDownloadParameters joins its entries with commas.
        /// </summary>
        private List<string> _Formats = new List<string>();
        /// <summary>
        /// 下载格式
        /// </summary>
        public List<string> Formats
        {
            get { return _Formats; }
        }

        private string _OutputPath;
        /// <summary>
        /// 输出路径，仅仅在DownMedia中生效
        /// </summary>
        public string OutputPath
        {
            get { return _OutputPath; }
            set { _OutputPath = value; }
        }

        #region 获取相应的命令行参数


        /// <summary>
        /// Each option adds its own trailing space, then the whole group is wrapped in quotes once
        /// after -c. For example, Proxy "host:8080" with RateLimit "204800" gives -c "--proxy
        /// host:8080 -r 204800 " plus a trailing space. With no settings the result is an empty
        /// string and no -c appears.
        /// </summary>
        private string GetGeneralParameters()
        {
            string Parameters = "";
            // User name and password are added only as a pair; if one is blank, neither is added.
            if (!string.IsNullOrWhiteSpace(UserName)
                && !string.IsNullOrWhiteSpace(Password))
            {
                Parameters += "-u " + UserName + " ";
                Parameters += "-p " + Password + " ";
            }

            if (!string.IsNullOrWhiteSpace(Proxy))
            {
                Parameters += "--proxy " + Proxy + " ";
            }

            if (!string.IsNullOrWhiteSpace(RateLimit))
            {
                Parameters += "-r " + RateLimit + " ";
            }

            if (!string.IsNullOrWhiteSpace(Parameters))
            {
                Parameters = "-c \"" + Parameters + "\" ";
            }

            return Parameters;
        }

        /// <summary>
        /// Returns an empty string when no page URL is set, so callers can tell that nothing can be
        /// analysed. Otherwise it builds "-a -v" with the version, the general group, and then -i
        /// with the quoted URL, with no trailing space.
        /// </summary>
        public string GetAnalysisParameters()
        {
            //url
            if (string.IsNullOrWhiteSpace(WebpageUrl))
            {
                return "";
            }

            int VersionMajor = 0;//版本号用于文件校验
            int VersionMinor = 0;//版本号用于文件校验
            int VersionBuild = 0;//版本号用于文件校验
            // The three parts arrive by ref and are joined with dots below; for example, 3, 4 and
            // 19 give 3.4.19.
            General.GetVersion(ref VersionMajor, ref VersionMinor, ref VersionBuild);

            //-a -v 3.4.19 -c "-r 204800" -i "url"
            string Parameters = string.Format("-a -v {0}.{1}.{2} ", VersionMajor, VersionMinor, VersionBuild);


            Parameters += GetGeneralParameters();


            Parameters += "-i " + "\"" + WebpageUrl + "\"";

            return Parameters;
        }

        /// <summary>
        /// 例子：
        /// -d -v 3.6.1 -c "-u xxx -p xxx --proxy xxx -r 204800" -o "下载的位置" -f 137,140 -i "url"
        /// </summary>
        /// <returns></returns>
        public string GetDownloadParameters()
        {
            int VersionMajor = 0;//版本号用于文件校验
            int VersionMinor = 0;//版本号用于文件校验
            int VersionBuild = 0;//版本号用于文件校验
            General.GetVersion(ref VersionMajor, ref VersionMinor, ref VersionBuild);

            //-d -v 3.4.19 -c "-r 204800" -i "url"
            string Parameters = string.Format("-d -v {0}.{1}.{2} ", VersionMajor, VersionMinor, VersionBuild);


            Parameters += GetGeneralParameters();

            // Removes exactly one trailing backslash and writes the result back into the
            // OutputPath property; "C:\out\" becomes "C:\out". Under standard Windows argument
            // parsing, a backslash just before the closing quote would escape that quote.
            if (!string.IsNullOrEmpty(OutputPath) && OutputPath.EndsWith("\\"))
            {//容错
                OutputPath = OutputPath.Remove(OutputPath.Length - 1, 1);
            }
            if (!string.IsNullOrWhiteSpace(OutputPath))
            {
                Parameters += "-o " + "\"" + OutputPath + "\" ";
            }
            // -f is left out when the list is empty or when its first entry is "0" or blank. Only
            // the first entry is checked, so later blank entries are still joined. For example,
            // {"137","140"} gives "-f 137,140 ".
            if (Formats.Count > 0
                && !Formats[0].Equals("0")
                && !string.IsNullOrWhiteSpace(Formats[0]))
            {
                Parameters += "-f ";
                for (int i = 0; i < Formats.Count; i++)
                {
                    Parameters += Formats[i];
                    if (i < Formats.Count - 1)
                    {//容错
                        Parameters += ",";
                    }
                }
                Parameters += " ";
            }

            Parameters += "-i " + "\"" + WebpageUrl + "\"";

            // Only the traced copy is masked, by replacing the "-p value " fragment with "-p ***
            // "; the returned string still contains the password.
            Trace.WriteLine(string.IsNullOrWhiteSpace(Password) ? Parameters : Parameters.Replace("-p " + Password + " ", "-p *** "));
            return Parameters;
        }
        #endregion
    }
}
