/*
 * Local record of the last update check, written to UpgradeStatus.config by UpgradeHelper and read
 * back on the next check and by CheckUpgrade handlers. Each check starts from the previous file's
 * values and overwrites only the fields its path touches, so the others keep their earlier values.
 */
using System;

namespace Upgrade
{
    /// <summary>
    /// 升级状态
    /// </summary>
    public class UpgradeStatus
    {

        #region override 

        /// <summary>
        /// Set on every check that obtained a configuration, whether or not an update was found.
        /// </summary>
        private DateTime _CheckDate;

        public DateTime CheckDate
        {
            get
            {
                return _CheckDate;
            }
            set
            {
                _CheckDate = value;
            }
        }

        private bool _Upgrade;

        /// <summary>
        /// True only after the background loop finishes, with a verified local package in automatic
        /// mode or recorded URLs in manual mode; the user check always stores false.
        /// </summary>
        public bool Upgrade
        {
            get
            {
                return _Upgrade;
            }
            set
            {
                _Upgrade = value;
            }
        }

        private bool _AutoUpgrade;
        /// <summary>
        /// 是否自动升级
        /// </summary>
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
        /// Local log file path after a successful download; empty when the download failed or the
        /// program is current.
        /// </summary>
        private string _UpgradeLog;
        /// <summary>
        /// 升级记录文件路径
        /// </summary>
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

        private string _UpgradeUrl;

        /// <summary>
        /// 更新的地址
        /// </summary>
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

        /// <summary>
        /// 更新的地址
        /// </summary>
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
        /// A local upgrade.exe path when written by the background loop, but the configuration's
        /// value copied as is when written by the user check.
        /// </summary>
        private string _UpgradePack;
        /// <summary>
        /// 升级包路径
        /// </summary>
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

        /// <summary>
        /// The LatestVersion from the most recent configuration.
        /// </summary>
        private string _LastVersion;

        public string LastVersion
        {
            get
            {
                return _LastVersion;
            }
            set
            {
                _LastVersion = value;
            }
        }

        private string _SkipVersion;

        public string SkipVersion
        {
            get
            {
                return _SkipVersion;
            }
            set
            {
                _SkipVersion = value;
            }
        }

        /// <summary>
        /// DateTime fields missing from the XML stay DateTime.MinValue.
        /// </summary>
        private DateTime _TipTime;

        public DateTime TipTime
        {
            get
            {
                return _TipTime;
            }
            set
            {
                _TipTime = value;
            }
        }

        #endregion
    }
}
