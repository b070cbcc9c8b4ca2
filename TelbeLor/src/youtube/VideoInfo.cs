/*
 * Turns a web video's JSON metadata into a tree of items. VideoInfo parses the text and, depending
 * on the "_type" field, builds one BaseItem whose ListItems hold VideoItem and AudioItem entries
 * for the available formats. For a playlist, it instead builds one YoutubePlaylistItem per entry,
 * each with its own format list. All item classes read their fields through static helpers that
 * return an empty string, zero or null instead of throwing when a key is missing or has the wrong
 * type. An exception that escapes the per-format guards leaves baseItem null, which callers treat
 * as no information.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
namespace TelbeLor.youtube
{
    /// <summary>
    /// Holds metadata shared by a whole video, a playlist entry or a single format. The setters are
    /// internal, and the constructor normally fills them.
    /// </summary>
    public class BaseItem
    {
        private string _Title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _Title; }
            internal set { _Title = value; }
        }
        private string _Description;

        public string Description
        {
            get { return _Description; }
            internal set { _Description = value; }
        }
        
        private double _Duration;
        /// <summary>
        /// 时长
        /// </summary>
        public double Duration
        {
            get { return _Duration; }
            internal set { _Duration = value; }
        }
        private string _Extractor;
        /// <summary>
        /// 解析方式
        /// </summary>
        public string Extractor
        {
            get { return _Extractor; }
            internal set { _Extractor = value; }
        }
        private List<string> _Categories;
        /// <summary>
        /// 种类
        /// </summary>
        public List<string> Categories
        {
            get { return _Categories; }
            internal set { _Categories = value; }
        }
        private string _Playlist;
        /// <summary>
        /// 播放列表
        /// </summary>
        public string Playlist
        {
            get { return _Playlist; }
            internal set { _Playlist = value; }
        }
        private string _Webpage;
        /// <summary>
        /// 网页地址
        /// </summary>
        public string Webpage
        {
            get { return _Webpage; }
            internal set { _Webpage = value; }
        }
        private List<string> _Thumbnail;

        public List<string> Thumbnail
        {
            get { return _Thumbnail; }
            internal set { _Thumbnail = value; }
        }

        private List<BaseItem> _ListItems = new List<BaseItem>();
        /// <summary>
        /// [音频对象AudioItem || 视频对象VideoItem]
        /// </summary>
        public List<BaseItem> ListItems
        {
            get { return _ListItems; }
            internal set { _ListItems = value; }
        }

        public BaseItem(JObject jso)
        {
            // Only the first non-empty line of the title is kept. A missing or blank title falls
            // back to the current time as text, so Title is never null or empty.
            string[] names = GetStringFromJson(jso, "title").Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (names.Length > 0)
            {
                Title = names[0];
            }
            else
            {
                Title = DateTime.Now.ToString();
            }
            // Titles are cut to at most 50 characters; for example, a 72-character title keeps its
            // first 50.
            if (Title.Length > 50)//防止太长形成圆角移位
            {
                Title = Title.Substring(0, 50);
            }
            Duration = GetDoubleFromJson(jso, "duration");
            Extractor = GetStringFromJson(jso, "extractor");
            // Categories and Thumbnail are null when the values cannot be read as strings. They
            // are an empty list when the key is absent, and a one-item list when the key holds a
            // single value such as a plain thumbnail URL.
            Categories = GetStringsFromJson(jso, "categories");
            Playlist = GetStringFromJson(jso, "playlist");
            Webpage = GetStringFromJson(jso, "webpage_url");
            Thumbnail = GetStringsFromJson(jso, "thumbnail");
            Description = GetStringFromJson(jso, "description");
        }
        /// <summary>
        /// Returns an empty string both for a missing key and on any exception. JToken.ToString
        /// gives the plain text of a string value and the JSON text of an object or array.
        /// </summary>
        public static string GetStringFromJson(JObject jso, string name)
        {
            try
            {
                JToken jot = jso[name];
                if (null == jot)
                {
                    return string.Empty;
                }
                return jot.ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// The explicit conversion throws for values it cannot convert, and that becomes 0, so 0
        /// cannot tell an absent key from a real zero. A JSON null, or a number above int.MaxValue
        /// such as a file size over about 2 GB, also gives 0.
        /// </summary>
        public static int GetIntFromJson(JObject jso, string name)
        {
            try
            {
                JToken jot = jso[name];
                if (null == jot)
                {
                    return 0;
                }
                return (int)jot;
            }
            catch
            {
                return 0;
            }
 
        }
        /// <summary>
        /// Works like the int reader, but JSON integers convert too; for example, 212 becomes
        /// 212.0.
        /// </summary>
        public static double GetDoubleFromJson(JObject jso, string name)
        {
            try
            {
                JToken jot = jso[name];
                if (null == jot)
                {
                    return 0;
                }
                return (double)jot;
            }
            catch
            {
                return 0;
            }
        }

        public static List<string> GetStringsFromJson(JObject jso, string name)
        {
            try
            {
                List<string> strs = new List<string>();
                // The as cast yields null for any token that is not an array, so a scalar value
                // takes the single-value branch.
                JArray jar = jso[name] as JArray;
                if (null == jar)
                {
                    JToken jot = jso[name];
                    if (null != jot)
                    {
                        // A JSON null adds a null entry. A token that cannot cast to string, such
                        // as an object, throws, which turns the whole result into null instead of
                        // a partial list.
                        strs.Add((string)jot);
                    }
                }
                else
                {
                    for (int i = 0; i < jar.Count; i++)
                    {
                        strs.Add((string)jar[i]);
                    }
                }
                return strs;
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Adds per-format fields read from the same JSON object. Each format entry therefore also runs
    /// the base title, duration and thumbnail parsing.
    /// </summary>
    public class FileItem : BaseItem
    {
        public FileItem(JObject jso) : base(jso)
        {
            this.ID = GetStringFromJson(jso, "id");
            this.Ext = GetStringFromJson(jso, "ext");
            this.Format = GetStringFromJson(jso, "format");
            this.Format_ID = GetStringFromJson(jso, "format_id");
            // Size uses the int reader, so a missing, null or larger-than-int size is 0.
            this.Size = GetIntFromJson(jso, "filesize");
            this.VCodec = GetStringFromJson(jso, "vcodec");
            this.ACodec = GetStringFromJson(jso, "acodec");
        }

        private string _ID;
        /// <summary>
        /// YouTube 编码
        /// </summary>
        public string ID
        {
            get { return _ID; }
            internal set { _ID = value; }
        }
        private string _Ext;
        /// <summary>
        /// 文件后缀名
        /// </summary>
        public string Ext
        {
            get { return _Ext; }
            internal set { _Ext = value; }
        }
        private string _Format;
        /// <summary>
        /// 格式
        /// </summary>
        public string Format
        {
            get { return _Format; }
            internal set { _Format = value; }
        }
        private int _Size;
        /// <summary>
        /// 大小
        /// </summary>
        public int Size
        {
            get { return _Size; }
            internal set { _Size = value; }
        }

        private string _Format_ID;
        /// <summary>
        /// 格式编码
        /// </summary>
        public string Format_ID
        {
            get { return _Format_ID; }
            internal set { _Format_ID = value; }
        }

        private string _VCodec;
        /// <summary>
        /// 视频编解码器
        /// </summary>        
        public string VCodec
        {
            get { return _VCodec; }
            internal set { _VCodec = value; }
        }

        private string _ACodec;
        /// <summary>
        /// 音频编解码器
        /// </summary>
        public string ACodec
        {
            get { return _ACodec; }
            internal set { _ACodec = value; }
        }
    }

    /// <summary>
    /// Width and Height are 0 when the keys are absent, for example on an entry with neither
    /// "video" nor "audio" in its label that lands here by default.
    /// </summary>
    public class VideoItem : FileItem
    {
        private int _Width;
        /// <summary>
        /// 宽度
        /// </summary>
        public int Width
        {
            get { return _Width; }
            internal set { _Width = value; }
        }
        private int _Height;
        /// <summary>
        /// 高度
        /// </summary>
        public int Height
        {
            get { return _Height; }
            internal set { _Height = value; }
        }
        public VideoItem(JObject jso)
            : base(jso)
        {
            Width = GetIntFromJson(jso, "width");
            Height = GetIntFromJson(jso, "height");
        }
    }

    public class AudioItem : FileItem
    {
        private int _Abr;
        /// <summary>
        /// 音频码率
        /// </summary>
        public int Abr
        {
            get { return _Abr; }
            set { _Abr = value; }
        }
        /// <summary>
        /// Abr goes through the int reader, so it is 0 when the key is absent or null.
        /// </summary>
        public AudioItem(JObject jso)
            : base(jso)
        {
            this.Abr = GetIntFromJson(jso, "abr");
        }
    }

    /// <summary>
    /// A separate type for playlist entries that adds no members to BaseItem.
    /// </summary>
    class YoutubePlaylistItem : BaseItem
    {
        public YoutubePlaylistItem(JObject jso)
            : base(jso)
        {
        }
    }

    public class VideoInfo
    {
        private BaseItem _baseItem;
        /// <summary>
        /// 历史兼容 仅仅支持一个视频
        /// </summary>
        public BaseItem baseItem
        {
            get { return _baseItem; }
            internal set { _baseItem = value; }
        }
        #region 特创视频提取器

        /// <summary>
        /// Each entry of a compat_list or multi_video becomes one VideoItem, with no split into
        /// audio and video.
        /// </summary>
        private void ExtractorOlderVersion(JArray jsa, BaseItem item)
        {
            if (jsa.Count >= 1)
            {
                for (int i = 0; i < jsa.Count; i++)
                {
                    JObject jso = jsa[i] as JObject;
                    VideoItem newVItem = new VideoItem(jso);
                    item.ListItems.Add(newVItem);
                }
            }
        }
        private void Extractor(JObject jso, BaseItem item)
        {
            if (null == item)
            {
                return;
            }

            //格式化音视频
            JArray jsa = jso["formats"] as JArray;
            if (null == jsa)
            {//没有分离视频 || 本来视频 || 回退到最低可用，这些均使用混合的视频播放
                VideoItem newVItem = new VideoItem(jso);
                item.ListItems.Add(newVItem);
                return;
            }
            foreach (var jot in jsa)
            {
                // This cast throws for an entry that is not an object, which escapes the loop and
                // makes MakeVideoInfo leave baseItem null.
                JObject jso2 = (JObject)jot;
                // The label falls back from format to format_note to format_id and is then
                // lowercased. For example, "hd (DASH video)" contains "video" and becomes a
                // VideoItem, while "audio only" becomes an AudioItem.
                string format = BaseItem.GetStringFromJson(jso2, "format");
                if (string.IsNullOrWhiteSpace(format))
                {
                    format = BaseItem.GetStringFromJson(jso2, "format_note");
                    if (string.IsNullOrWhiteSpace(format))
                    {
                        format = BaseItem.GetStringFromJson(jso2, "format_id");
                    }
                }
                format = format.ToLower();
                // "video" is tested before "audio", so a label with both words counts as video;
                // labels with neither word are also stored as VideoItem below.
                if (-1 < format.IndexOf("video"))
                {
                    // Errors for one format are swallowed so that a single bad entry does not drop
                    // the others.
                    try
                    {
                        VideoItem newVItem = new VideoItem(jso2);
                        item.ListItems.Add(newVItem);
                    }
                    catch
                    {
                    }
                    continue;
                }
                if (-1 < format.IndexOf("audio"))
                {
                    try 
                    {
                        AudioItem newAItem = new AudioItem(jso2);
                        item.ListItems.Add(newAItem);
                    }
                    catch
                    {
                    }
                    continue;
                }
                //其他格式均存入VideoItem
                {
                    try 
                    {
                        VideoItem newVItem = new VideoItem(jso2);
                        item.ListItems.Add(newVItem);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Gives each entry its own YoutubePlaylistItem from the entry's metadata, and that item's
        /// formats fill its ListItems, forming a two-level tree. A missing entries array throws on
        /// Count, so MakeVideoInfo ends with baseItem null.
        /// </summary>
        private void ExtractorPlaylist(JArray jsa, BaseItem item)
        {
            for (int i = 0; i < jsa.Count; i++)
            {
                JObject jso = jsa[i] as JObject;
                YoutubePlaylistItem newVItem = new YoutubePlaylistItem(jso);
                Extractor(jso, newVItem);
                item.ListItems.Add(newVItem);
            }
        }
        #endregion

        public void MakeVideoInfo(JObject jso)
        {
            //内置文件存储多个地址

            try
            {
                string type = BaseItem.GetStringFromJson(jso, "_type");
                // type is never null here, because the helper returns an empty string for a
                // missing key.
                if (string.Compare("compat_list", type) == 0 || string.Compare("multi_video", type) == 0)
                {
                    JArray jsa = jso["entries"] as JArray;
                    if (null != jsa && jsa.Count > 0)
                    {
                        // Metadata comes from the first entry, not the wrapper object. An empty or
                        // missing entries array leaves baseItem unchanged.
                        baseItem = new BaseItem(jsa[0] as JObject);
                        ExtractorOlderVersion(jsa, baseItem);
                    }
                }
                else if (string.Compare("playlist", type) == 0)
                {
                    baseItem = new BaseItem(jso);
                    JArray jsa = jso["entries"] as JArray;
                    ExtractorPlaylist(jsa, baseItem);

                }
                else
                {
                    // Any other type, including a missing _type, is treated as a single video with
                    // its own formats list.
                    baseItem = new BaseItem(jso);
                    Extractor(jso, baseItem);
                }
            }
            catch
            {
                //提取失败不返回半成品，调用者按无视频信息处理
                baseItem = null;
            }
        }

        public VideoInfo(string JsonString)
        {
            try
            {
                // Text that fails to parse is caught below and leaves baseItem null. JSON that is
                // not an object reaches MakeVideoInfo as null and also ends with baseItem null.
                JObject jso = JsonConvert.DeserializeObject(JsonString) as JObject;
                MakeVideoInfo(jso);
            }
            catch { }
        }

    }
}
