/*
 * Describes one published release as read from XML: its version, whether the package is fetched
 * automatically, where the change log, package and manual download pages are, and the package's
 * expected MD5. UpgradeHelper downloads and deserializes this shape, compares LatestVersion with
 * the version GetExeVersion reads from the running executable, and checks the downloaded package
 * against MD5 with GetFileMD5. The static helpers return an empty string on failure, and Load
 * returns null, so callers never receive an exception from them.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Diagnostics;

namespace Upgrade
{
    /// <summary>
    /// 升级配置
    /// </summary>
    public class UpgradeConfig
    {
        #region overrite

        /// <summary>
        /// Must parse with System.Version, for example 1.4.2, because UpgradeHelper builds a
        /// Version from it; an unparsable value throws there and abandons that check.
        /// </summary>
        private string _LatestVersion;

        public string LatestVersion
        {
            get
            {
                return _LatestVersion;
            }
            set
            {
                _LatestVersion = value;
            }
        }

        /// <summary>
        /// When true UpgradeHelper downloads UpgradePack and verifies it; when false it only
        /// records UpgradeUrl and UpgradeUrl_jp.
        /// </summary>
        private bool _AutoUpgrade;

        public bool AutoUpgrade
        {
            get
            {
                return _AutoUpgrade;
            }
            set
            {
                _AutoUpgrade = value;
            }
        }

        /// <summary>
        /// URL of the change-log XML; after download UpgradeStatus.UpgradeLog holds the local file
        /// path instead.
        /// </summary>
        private string _UpgradeLog;

        public string UpgradeLog
        {
            get
            {
                return _UpgradeLog;
            }
            set
            {
                _UpgradeLog = value;
            }
        }

        private string _UpgradePack;

        public string UpgradePack
        {
            get
            {
                return _UpgradePack;
            }
            set
            {
                _UpgradePack = value;
            }
        }

        private string _UpgradeUrl;

        public string UpgradeUrl
        {
            get
            {
                return _UpgradeUrl;
            }
            set
            {
                _UpgradeUrl = value;
            }
        }

        private string _UpgradeUrl_jp;

        public string UpgradeUrl_jp
        {
            get
            {
                return _UpgradeUrl_jp;
            }
            set
            {
                _UpgradeUrl_jp = value;
            }
        }

        /// <summary>
        /// Compared with GetFileMD5 by a case-sensitive Equals, so it must be 32 uppercase hex
        /// characters with no separators to match.
        /// </summary>
        private string _MD5;

        public string MD5
        {
            get
            {
                return _MD5;
            }
            set
            {
                _MD5 = value;
            }
        }

        private DateTime _UpgradeDate;

        public DateTime UpgradeDate
        {
            get
            {
                return _UpgradeDate;
            }
            set
            {
                _UpgradeDate = value;
            }
        }

        #endregion

        /// <summary>
        /// 根据exe路径获取版本
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetExeVersion(string path)
        {
            try
            {
                FileVersionInfo vi = FileVersionInfo.GetVersionInfo(path);

                return string.Format("{0}.{1}.{2}", vi.FileMajorPart, vi.FileMinorPart, vi.FileBuildPart);
            }
            catch
            {

                // Also returned for a missing file; new Version on this empty string throws, which
                // lands in the callers' catch blocks.
                return string.Empty;
            }
           
        }

        public static string GetMajorExeVersion(string path)
        {
            try
            {
                FileVersionInfo vi = FileVersionInfo.GetVersionInfo(path);

                return string.Format("{0}.{1}", vi.FileMajorPart, vi.FileMinorPart);
            }
            catch
            {

                return string.Empty;
            }

        }

        /// <summary>
        /// 获取文件的MD5
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetFileMD5(string path)
        {
            try
            {
                using FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);

                using MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                Byte[] result = md5.ComputeHash(fs);

                // BitConverter writes uppercase pairs joined by dashes, so bytes 0x0A,0xFF become
                // "0A-FF" and then "0AFF" after the Replace.
                string str = System.BitConverter.ToString(result);               
                str = str.Replace("-", "");
                fs.Close();
                return str;
            }
            catch
            {
                // A missing or locked file gives an empty string, which never equals a real hash.
                return string.Empty;
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        /// <param name="path"></param>
        public bool Save(string path)
        {
            try
            {
                string xml = XmlSerializerHelper.XmlSerialize(this);
                if (string.IsNullOrWhiteSpace(xml))
                {
                    return false;
                }
                File.WriteAllText(path, xml);
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// 加载配置
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static UpgradeConfig Load(string path)
        {
            try
            {
                string xml = File.ReadAllText(path);
                // Malformed XML deserializes to null and read errors are caught below, so callers
                // must test for null.
                return XmlSerializerHelper.XmlDeserialize<UpgradeConfig>(xml);
            }
            catch
            {
                return null;
            }
        }
    }
}
