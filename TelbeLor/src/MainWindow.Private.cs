/*
 * Handles several main-window UI jobs, all as partial pieces of MainWindow. Hovered buttons are
 * raised above their Canvas siblings. The registry's uninstall entries are scanned to record the
 * HD converter's path and whether its version is newer than 5.6.1. Choosing a media file switches
 * the window to the library view. Changing language swaps the resource dictionary and notifies the
 * playlist, search box and WindowLanguageChange subscribers. State is shared with other code
 * through PublicStaticParams, XmlInstance and ItemWrap, and three dependency properties are
 * registered with change callbacks.
 */
using Microsoft.Win32;
using System.Windows;
using NewPlaylist;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using LogHelperNameSpace;

namespace TelbeLor
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 播放界面的按钮上弹 以及 其他UI事件处理

        /// <summary>
        ///  将按钮推到最前端
        /// </summary>
        void BringToFront(Button btn)
        {
            if (btn == null) return;
            // Works only when the button sits directly in a Canvas; any other parent makes this a
            // no-op.
            var canvas = btn.Parent as Canvas;
            if (canvas == null) return;

            // The button itself is excluded, so hovering it again gives the same result. Example:
            // siblings at z-index 0, 3 and 1 give the button 4, and another hover still gives 4.
            var max_zindex = canvas.Children.OfType<UIElement>().Where(x => x != btn)
                .Select(x => Panel.GetZIndex(x)).Max();
            Panel.SetZIndex(btn, max_zindex + 1);
        }

        void MainButton_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            BringToFront(sender as Button);
        }

        void SupportedSiteLink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // The target URL is the "Player_Url4" resource string followed by StaticName; the
            // link's own Uri in e is not used.
            PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url4") + PublicStaticParams.StaticName);
        }




        /// <summary>
        /// 检测HD视频转换器是否已经安装
        /// </summary>
        void CheckConverterInstalled()
        {
            // Both the native and the Wow6432Node views are checked, because 32-bit installers
            // register under the latter on 64-bit Windows.
            string[] uninstallkeys = new string[] {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
            };

            try
            {
                foreach (string sItem in uninstallkeys)
                {
                    using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(sItem))
                    {
                        // OpenSubKey returns null for an absent key, so a missing view is skipped.
                        if (rk == null) continue;
                        foreach (string skName in rk.GetSubKeyNames())
                        {
                            using (RegistryKey key = rk.OpenSubKey(skName))
                            {
                                if (key == null) continue;
                                object odisplayName = key.GetValue("DisplayName");
                                // Case-sensitive, culture-sensitive substring match of
                                // ConverterName against each entry's DisplayName.
                                if (odisplayName != null && odisplayName.ToString().IndexOf(PublicStaticParams.ConverterName) >= 0)
                                {
                                    object installLoc = key.GetValue("InstallLocation");
                                    if (installLoc != null)
                                    {
                                        PublicStaticParams.ConverterInstallPath = installLoc.ToString() + "GalteLor_HD_Video_Converter_Deluxe.exe";
                                        if (File.Exists(PublicStaticParams.ConverterInstallPath))
                                        {
                                            var fileVersion = FileVersionInfo.GetVersionInfo(PublicStaticParams.ConverterInstallPath);
                                            // An empty or unparseable FileVersion makes the
                                            // Version constructor throw, which lands in the catch
                                            // below.
                                            var myVersion = new Version(fileVersion.FileVersion);
                                            var requireVersion = new Version(5, 6, 1);
                                            // Strictly greater, so "5.6.1" itself is rejected
                                            // while "5.6.2" or "5.7.0" is accepted.
                                            if (myVersion > requireVersion)
                                            {
                                                PublicStaticParams.ConverterHasInstalled = true;
                                            }
                                        }
                                        // The scan stops at the first matching entry that has an
                                        // InstallLocation, even when the exe is missing or too
                                        // old. ConverterHasInstalled is only ever set to true
                                        // here.
                                        return;
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On any registry or version error the flag keeps its previous value and only a
                // log line is written.
                LogHelper.WriteLog(String.Format("Check hd converter failed, {0}", e.Message));
            }

        }


        #endregion

        #region 库里面选择了一个文件播放事件触发
        /// <summary>
        /// 库里面选择了一个文件,播放事件触发
        /// </summary>
        /// <param name="info">文件信息</param>
        private void SetUserMediafileList(MediaFileInfo info)
        {
            if (info == null) return;
            // Stored before the view switch so the library can show this item.
            ItemWrap.RecordMediaInfo = info;
            // The switch runs only when the library is hidden; when it is already showing, only
            // the playlist and selection steps below run.
            if (!LibraryGridVisibility)
            {
                BringToFront(LibraryGrid);
                LibraryGridVisibility = true;
                PlayerBtn.Style = (Style)FindResource("Library_Button_Style");
                LibraryBtn.Style = (Style)FindResource("Threater_Button_Down_Style");
                // Player controls are hidden so they do not show over the library.
                ControlWin.Visibility = TrackPanel.Visibility = VideoStackPanel.Visibility = Visibility.Hidden;

                //媒体库显示动画执行
                DoubleAnimation da = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromMilliseconds(100)));
                // Fades the library's opacity from 0 to 1 over 100 ms.
                LibraryGrid.BeginAnimation(Button.OpacityProperty, da);

                // Statistics failures are swallowed so they cannot stop the selection.
                try { Statistics.Instance.LibraryClicked(); }
                catch { }
            }
            // Cleared on every call, whether or not the view switched.
            PublicStaticParams.IsFirstTimeLibraryClick = false;

            // The playlist is switched before the item is selected in ItemWrap.
            playlistView.SetAirRecordPlaylist();
            ItemWrap.SetUserVideoSelected(info);
        }
        #endregion

        #region 增加主界面的语言设置

        void LanguageChange(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi == null) return;

            // The menu item's TabIndex is the language index: 0 is English and 1 is Japanese. Any
            // other value leaves the checks unchanged but is still passed on and saved.
            switch (mi.TabIndex)
            {
                case 0:
                    enMenu.IsChecked = true;
                    jpMenu.IsChecked = false;
                    break;
                case 1:
                    enMenu.IsChecked = false;
                    jpMenu.IsChecked = true;
                    break;
                default:
                    break;
            }

            LoadLanguageFile(mi.TabIndex);

            // Saved after loading, so the chosen language is persisted.
            XmlInstance.LanguageIndex = mi.TabIndex;
            XmlInstance.SaveToXml();
        }

        /// <summary>
        /// 语言选择修改
        /// </summary>
        public void LoadLanguageFile(int index)
        {
            var lanFile = string.Empty;
            switch (index)
            {
                case 0:
                    lanFile = "pack://application:,,,/Lan/en-us.xaml";
                    break;

                case 1:
                    lanFile = "pack://application:,,,/Lan/ja-jp.xaml";
                    break;

                default:
                    break;
            }

            if (string.IsNullOrWhiteSpace(lanFile))
                return;
            // This replaces merged dictionary slot 0, so that slot must hold the language strings.
            // Unknown indexes returned above without touching it.
            Application.Current.Resources.MergedDictionaries[0] = new ResourceDictionary() { Source = new System.Uri(lanFile, System.UriKind.RelativeOrAbsolute) };
            // These null checks let the method run before these controls exist.
            if (playlistView != null)
                playlistView.LanguageChange();

            if (SearchTxt != null)
                SearchTxt.LanguageChange();

            if (WindowLanguageChange != null)
                WindowLanguageChange();
        }
        #endregion

        public static readonly DependencyProperty PlayingWindowTypeProperty = DependencyProperty.Register("PlayingWindowType", typeof(PublicStaticParams.PlayingWindowTypeEnum), typeof(MainWindow), new FrameworkPropertyMetadata(new PropertyChangedCallback(PlayingWindowTypeChange)));
        public static readonly DependencyProperty VlcMediaStateProperty = DependencyProperty.Register("VlcMediaState", typeof(Declarations.MediaState), typeof(MainWindow), new FrameworkPropertyMetadata(new PropertyChangedCallback(VlcMediaStateChange)));
        public static readonly DependencyProperty isSenderPlayerProperty = DependencyProperty.Register("IsSenderPlayer", typeof(bool), typeof(MainWindow), new FrameworkPropertyMetadata(new PropertyChangedCallback(IsSenderPlayerChange)));

        /// <summary>
        /// Pairs a youtube.Parameters value with the YDThreading that uses it.
        /// </summary>
        public struct YDThreadingWaiting
        {
            public youtube.Parameters param;
            public youtube.YDThreading yd;
        }
    }
}
