/*
 * Holds the program's shared state and helper routines as static members, so every part of the
 * program reads and writes the same values: window and playback state, list layout sizes, the
 * conversion queue and the enums they use. Directory scanning feeds each file through
 * CheckAudioFile and CheckVideoFile, which both use CheckFileType against extension lists from
 * General. ConvertingMusicList is a single shared list, and the add, remove and lookup helpers all
 * work on it. The other helpers each stand alone: they format sizes, convert images, show dialogs,
 * start external processes and read INI values, resources and the cursor position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using NewPlaylist;
using System.Windows.Controls;
using Microsoft.Win32;
using TelbeLor.style;
using System.Windows.Interop;
using System.Windows;
using System.Drawing;

namespace TelbeLor
{
    public class PublicStaticParams
    {
        public static string SoftWareName = "5KPlayer";
        public static string DisableTrackName = "Disable";

        public static double TransparentWindowOpacity = 0.0; // 半透明程度

        public static double DtTimerInterval      = 2;
        public static double OpacityIncrease      = 0.2;
        public static int    IpPort               = 8090;
        public const  int    WM_COPYDATA          = 0x004A; // 消息值。

        /// <summary>
        /// Both start at 0 and are used as multipliers by GetCursorPosDPI, so cursor positions come
        /// out as (0,0) until they are assigned.
        /// </summary>
        public static float DpiX = 0;
        public static float DpiY = 0;
        public static float DefaultDpi = 96;

        /// <summary>
        /// With shell execution, a web address given as FileName opens in the user's default
        /// browser.
        /// </summary>
        public static void OpenUrl(String url)
        {
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = url;
            process.StartInfo.UseShellExecute = true;
            process.Start();
        }

        /// <summary>
        /// Walks the tree breadth-first and appends the full path of every audio or video file
        /// under sPathName to fList without clearing it. An exception from GetDirectories or
        /// GetFiles ends the walk, and the paths already added stay in the list.
        /// </summary>
        public static void TraversingMediaDir(string sPathName, ref List<string> fList)
        {
            // A queue replaces recursion, so deep folder trees do not grow the call stack. Folders
            // are visited level by level, in the order GetDirectories returns them.
            Queue<string> queuePath = new Queue<string>();
            queuePath.Enqueue(sPathName);
            while (queuePath.Count > 0)
            {
                DirectoryInfo folder = new DirectoryInfo(queuePath.Dequeue());
                foreach (var i in folder.GetDirectories())
                {
                    queuePath.Enqueue(i.FullName);
                }
                foreach (var i in folder.GetFiles())
                {
                    // A file is kept if its extension is on either list. A file with no extension
                    // is never added.
                    if (CheckAudioFile(i.FullName) || CheckVideoFile(i.FullName))
                    {
                        fList.Add(i.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the extension of path, lowercases it and drops the leading dot, then looks for an
        /// exact match in type. For example, "Clip.MP4" gives ".MP4", which becomes "mp4". Entries
        /// in type must therefore be lowercase and have no dot.
        /// </summary>
        public static bool CheckFileType(String path, String[] type)
        {
            String filePath = System.IO.Path.GetExtension(path);
            // GetExtension returns an empty string for "name" and for "name.", so both cases
            // return false before Substring(1) runs.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return false;
            }

            filePath = filePath.ToLower().Substring(1);

            foreach (String item in type)
            {
                // Equals compares ordinally and is case-sensitive, so an entry such as "MP4" in
                // type would never match.
                if (item.Equals(filePath))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool CheckVideoFile(String path)
        {
            return CheckFileType(path, General.GetVideoMediaFileExtensions());
        }

        public static bool CheckAudioFile(String path)
        {
            return CheckFileType(path, General.GetAudioMediaFileExtensions());
        }

        /// <summary>
        /// Runs the same extension test as CheckFileType, checked against AirplaySupportExtension.
        /// </summary>
        public static bool CheckAirSenderFile(String path)
        {
            String filePath = System.IO.Path.GetExtension(path);
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return false;
            }

            filePath = filePath.ToLower().Substring(1);

            foreach (String item in AirplaySupportExtension)
            {
                if (item.Equals(filePath))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null when the conversion fails. If img is not a Bitmap, map is null, and the
        /// exception from GetHbitmap is caught and logged.
        /// </summary>
        public static ImageSource GetImageSource(System.Drawing.Image img)
        {
            try
            {
                System.Drawing.Bitmap map = img as System.Drawing.Bitmap;

                // GetHbitmap creates a GDI bitmap handle that the caller owns and must free.
                IntPtr hBitmap = map.GetHbitmap();

                ImageSource imageSource =
                    Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                    IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

                // Frees the GDI handle once the BitmapSource has been built from it, so each call
                // does not leave a GDI object behind.
                global.Win32.DeleteObject(hBitmap);

                return imageSource;
            }
            catch (Exception ex)
            {
                LogHelperNameSpace.LogHelper.WriteLog(String.Format("Convert image source failed, {0}", ex.Message));
            }

            return null;
        }

        /// <summary>
        /// Chooses a unit from binary thresholds and rounds to a whole number with Math.Round,
        /// which rounds halves to even. For example, 1536 gives 1.5, which rounds to 2, so the
        /// result is "2KB". 2560 gives 2.5, which rounds to 2, so the result is "2KB".
        /// </summary>
        public static String GetSizeFormat(double size)
        {
            if (size > 0 && size < 1024)
            {
                return String.Format("{0}B", Math.Round(size));
            }
            else if (size >= 1024 && size < (1024 * 1024))
            {
                return String.Format("{0}KB", Math.Round(size / 1024));
            }
            else if (size >= (1024 * 1024) && size <= (1024 * 1024 * 1024))
            {
                return String.Format("{0}MB", Math.Round(size / (1024 * 1024)));
            }
            else if (size > (1024 * 1024 * 1024))
            {
                return String.Format("{0}GB", Math.Round(size / (1024 * 1024 * 1024)));
            }
            else if (size <= 0)
            {
                return "0";
            }

            // Reached only when size is NaN, because every comparison above is false for NaN.
            return String.Empty;
        }

        /// <summary>
        /// Uses the same unit thresholds as GetSizeFormat but keeps Deci decimals. For example,
        /// 1536 with Deci 2 gives 1.5, shown as "1.50KB". Math.Round throws if Deci is outside 0 to
        /// 15.
        /// </summary>
        public static String GetDeciSizeFormat(double size, int Deci)
        {
            // Builds a fixed-point format such as "F2", so trailing zeros are kept after rounding.
            string deciStr = String.Format("F{0}", Deci);

            if (size > 0 && size < 1024)
            {
                return String.Format("{0}B", Math.Round(size, Deci).ToString(deciStr));
            }
            else if (size >= 1024 && size < (1024 * 1024))
            {
                return String.Format("{0}KB", Math.Round(size / 1024, Deci).ToString(deciStr));
            }
            else if (size >= (1024 * 1024) && size <= (1024 * 1024 * 1024))
            {
                return String.Format("{0}MB", Math.Round(size / (1024 * 1024), Deci).ToString(deciStr));
            }
            else if (size > (1024 * 1024 * 1024))
            {
                return String.Format("{0}GB", Math.Round(size / (1024 * 1024 * 1024), Deci).ToString(deciStr));
            }
            else if (size <= 0)
            {
                return "0";
            }

            return String.Empty;
        }

        /// <summary>
        /// Replaces each of the nine characters Windows does not allow in file names with a space.
        /// The length stays the same, so "a/b:c" becomes "a b c". A null source throws.
        /// </summary>
        public static String ReplaceCharacterText(String source)
        {
            source = source.Replace('\\', ' ');
            source = source.Replace('/', ' ');
            source = source.Replace('*', ' ');
            source = source.Replace('?', ' ');
            source = source.Replace('"', ' ');
            source = source.Replace('<', ' ');
            source = source.Replace('>', ' ');
            source = source.Replace('|', ' ');
            source = source.Replace(':', ' ');

            return source;
        }

        public enum WindowSizeStyle
        {
            Normal,
            Max,
            FullScreen
        }

        public static WindowSizeStyle WinSizeStyle = WindowSizeStyle.Normal;

        public enum WindowPositionType
        {
            MP_LEFT, MP_RIGHT, MP_TOP, MP_BUTTOM, MP_LEFTTOP, MP_LEFTBUTTOM, MP_RIGHTTOP, MP_RIGHTBUTTOM, MP_OTHER
        }

        public static WindowPositionType WindowPosition = WindowPositionType.MP_OTHER;

        /// <summary>
        /// Default is -1, so the named rotations count up from 0, starting with Transform90.
        /// </summary>
        public enum RotateType
        {
            Default = -1,
            Transform90,
            Transform180,
            Transform270,
            Hflip,
            Vflip,
            Transpose,
            Antitranspose
        }

        public static RotateType VlcRotateType = RotateType.Default;

        public enum Anaglyph3DType
        {
            Default = -1,       // Default
            Anaglyph3D = 0,     // Anaglyph 3D
        }

        public static Anaglyph3DType Vlc3DType = Anaglyph3DType.Default;

        /// <summary>
        /// These are the standard Win32 window message codes for mouse, key and system-key input.
        /// </summary>
        public enum WMessages : int
        {
            WM_MOUSEMOVE = 0x0200,

            WM_LBUTTONDOWN = 0x0201,
            WM_LBUTTONUP = 0x0202,
            WM_LBUTTONDBLCLK = 0x0203,

            WM_RBUTTONDOWN = 0x0204,
            WM_RBUTTONUP = 0x0205,
            WM_RBUTTONDBLCLK = 0x0206,

            WM_MOUSEWHEEL = 0x020A,

            WM_KEYDOWN = 0x100,
            WM_KEYUP = 0x101,

            WM_SYSKEYDOWN = 0x104,
            WM_SYSKEYUP = 0x105
        }

        #region 转换列表部分

        public static bool DebugType = false;

        public static EnumListStyle ListDisplayStyle = EnumListStyle.Block;

        /// <summary>
        /// Entries are lowercase and have no dot, the form CheckAirSenderFile compares against.
        /// </summary>
        public static String[] AirplaySupportExtension = new String[] { "mp4", "m4v", "mov", "mp3", "aac" };

        public enum PlayListItemTypeEnum
        {
            Favorites = 0,
            YouTube,
            Playlists
        }

        public static String[] PreferredVideoFormat = new String[4] { "MP4", "WEBM", "FLV", "3GP" };

        //Video Resolution 480/640/720/1080 high/medium/low
        public static String[] PreferredVideoResolution = new String[4] { "1080P", "720P", "640P", "480P" };

        public static EnumLoopType PlaylistModeType = EnumLoopType.Default;

        public enum EnumListStyle
        {
            List, Block
        }

        public enum FileListSortType
        {
            Asc, Desc
        }

        public enum EnumLoopType
        {
            Default, Single, Order, Random
        }
        #endregion

        #region 音乐下载转换
        //转换视频，音乐路径
        public static List<ConvertMusic> ConvertingMusicList = new List<ConvertMusic>();

        /// <summary>
        /// Skips cm if any queued item's UserData compares equal to cm.UserData with ==, so the
        /// same source can be queued only once.
        /// </summary>
        public static void AddToConvertMusicList(ConvertMusic cm)
        {
            foreach (var item in ConvertingMusicList)
            {
                if (item.UserData == cm.UserData)
                {
                    return;
                }
            }

            ConvertingMusicList.Add(cm);
        }

        /// <summary>
        /// Removes only the entry that is the same as cm by ==. Nothing happens when cm is not in
        /// the list.
        /// </summary>
        public static void RemoveFromConvertMusicList(ConvertMusic cm)
        {
            foreach (var item in ConvertingMusicList)
            {
                if (item == cm)
                {
                    // The break leaves the loop right after Remove, so the enumerator never
                    // advances over the changed list and does not throw.
                    ConvertingMusicList.Remove(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the first queued item whose UserData, as either a ListItemInfo or a
        /// ListStyleList, holds a mediaFileInfo with the same PIN as info. Returns null if none
        /// matches.
        /// </summary>
        public static ConvertMusic CheckMediaFileInfoInConvertMusicList(MediaFileInfo info)
        {
            foreach (var item in ConvertingMusicList)
            {
                var listItemInfo = item.UserData as ListItemInfo;

                // UserData can be either type. Each cast is checked for null, so items holding
                // other types are skipped.
                if (listItemInfo != null && listItemInfo.mediaFileInfo != null && listItemInfo.mediaFileInfo.PIN == info.PIN)
                {
                    return item;
                }

                var styleList = item.UserData as ListStyleList;

                if (styleList != null && styleList.mediaFileInfo != null && styleList.mediaFileInfo.PIN == info.PIN)
                {
                    return item;
                }
            }

            return null;
        }

        #endregion
         
        #region 播放本地媒体文件，用到的参数

        //播放文件参数
        public static Playlist GlobalPlayingPlayList = null;
        public static String GlobalPlayingFilePath = null;
        // 强制判定为音乐，窗口不会最大化
        public static bool GlobalPlayingAudio = false;
        //是否播放完成
        public static bool VideoEndNormal = false;
        public static int RecentFileCount = 5;

        public static bool IsSenderPlayer = false;

        //首次加载列表
        public static bool IsFirstTimeLibraryClick = true;
        public enum PlayingWindowTypeEnum
        {
            Default, 
            Local_Video, 
            Local_Audio, 
            DvD, 
            Radio, 
            Airplay_Video, 
            Airplay_Audio,
            AirSender
        }

        public enum AirSenderPlayingType
        {
            Unknown = -1,
            video,
            audio
        }

        public static AirSenderPlayingType AirPlayingType = AirSenderPlayingType.Unknown;

        #endregion

        #region MainWindows

        public static double MinWindowWidth = 700;
        public static double MinWindowHeight = 500;
        public static double InitWindowWidth = 800;
        public static double InitWindowHeight = 500;
        public static double PlaylistViewNameWidth = 218;
        public static double TitleWindowHeight = 44;

        #endregion

        #region AirSender

        // register information
        public static bool FreeRegister = false;

        #endregion

        #region 检测更新地址

        public static string SoftUpdateUrl = "http://www.media-vendor.example/upgrade/windows/upgradeconfig.config";
        public static string YouTubeUpdateUrl = "http://www.media-vendor.example/upgrade/windows/youtube_dl.zip";
        public static string MainPageUrl = "http://www.media-vendor.example/";
        public static string ConverterUrl = "http://www.media-vendor.example/software/convert-dvd-video.htm";
        public static string OnlineVideoUrl = "http://www.media-vendor.example/youtube-download/online-video-sites-list.htm";
        public static string AirplayUrl = "http://www.media-vendor.example/airplay/index.htm";

        //统计数量
        public static string StaticName = "?run.5kplayerwin";
        public static string UrlTrack_MoreInfo = "?more-info";
        public static string UrlTrack_AppTv = "?apple-tv-convert";
        public static string UrlTrack_Youtube = "?youtube-convert-video";
        public static string UrlTrack_Play_Video = "?play-video-convert";
        public static string UrlTrack_Play_Audio = "?play-audio-convert";
        public static string UrlTrack_Play_Dvd = "?play-dvd-convert";
        public static string UrlTrack_Play_Iso = "?play-iso-convert";

        public static string UrlTrack_Airplay_Supported = "?airplay-supported-convert";
        public static string UrlTrack_Airplay_Not_Support = "?airplay-not-supported-be";
        public static string UrlTrack_Airplay_Not_Support_AF = "?airplay-not-supported-af";
        public static string UrlTrack_Dvd_Recommend = "?load-dvd-recommend";

        public static string UrlTrack_Airplay_Converter = "?airplay-get-converter";
        public static string UrlTrack_Airplay_DVD_Converter = "?airplay-get-ripper";

        #endregion

        public delegate void ClickEventHandler();

        #region 注册信息


        public static string[] LicenseCodeArr = new String[]{
            "LICENSE-CODE-001","LICENSE-CODE-002","LICENSE-CODE-003","LICENSE-CODE-004","LICENSE-CODE-005",
            "LICENSE-CODE-006","LICENSE-CODE-007","LICENSE-CODE-008","LICENSE-CODE-009","LICENSE-CODE-010",

            "LICENSE-CODE-011","LICENSE-CODE-012","LICENSE-CODE-013","LICENSE-CODE-014","LICENSE-CODE-015",
            "LICENSE-CODE-016","LICENSE-CODE-017","LICENSE-CODE-018","LICENSE-CODE-019","LICENSE-CODE-020",

            "LICENSE-CODE-021","LICENSE-CODE-022","LICENSE-CODE-023","LICENSE-CODE-024","LICENSE-CODE-025",
            "LICENSE-CODE-026","LICENSE-CODE-027","LICENSE-CODE-028","LICENSE-CODE-029","LICENSE-CODE-030",

            "LICENSE-CODE-031","LICENSE-CODE-032","LICENSE-CODE-033","LICENSE-CODE-034","LICENSE-CODE-035",
            "LICENSE-CODE-036","LICENSE-CODE-037","LICENSE-CODE-038","LICENSE-CODE-039","LICENSE-CODE-040",

            "LICENSE-CODE-041","LICENSE-CODE-042","LICENSE-CODE-043","LICENSE-CODE-044","LICENSE-CODE-045",
            "LICENSE-CODE-046","LICENSE-CODE-047","LICENSE-CODE-048","LICENSE-CODE-049","LICENSE-CODE-050",

            "LICENSE-CODE-051","LICENSE-CODE-052","LICENSE-CODE-053","LICENSE-CODE-054","LICENSE-CODE-055",
            "LICENSE-CODE-056","LICENSE-CODE-057","LICENSE-CODE-058","LICENSE-CODE-059","LICENSE-CODE-060",

            "LICENSE-CODE-061","LICENSE-CODE-062","LICENSE-CODE-063","LICENSE-CODE-064","LICENSE-CODE-065",
            "LICENSE-CODE-066","LICENSE-CODE-067","LICENSE-CODE-068","LICENSE-CODE-069","LICENSE-CODE-070",

            "LICENSE-CODE-071","LICENSE-CODE-072","LICENSE-CODE-073","LICENSE-CODE-074","LICENSE-CODE-075",
            "LICENSE-CODE-076","LICENSE-CODE-077","LICENSE-CODE-078","LICENSE-CODE-079","LICENSE-CODE-080",

            "LICENSE-CODE-081","LICENSE-CODE-082","LICENSE-CODE-083","LICENSE-CODE-084","LICENSE-CODE-085",
            "LICENSE-CODE-086","LICENSE-CODE-087","LICENSE-CODE-088","LICENSE-CODE-089","LICENSE-CODE-090",

            "LICENSE-CODE-091","LICENSE-CODE-092","LICENSE-CODE-093","LICENSE-CODE-094","LICENSE-CODE-095",
            "LICENSE-CODE-096","LICENSE-CODE-097","LICENSE-CODE-098","LICENSE-CODE-099","LICENSE-CODE-100"};


        #endregion

        public delegate void UserControlEventHandler(String data);
        public delegate void UserControlEventHandler_Void();
        public delegate void MplayeProcessExitEventHandler(Playlist playlist, int index);

        #region HD转换器

        public static String ConverterName = "GalteLor HD Video Converter Deluxe";
        public static String HdProfileId = "018000001";
        public static String AirplayProfileId = "002006005";
        public static string ConverterInstallPath = string.Empty;
        public static bool ConverterHasInstalled = false;

        public static bool AirplayitHasOpen = false;

        public static void ShowMsgDlg(string msg)
        {
            // http://wpf.codeplex.com/discussions/245277
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Builds a fresh dialog for each call, owned by the main window and centered on
                // it, at a fixed size of 450 by 150.
                MsgDlgWin msgDlg = new MsgDlgWin();
                msgDlg.Owner = System.Windows.Application.Current.MainWindow;
                msgDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                msgDlg.MsgText.Text = msg;
                msgDlg.Width = 450;
                msgDlg.Height = 150;
                msgDlg.MessageGrid.Visibility = System.Windows.Visibility.Visible;
                // ShowDialog blocks only the queued dispatcher callback. ShowMsgDlg itself returns
                // right after BeginInvoke, before the user closes the dialog.
                msgDlg.ShowDialog();
            }));
        }


        /// <summary>
        /// Creates the window and reads MainWindow directly, so it must run on the UI thread.
        /// Unlike ShowMsgDlg, it returns only after the dialog is closed.
        /// </summary>
        public static void ShowRegisterMsgDlg(string msg)
        {
            MsgDlgWin msgDlg = new MsgDlgWin();
            msgDlg.Owner = System.Windows.Application.Current.MainWindow;
            msgDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            msgDlg.MsgText.Text = msg;
            msgDlg.Width = 450;
            msgDlg.Height = 150;
            msgDlg.MessageGrid.Visibility = Visibility.Visible;
            msgDlg.ShowDialog();
        }

        /// <summary>
        /// Starts the program at ConverterInstallPath without waiting for it. A failed start, such
        /// as an empty or wrong path, is caught and logged, not thrown.
        /// </summary>
        public static void GaltelorHDConverterStart(string VideoPath, string ProfileId)
        {
            try {
                System.Diagnostics.Process proc = new System.Diagnostics.Process();
                proc.StartInfo.FileName = ConverterInstallPath;
                // Quotes the path so spaces survive. For example, VideoPath "C:\My Clip.mp4" and
                // ProfileId "P1" give -add "C:\My Clip.mp4" P1.
                proc.StartInfo.Arguments = String.Format("-add \"{0}\" {1}", VideoPath, ProfileId);

                proc.Start();
            }
            catch (Exception ex) {
                LogHelperNameSpace.LogHelper.WriteLog(String.Format("Open hd converter failed, {0}", ex.Message));
            } 
        }

        #endregion

        #region 其他数据

        public static int MaxListLoadRecordCount = 10000;
        public static int ListRecordDisplayCount = 20;
        public static int ThumbRecordDisplayCount = 20;
        public static int IncreaseRecordStepCount = 20;

        public static double ListItemThumbWidth = 120;
        public static double ListItemThumbHeight = 120;
        public static double ListItemInfoHeight = 130;
        public static double ListStyleListHeight = 94;
        public static double ListMusicHeight = 30;
        public static double ListViewHeight = 35;

        public static double DownloadItemHeight = 80;

        public static int MaxDownloadingThreadCount = 3;
        public static bool IsHttp(String str)
        {
            if (string.IsNullOrEmpty(str) || str.Length <= 7)
            {
                return false;
            }

            if (str.Substring(0, 7).ToLower() == @"http://" || str.Substring(0, 8).ToLower() == "https://")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns "0" when the INI file does not exist. When the file exists but the key does not,
        /// GetPrivateProfileString fills in NoText instead.
        /// </summary>
        public static String ReadIniData(string Section, string Key, string NoText, string iniFilePath)
        {
            if (System.IO.File.Exists(iniFilePath))
            {
                System.Text.StringBuilder temp = new System.Text.StringBuilder(1024);
                // The buffer holds 1024 characters, so longer values come back truncated.
                global.Win32.GetPrivateProfileString(Section, Key, NoText, temp, 1024, iniFilePath);
                return temp.ToString();
            }

            return "0";
        }

        #endregion

        /// <summary>
        /// Reads the screen cursor position and scales each coordinate by DpiX and DpiY. The int
        /// cast truncates, so X 1001 with DpiX 0.5 gives 500.
        /// </summary>
        public static global.Win32.POINT GetCursorPosDPI()
        {
            global.Win32.POINT p = new global.Win32.POINT();
            global.Win32.GetCursorPos(ref p);
            p.X = (int)(p.X * DpiX);
            p.Y = (int)(p.Y * DpiY);

            return p;
        }

        /// <summary>
        /// Returns an empty string when the key is not found, because FindResource throws and the
        /// exception is swallowed. Returns null when the resource exists but is not a string,
        /// because of the as cast.
        /// </summary>
        public static string FindSourceValue(String keyName)
        {
            String KeyValue = string.Empty;

            try
            {
                KeyValue = Application.Current.FindResource(keyName) as String;
            }
            catch { }

            return KeyValue;
        }

        public static int CurrentXmlVersion = 3; 
    }
}
