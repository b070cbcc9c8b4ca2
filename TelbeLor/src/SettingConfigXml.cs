/*
 * Holds the application's user preferences as one shared object that is loaded from
 * preferences.xml in the config folder and written back by SaveToXml. GetInstance builds the
 * object once: it deserializes the file when present and fills blank output folders with defaults.
 * It resets the subtitle font settings when the saved SettingVersion is older than the current
 * one, falls back to a fresh instance, and makes sure the four output folders exist. VlcFontFamily
 * picks a subtitle font lazily from the system code page, the UI culture and the installed fonts,
 * using the code-page culture sets and the two font tables. Nested enums give the types of several
 * preference fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Media;
using LogHelperNameSpace;

namespace TelbeLor
{
    public class SettingConfigXml
    {
        /// <summary>
        /// Enum fields without an initializer take the member with value 0. So RecentFilesType
        /// starts as Save, TrayType as MinimizeToTray, and both sort fields as Default.
        /// </summary>
        public StayonTopEnum StayontopType = StayonTopEnum.Never;
        public RecentFilesEnum RecentFilesType;
        public CheckUpdatesEnum UpdateType = CheckUpdatesEnum.Always;
        public PlayerTrayEnum TrayType;
        /// <summary>
        /// The four default folder paths are built from the user's known folders. GetInstance
        /// rebuilds each with the same format when a loaded value is blank or its folder cannot be
        /// created, so a changed default has to be changed in all three places.
        /// </summary>
        public string ScreenShotPath = string.Format("{0}\\Screenshot", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
        public string DownloadVideoPath = string.Format("{0}\\Download Videos", Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
        public string ConvertAudioPath = string.Format("{0}\\Download Music", Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
        public string MirrorVideosPath = string.Format("{0}\\Mirror Videos", Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));

        public string ProxyAddress = string.Empty;
        public bool ProxyChecked;
        public string LastAutoUpdateDate = string.Empty;
        public SortLocalAudioNameEnum SortLocalAudioName;
        public SortLocalAudioTypeEnum SortLocalAudioType;

        public string ListDisplayType = "List";
        /// <summary>
        /// DateTime fields that are never assigned hold DateTime.MinValue.
        /// </summary>
        public DateTime LastAutoCheckDate;
        public DateTime UserUpdateDate;
        public bool AirplayitServiceOpen = true;
        public int ScreenMirroringHeight = 720;

        public string PreferredVideoFormatValue = "MP4";
        public string PreferredVideoResolutionValue = "1080P";

        public string RegisterLicense = string.Empty;
        public string LicenseVersion = string.Empty;
        public string LicenseSkipVersion = string.Empty;

        /// <summary>
        /// Null on a freshly constructed instance, so readers have to handle a missing list.
        /// </summary>
        public List<string> RecentFileList;
        public int LanguageIndex;

        public int NewPlaylistCycleType;

        /// <summary>
        /// Overwritten with PublicStaticParams.CurrentXmlVersion on every load. Once the object is
        /// saved again, the font reset in GetInstance does not repeat for the same version.
        /// </summary>
        public int SettingVersion;
        public DateTime LastRegisterDate;

        // vlc font setting.
        private string _FontFamily = "";

    #region codepage info
        // Thai codepage and font family declarations
        private HashSet<string> codepage_874 = new HashSet<string> { "th-th" };

        // Japan
        private HashSet<string> codepage_932 = new HashSet<string> { "ja-jp" };

        // Chinese Simplified
        private HashSet<string> codepage_936 = new HashSet<string> { "zh-cn", "zh-hk", "zh-tw" };

        // Korean
        private HashSet<string> codepage_949 = new HashSet<string> { "ko-kr" };

        // Chinese Traditional:
        private HashSet<string> codepage_950 = new HashSet<string> { "zh-hk", "zh-mo", "zh-tw" };

        // 1250 (Central Europe)
        private HashSet<string> codepage_1250 = new HashSet<string>{"bs-latn-ba", "cs-cz", "hr-ba",
                                                                    "hr-hr", "hu-hu", "pl-pl",
                                                                    "ro-ro", "sk-sk", "sl-si",
                                                                    "sq-al", "sr-latn-ba",
                                                                    "sr-latn-cs", "sr-latn-me",
                                                                    "sr-latn-rs", "tk-tm"};

        // 1251 (Cyrillic script   bg, mk, ru, sr)
        private HashSet<string> codepage_1251 = new HashSet<string>{"az-cyrl-az", "ba-ru", "be-by",
                                                                    "bg-bg", "bs-cyrl-ba", "ky-kg",
                                                                    "mk-mk", "mn-mn", "ru-ru",
                                                                    "sah-ru", "sr-cyrl-ba",
                                                                    "sr-cyrl-cs", "sr-cyrl-me",
                                                                    "sr-cyrl-rs", "tg-cyrl-tj",
                                                                    "tt-ru", "uk-ua", "uz-cyrl-uz"};

        // 1252 (Western Europe)
        private HashSet<string> codepage_1252 = new HashSet<string>{"af-za",  "arn-cl", "br-fr",
                                                                    "ca-es",  "co-fr", "cy-gb",
                                                                    "da-dk", "de-at", "de-ch",
                                                                    "de-de", "de-li", "de-lu",
                                                                    "dsb-de", "en-029", "en-au",
                                                                    "en-bz", "en-ca", "en-gb",
                                                                    "en-ie", "en-in", "en-jm",
                                                                    "en-my", "en-nz", "en-ph",
                                                                    "en-sg", "en-tt", "en-us",
                                                                    "en-za", "en-zw", "es-ar",
                                                                    "es-bo", "es-cl", "es-co",
                                                                    "es-cr", "es-do", "es-ec",
                                                                    "es-es", "es-gt", "es-hn",
                                                                    "es-mx", "es-ni", "es-pa",
                                                                    "es-pe", "es-pr", "es-py",
                                                                    "es-sv", "es-us", "es-uy",
                                                                    "es-ve", "eu-es", "fi-fi",
                                                                    "fil-ph", "fo-fo", "fr-be",
                                                                    "fr-ca", "fr-ch", "fr-fr",
                                                                    "fr-lu", "fr-mc", "fy-nl",
                                                                    "ga-ie", "gd-gb", "gl-es",
                                                                    "gsw-fr", "ha-latn-ng",
                                                                    "hsb-de", "id-id", "ig-ng",
                                                                    "is-is", "it-ch", "it-it",
                                                                    "iu-latn-ca", "kl-gl",
                                                                    "lb-lu", "moh-ca", "ms-bn",
                                                                    "ms-my", "nb-no", "nl-be",
                                                                    "nl-nl", "nn-no", "nso-za",
                                                                    "oc-fr", "pt-br", "pt-pt",
                                                                    "qut-gt", "quz-bo", "quz-ec",
                                                                    "quz-pe", "rm-ch", "rw-rw",
                                                                    "se-fi", "se-no", "se-se",
                                                                    "sma-no", "sma-se", "smj-no",
                                                                    "smj-se", "smn-fi", "sms-fi",
                                                                    "sv-fi", "sv-se", "sw-ke",
                                                                    "tn-za", "tzm-latn-dz",
                                                                    "wo-sn", "xh-za", "yo-ng",
                                                                    "zu-za"};

        // 1253 (Greek)
        private HashSet<string> codepage_1253 = new HashSet<string> { "el-gr"};

        // 1254 (Turkish)
        private HashSet<string> codepage_1254 = new HashSet<string> { "az-latn-az","tr-tr", "uz-latn-uz" };

        // 1255 (Hebrew)
        private HashSet<string> codepage_1255 = new HashSet<string> { "he-il"};

        // 1256 (Arabic  also used for Persian and Urdu)
        private HashSet<string> codepage_1256 = new HashSet<string>{"ar-ae", "ar-bh", "ar-dz",
                                                                    "ar-eg", "ar-iq", "ar-jo",
                                                                    "ar-kw", "ar-lb", "ar-ly",
                                                                    "ar-ma", "ar-om", "ar-qa",
                                                                    "ar-sa", "ar-sy", "ar-tn",
                                                                    "ar-ye", "fa-ir", "prs-af",
                                                                    "ug-cn", "ur-pk"};

        // 1257 (Baltic)
        private HashSet<string> codepage_1257 = new HashSet<string> { "et-ee", "lt-lt", "lv-lv" };

        // 1258 (Vietnamese)
        private HashSet<string> codepage_1258 = new HashSet<string> { "vi-vn"};
        #endregion

        /// <summary>
        /// Returns the cached font name when one is set; otherwise it derives a name and caches it
        /// in _FontFamily. Setting an empty string makes the next read derive it again, which is
        /// how GetInstance's version reset forces a fresh choice.
        /// </summary>
        public string VlcFontFamily {
            get    {
                if (string.IsNullOrEmpty(_FontFamily))
                {
                    // The code page comes from Encoding.Default and the tag from the current UI
                    // culture. The tag is lower-cased to match the culture sets and the
                    // LanguageFontTable keys.
                    int codepage = System.Text.Encoding.Default.CodePage;
                    string lang_tag = System.Globalization.CultureInfo.CurrentUICulture.Name.ToLower();

                    HashSet<string> culture = null;
                    HashSet<string> lang_tag_hs = GetCulture(codepage);
                    // When the code page is unlisted (null set) or its set contains the UI tag,
                    // the font is looked up by language tag. Example: code page 1252 with en-us
                    // matches the set, but en-us has no LanguageFontTable entry, so the indexer
                    // yields null and the installed-font scan decides.
                    if (lang_tag_hs == null || lang_tag_hs.Contains(lang_tag))
                    {
                        // culture then holds only the UI tag, so the fallback scan looks only for
                        // fonts localized for that one language.
                        _FontFamily = LanguageFontTable[lang_tag] as string;

                        culture = new HashSet<string>();
                        culture.Add(lang_tag);
                    }
                    else
                    {
                        // Here the UI language does not fit the code page, so the code page
                        // decides. Example: code page 936 with en-us takes CodepageFontTable[936],
                        // and the scan then accepts fonts localized for any tag in codepage_936.
                        _FontFamily = CodepageFontTable[codepage] as string;
                        culture = lang_tag_hs;
                    }

                    // A table name is returned only if an installed family has exactly that
                    // Source; the string comparison is case-sensitive.
                    if (!string.IsNullOrEmpty(_FontFamily))
                    {
                        foreach (FontFamily font in Fonts.SystemFontFamilies)
                        {
                            if (_FontFamily == font.Source)
                            {
                                return _FontFamily;
                            }
                        }
                    }

                    // Fallback: the first installed family, in Fonts.SystemFontFamilies order,
                    // that carries a localized family name for any tag in culture is taken and
                    // cached.
                    foreach (FontFamily font in Fonts.SystemFontFamilies)
                    {
                        var language_specific_strings = font.FamilyNames;
                        foreach (var language in language_specific_strings.Keys)
                        {
                            // FamilyNames keys are XmlLanguage values; their IetfLanguageTag is
                            // what gets checked against the lower-cased tags in culture.
                            if (culture.Contains(language.IetfLanguageTag))
                            {
                                _FontFamily = font.Source;
                                return _FontFamily;
                            }
                        }
                    }

                    // Arial is used only when neither table gave a name and no installed font
                    // matched. If a table gave a name that is not installed and the scan also
                    // finds nothing, that name is kept and returned.
                    if (string.IsNullOrEmpty(_FontFamily))
                    {
                        _FontFamily = "Arial";
                    }
                }
                return _FontFamily;
            }

            set {
                _FontFamily = value;
            }
        }
        
        /// <summary>
        /// Maps a Windows code page to the set of lower-case culture tags that VlcFontFamily treats
        /// as fitting it. Any code page outside the fourteen listed cases yields null, which sends
        /// VlcFontFamily to the language table.
        /// </summary>
        HashSet<string> GetCulture(int codepage)
        {
            switch (codepage)
            { 
            case 874:
                return codepage_874;
            case 932:
                return codepage_932;
            case 936:
                return codepage_936;
            case 949:
                return codepage_949;
            case 950:
                return codepage_950;
            case 1250:
                return codepage_1250;
            case 1251:
                return codepage_1251;
            case 1252:
                return codepage_1252;
            case 1253:
                return codepage_1253;
            case 1254:
                return codepage_1254;
            case 1255:
                return codepage_1255;
            case 1256:
                return codepage_1256;
            case 1257:
                return codepage_1257;
            case 1258:
                return codepage_1258;
            default:
                return null;
            }
        }

        /// <summary>
        /// Keyed by lower-case culture tag; a missing tag returns null from the indexer. It is
        /// consulted only when the code page is unlisted or its set contains the UI tag. Tags
        /// absent from every code-page set, such as am-et, are therefore reached only under an
        /// unlisted code page.
        /// </summary>
        Hashtable LanguageFontTable = new Hashtable()
                {
                    {"af-za", "Segoe UI"},
                    {"sq-al","Segoe UI"},
                    {"am-et","Ebrima"},
                    {"ar-sa","Segoe UI"},
                    {"hy-am","Segoe UI"},
                    {"as-in","Nirmala UI"},
                    {"az-latn-az","Segoe UI"},
                    {"bn-bd","Nirmala UI"},
                    {"bn-in","Nirmala UI"},
                    {"eu-es","Segoe UI"},
                    {"be-by","Segoe UI"},
                    {"bs-latn-ba","Segoe UI"},
                    {"bg-bg","Segoe UI"},
                    {"ca-es","Segoe UI"},
                    {"ku-arab-iq","Segoe UI"},
                    {"chr-cher-us","Gadugi"},
                    {"zh-cn","Microsoft YaHei UI"},
                    {"zh-hk","Microsoft JhengHei UI"},
                    {"zh-tw","Microsoft JhengHei UI"},
                    {"hr-hr","Segoe UI"},
                    {"cs-cz","Segoe UI"},
                    {"da-dk","Segoe UI"},
                    {"prs-af","Segoe UI"},
                    {"nl-nl","Segoe UI"},
                    {"en-gb","Segoe UI"},
                    {"et-ee","Segoe UI"},
                    {"fil-ph","Segoe UI"},
                    {"fi-fi","Segoe UI"},
                    {"fr-fr","Segoe UI"},
                    {"gl-es","Segoe UI"},
                    {"ka-ge","Segoe UI"},
                    {"de-de","Segoe UI"},
                    {"el-gr","Segoe UI"},
                    {"gu-in","Nirmala UI"},
                    {"ha-latn-ng","Segoe UI"},
                    {"he-il","Segoe UI"},
                    {"hi-in","Nirmala UI"},
                    {"hu-hu","Segoe UI"},
                    {"is-is","Segoe UI"},
                    {"ig-ng","Segoe UI"},
                    {"id-id","Segoe UI"},
                    {"ga-ie","Segoe UI"},
                    {"xh-za","Segoe UI"},
                    {"zu-za","Segoe UI"},
                    {"it-it","Segoe UI"},
                    {"ja-jp","Meiryo UI"},
                    {"kn-in","Nirmala UI"},
                    {"kk-kz","Segoe UI"},
                    {"km-kh","Khmer UI"},
                    {"qut-gt","Segoe UI"},
                    {"rw-rw","Segoe UI"},
                    {"sw-ke","Segoe UI"},
                    {"kok-in","Nirmala UI"},
                    {"ko-kr","Malgun Gothic"},
                    {"ky-kg","Segoe UI"},
                    {"lv-lv","Segoe UI"},
                    {"lt-lt","Segoe UI"},
                    {"lb-lu","Segoe UI"},
                    {"mk-mk","Segoe UI"},
                    {"ms-my","Segoe UI"},
                    {"ml-in","Nirmala UI"},
                    {"mt-mt","Segoe UI"},
                    {"mi-nz","Segoe UI"},
                    {"mr-in","Nirmala UI"},
                    {"mn-mn","Segoe UI"},
                    {"ne-np","Nirmala UI"},
                    {"nb-no","Segoe UI"},
                    {"nn-no","Segoe UI"},
                    {"or-in","Nirmala UI"},
                    {"fa-ir","Segoe UI"},
                    {"pl-pl","Segoe UI"},
                    {"pt-br","Segoe UI"},
                    {"pt-pt","Segoe UI"},
                    {"pa-in","Nirmala UI"},
                    {"pa-arab-pk","Segoe UI"},
                    {"quz-pe","Segoe UI"},
                    {"ro-ro","Segoe UI"},
                    {"ru-ru","Segoe UI"},
                    {"gd-gb","Segoe UI"},
                    {"sr-cyrl-ba","Segoe UI"},
                    {"sr-cyrl-cs","Segoe UI"},
                    {"sr-latn-cs","Segoe UI"},
                    {"nso-za","Segoe UI"},
                    {"tn-za","Segoe UI"},
                    {"sd-arab-pk","Segoe UI"},
                    {"si-lk","Nirmala UI"},
                    {"sk-sk","Segoe UI"},
                    {"sl-si","Segoe UI"},
                    {"es-es","Segoe UI"},
                    {"sv-se","Segoe UI"},
                    {"tg-cyrl-tj","Segoe UI"},
                    {"ta-in","Nirmala UI"},
                    {"tt-ru","Segoe UI"},
                    {"te-in","Nirmala UI"},
                    {"th-th","Leelawadee"},
                    {"ti-et","Ebrima"},
                    {"tr-tr","Segoe UI"},
                    {"tk-tm","Segoe UI"},
                    {"uk-ua","Segoe UI"},
                    {"ur-pk","Segoe UI"},
                    {"ug-cn","Segoe UI"},
                    {"uz-latn-uz","Segoe UI"},
                    {"ca-es-valencia","Segoe UI"},
                    {"vi-vn","Segoe UI"},
                    {"cy-gb","Segoe UI"},
                    {"wo-sn","Segoe UI"},
                    {"yo-ng","Segoe UI"},
                };

        /// <summary>
        /// Keyed by int code page, with one entry for each code page GetCulture recognizes. Used
        /// when the UI language lies outside that code page's set.
        /// </summary>
        Hashtable CodepageFontTable = new Hashtable()
                    {
                        {1257, "Segoe UI"},
                        {1256, "Segoe UI"},
                        {1255, "Segoe UI"},
                        {1254, "Segoe UI"},
                        {1253, "Segoe UI"},
                        {1252, "Segoe UI"},
                        {1251, "Segoe UI"},
                        {1250, "Segoe UI"},
                        {950, "Microsoft JhengHei"},
                        {949, "Malgun Gothic"},
                        {874, "Leelawadee"},
                        {936, "Microsoft YaHei"},
                        {932, "Meiryo UI"},
                        {1258, "Segoe UI"},
                    };
        /// <summary>
        /// Subtitle rendering defaults. The version reset in GetInstance writes the same values
        /// back, so the two places have to agree.
        /// </summary>
        public int VlcFontSize = 2;
        public int VlcFontAutoDetectFuzzy = 3;
        public int VlcFontFreeTypeOpacity = 255;
        public int VlcFontBackgroundOpacity;
        public int VlcCodepage;
        public string VlcFontFreeTypeColor = "#FFFFFFFF";
        public string VlcFontFreeBackgroundColor = "#FF000000";

        public string OpenVideoDir = string.Empty;
        public string OpenMusicDir = string.Empty;
        public string OpenSubtitleDir = string.Empty;
        public string OpenTsDir = string.Empty;

        /// <summary>
        /// Shared instance. It stays null until GetInstance manages to assign it and is not cleared
        /// anywhere in this class.
        /// </summary>
        private static SettingConfigXml xmlInstance;

        /// <summary>
        /// Private, so other code in the program obtains the object through GetInstance, which
        /// calls this for its fallback instance.
        /// </summary>
        private SettingConfigXml()
        {

        }

        /// <summary>
        /// Builds the instance on the first call and returns the same object afterwards. If reading
        /// the file throws, the outer catch logs it and null is returned; the field is still null,
        /// so the next call tries again. Once the field is assigned, a later failure in the folder
        /// checks is logged and the partly checked instance is kept.
        /// </summary>
        public static SettingConfigXml GetInstance()
        {
            if (xmlInstance == null)
            {
                try
                {
                    // The config path is concatenated directly with the file name, so
                    // General.GetConfigPath has to return it with a trailing separator.
                    string _file = General.GetConfigPath() + "preferences.xml";
                    if (File.Exists(_file))
                    {
                        string xml = File.ReadAllText(_file);
                        // An empty or whitespace-only file is treated like a missing one and leads
                        // to a fresh instance.
                        if (!string.IsNullOrWhiteSpace(xml))
                        {
                            // An exception here is only logged. If it happens before xmlInstance
                            // is assigned, the field stays null and a fresh instance is made
                            // below.
                            try
                            {
                                xmlInstance = Upgrade.XmlSerializerHelper.XmlDeserialize<SettingConfigXml>(xml);
                                if (xmlInstance != null)
                                {
                                    // A loaded file may hold blank paths; each one is replaced by
                                    // the same default the field initializer uses.
                                    if (string.IsNullOrWhiteSpace(xmlInstance.ScreenShotPath))
                                    {
                                        xmlInstance.ScreenShotPath = string.Format("{0}\\Screenshot", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                                    }

                                    if (string.IsNullOrWhiteSpace(xmlInstance.DownloadVideoPath))
                                    {
                                        xmlInstance.DownloadVideoPath = string.Format("{0}\\Download Videos", Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
                                    }

                                    if (string.IsNullOrWhiteSpace(xmlInstance.ConvertAudioPath))
                                    {
                                        xmlInstance.ConvertAudioPath = string.Format("{0}\\Download Music", Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
                                    }

                                    if (string.IsNullOrWhiteSpace(xmlInstance.MirrorVideosPath))
                                    {
                                        xmlInstance.MirrorVideosPath = string.Format("{0}\\Mirror Videos", Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
                                    }

                                    // Only the exact value "List" changes the shared display
                                    // style; any other value leaves
                                    // PublicStaticParams.ListDisplayStyle as it was.
                                    if (xmlInstance.ListDisplayType.Equals("List"))
                                    {
                                        PublicStaticParams.ListDisplayStyle = PublicStaticParams.EnumListStyle.List;
                                    }

                                    // When the saved SettingVersion is older than the current one,
                                    // every subtitle font setting returns to its default, and the
                                    // empty VlcFontFamily makes the next read choose a font again.
                                    // Example: a file saved at version 1 with a current version of
                                    // 2 is reset; a file already at 2 keeps its values.
                                    if (PublicStaticParams.CurrentXmlVersion > xmlInstance.SettingVersion)
                                    {
                                        xmlInstance.VlcFontFamily = "";
                                        xmlInstance.VlcCodepage = 0;
                                        xmlInstance.VlcFontSize = 2;
                                        xmlInstance.VlcFontAutoDetectFuzzy = 3;
                                        xmlInstance.VlcFontFreeTypeOpacity = 255;
                                        xmlInstance.VlcFontBackgroundOpacity = 0;
                                        xmlInstance.VlcFontFreeTypeColor = "#FFFFFFFF";
                                        xmlInstance.VlcFontFreeBackgroundColor = "#FF000000";
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.WriteLog(string.Format("Init xml failed, {0}", ex.Message));
                            }


                        }
                    }

                    // Covers a missing, blank or unparsable file, and a deserializer that returned
                    // null.
                    if (xmlInstance == null)
                    {
                        xmlInstance = new SettingConfigXml();
                    }

                    // Stamped after the upgrade check, so that check compared against the version
                    // read from the file, not against this value.
                    xmlInstance.SettingVersion = PublicStaticParams.CurrentXmlVersion;

                    // Each output folder is created if missing. If creation fails, for example on
                    // a saved path that is invalid or not accessible, the path reverts to its
                    // default and creation is tried once more. An exception from that second
                    // attempt reaches the outer catch and skips the remaining folder checks.
                    if (!Directory.Exists(xmlInstance.ScreenShotPath))
                    {
                        try
                        {
                            Directory.CreateDirectory(xmlInstance.ScreenShotPath);
                        }
                        catch
                        {
                            xmlInstance.ScreenShotPath = string.Format("{0}\\Screenshot", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                            Directory.CreateDirectory(xmlInstance.ScreenShotPath);
                        }
                    }

                    if (!Directory.Exists(xmlInstance.DownloadVideoPath))
                    {
                        try
                        {
                            Directory.CreateDirectory(xmlInstance.DownloadVideoPath);
                        }
                        catch
                        {
                            xmlInstance.DownloadVideoPath = string.Format("{0}\\Download Videos", Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
                            Directory.CreateDirectory(xmlInstance.DownloadVideoPath);
                        }
                    }

                    if (!Directory.Exists(xmlInstance.ConvertAudioPath))
                    {
                        try
                        {
                            Directory.CreateDirectory(xmlInstance.ConvertAudioPath);
                        }
                        catch
                        {
                            xmlInstance.ConvertAudioPath = string.Format("{0}\\Download Music", Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
                            Directory.CreateDirectory(xmlInstance.ConvertAudioPath);
                        }
                    }

                    if (!Directory.Exists(xmlInstance.MirrorVideosPath))
                    {
                        try
                        {
                            Directory.CreateDirectory(xmlInstance.MirrorVideosPath);
                        }
                        catch
                        {
                            xmlInstance.MirrorVideosPath = string.Format("{0}\\Mirror Videos", Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
                            Directory.CreateDirectory(xmlInstance.MirrorVideosPath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs any failure from reading the file or from the folder checks; the method
                    // still returns whatever xmlInstance holds at that point.
                    LogHelper.WriteLog(string.Format("Error in SettingConfigXml Instance, {0}", ex.Message));
                }
            }

            return xmlInstance;
        }

        /// <summary>
        /// Serializes this instance to the same preferences.xml that GetInstance reads. A blank
        /// serialization result writes nothing and leaves the old file in place.
        /// </summary>
        public void SaveToXml()
        {
            string file = General.GetConfigPath() + "preferences.xml";
            try
            {
                string xml = Upgrade.XmlSerializerHelper.XmlSerialize<SettingConfigXml>(this);
                if (!string.IsNullOrWhiteSpace(xml))
                {
                    File.WriteAllText(file, xml);
                }
            }
            catch (Exception ex)
            {
                // On any failure the existing file is deleted, so the next GetInstance in a later
                // run starts from defaults.
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                LogHelper.WriteLog(string.Format("Save to xml failed, {0}", ex.Message));
            }
        }

        #region enum
        /// <summary>
        /// StayontopType is initialized to Never explicitly, rather than to Always, the member with
        /// value 0.
        /// </summary>
        public enum StayonTopEnum
        {
            Always,
            WhilePlaing,
            Never
        }

        public enum RecentFilesEnum
        {
            Save,
            Clear
        }

        /// <summary>
        /// UpdateType is initialized to Always, not to Never, the member with value 0.
        /// </summary>
        public enum CheckUpdatesEnum
        {
            Never,
            Always,
            EveryDay,
            EveryWeek,
            EveryMonth
        }

        public enum PlayerTrayEnum
        {
            MinimizeToTray,
            Exit
        }

        public enum SortLocalAudioNameEnum
        {
            Default,
            Title,
            Artist,
            Duration
        }

        /// <summary>
        /// Paired with SortLocalAudioNameEnum; both fields start at Default because it is the first
        /// member.
        /// </summary>
        public enum SortLocalAudioTypeEnum
        {
            Default,
            Asc,
            Desc,
        }
        #endregion
    }
}
