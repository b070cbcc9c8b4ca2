/*
 * Holds a change log as two lists of version entries, each with a version string, a date and
 * description lines, and loads or saves it as XML through XmlSerializerHelper. UpgradeHelper
 * downloads this XML to upgradelog.config, and GetUpgradeLog reads it back with the same
 * deserializer.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Upgrade
{
    public class UpgradeLog
    {
        #region override


        private List<UpgradeItem> _Logs;

        /// <summary>
        /// Created on first read, so the getter never returns null even when the XML lacked the
        /// element.
        /// </summary>
        public List<UpgradeItem> Logs
        {
            get
            {
                if (_Logs == null)
                {
                    _Logs = new List<UpgradeItem>();
                }
                return _Logs;
            }
            set
            {
                _Logs = value;
            }
        }

        private List<UpgradeItem> _Logs_jp;

        /// <summary>
        /// Same lazy creation as Logs.
        /// </summary>
        public List<UpgradeItem> Logs_jp
        {
            get
            {
                if (_Logs_jp == null)
                {
                    _Logs_jp = new List<UpgradeItem>();
                }
                return _Logs_jp;
            }
            set
            {
                _Logs_jp = value;
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// 加载配置
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static UpgradeLog Load(string path)
        {
            // Unlike Save, a missing or unreadable file throws here; malformed XML returns null
            // instead.
            string xml = File.ReadAllText(path);
            return XmlSerializerHelper.XmlDeserialize<UpgradeLog>(xml);
        }


        /// <summary>
        /// 保存配置
        /// </summary>
        /// <param name="path"></param>
        public bool Save(string path)
        {
            try
            {
                string xml = XmlSerializerHelper.XmlSerialize<UpgradeLog>(this);
                // Any serialization or write error gives false.
                File.WriteAllText(path, xml);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }

    public class UpgradeItem
    {
        #region override

        private DateTime _Date;

        public DateTime Date
        {
            get
            {
                return _Date;
            }
            set
            {
                _Date = value;
            }
        }

        private string[] _Descriptions;

        public string[] Descriptions
        {
            get
            {
                // When unset, the getter returns a one-element array holding null, not an empty
                // array.
                if (_Descriptions == null)
                {
                    _Descriptions = new string[1];
                }
                return _Descriptions;
            }
            set
            {
                _Descriptions = value;
            }
        }

        private string _Version;

        public string Version
        {
            get
            {
                return _Version;
            }
            set
            {
                _Version = value;
            }
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            // A blank version prints "UNKNOW"; otherwise version 1.2.0 prints as "1.2.0
            // (yyyy-MM-dd)" with the date filled in after a leading space.
            if (string.IsNullOrWhiteSpace(Version)) return "UNKNOW";
            string str = _Date.ToString(" (yyyy-MM-dd)");
            return Version + str;
        }


        #endregion

    }
}
