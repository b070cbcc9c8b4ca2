/*
 * Builds WinForms open-file dialogs for media, video, music, ISO and subtitle files. Each takes
 * its title from a FindSourceValue lookup and a filter built from extension lists. Most start in
 * the folder last saved in the settings while it still exists, else a standard user folder. The
 * dialogs are returned unshown, for callers to show. A folder picker uses the Vista-style dialog
 * on OS major version 6 or later and the older folder browser before that, and the version of the
 * libvlc.dll beside the running executable can be read.
 */
using System;
using System.Windows.Forms;
using TelbeLor.global;
using System.IO;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows;

namespace TelbeLor
{
    class GeneralDialog
    {
        /// <summary>
        /// Joins extensions into a filter pattern, e.g. {mp4, avi} gives *.mp4;*.avi; an empty
        /// array gives an empty string.
        /// </summary>
        private static string GetFileFilterString(string[] fileExt)
        {
            string filter = string.Empty;
            foreach (string ext in fileExt)
            {
                // The separator goes before every entry except the first.
                if (!string.IsNullOrWhiteSpace(filter))
                {
                    filter += ";";
                }
                filter += "*." + ext;
            }

            return filter;
        }

        /// <summary>
        /// 新的打开媒体文件对话框
        /// </summary>
        public static OpenFileDialog NewOpenMediaFileOpenDialog()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = PublicStaticParams.FindSourceValue("Add_Media_Text");

            string VideoFilter = GetFileFilterString(General.GetVideoMediaFileExtensions());
            string AudioFilter = GetFileFilterString(General.GetAudioMediaFileExtensions());
            // Filter entries come in label|pattern pairs; this gives three choices, with the video
            // filter as the first and default one.
            dlg.Filter = "Video File|" + VideoFilter + "|Audio File|" + AudioFilter + "|All files (*.*)|*.*";

            string initdir = SettingConfigXml.GetInstance().OpenVideoDir;  //获取配置中保存的上次目录
            // Falls back to My Videos when no folder was saved or the saved one no longer exists.
            if (!string.IsNullOrWhiteSpace(initdir) && Directory.Exists(initdir))
            {
                dlg.InitialDirectory = initdir;
            }
            else
            {
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            }
            return dlg;
        }
        /// <summary>
        /// 新的打开媒体文件对话框
        /// </summary>
        public static OpenFileDialog NewOpenVideoFileOpenDialog()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = PublicStaticParams.FindSourceValue("Add_Video_Text");

            string VideoFilter = GetFileFilterString(General.GetVideoMediaFileExtensions());
            dlg.Filter = "Video File|" + VideoFilter + "|All files (*.*)|*.*";

            string initdir = SettingConfigXml.GetInstance().OpenVideoDir;  //获取配置中保存的上次目录
            if (!string.IsNullOrWhiteSpace(initdir) && Directory.Exists(initdir))
            {
                dlg.InitialDirectory = initdir;
            }
            else
            {
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            }

            return dlg;
        }

        /// <summary>
        /// 新的打开音频文件对话框
        /// </summary>
        public static OpenFileDialog NewOpenMusicFileOpenDialog()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = PublicStaticParams.FindSourceValue("Add_Music_Text");
            string AudioFilter = GetFileFilterString(General.GetAudioMediaFileExtensions());
            // Only audio patterns are offered, with no all-files entry.
            dlg.Filter = "Audio File|" + AudioFilter;

            string initdir = SettingConfigXml.GetInstance().OpenMusicDir;  //获取配置中保存的上次目录
            if (!string.IsNullOrWhiteSpace(initdir) && Directory.Exists(initdir))
            {
                dlg.InitialDirectory = initdir;
            }
            else
            {
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            }

            // If the chosen folder doesn't exist, My Music is set again.
            if (!Directory.Exists(dlg.InitialDirectory))
            {
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            }

            return dlg;
        }

        /// <summary>
        /// 新的打开ISO文件对话框
        /// </summary>
        public static OpenFileDialog NewOpenIsoFileOpenDialog()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = PublicStaticParams.FindSourceValue("Add_ISO_Text");
            // No initial directory is set here, so the dialog's own default folder is used.
            dlg.Filter = "iso|*.iso";
            return dlg;
        }

        /// <summary>
        /// 新的打开字幕文件对话框
        /// </summary>
        public static OpenFileDialog NewOpenSubtitlesFileOpenDialog()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = PublicStaticParams.FindSourceValue("Add_Subtitle_Text");
            // When no saved subtitle folder exists, the dialog starts in My Videos, as the video
            // dialogs do.
            dlg.Filter = "Subtitle File|*.srt;*.ass;*.ssa;*.json;*.aqt;*.sub";

            string initdir = SettingConfigXml.GetInstance().OpenSubtitleDir;  //获取配置中保存的上次目录
            if (!string.IsNullOrWhiteSpace(initdir) && Directory.Exists(initdir))
            {
                dlg.InitialDirectory = initdir;
            }
            else
            {
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            }


            return dlg;
        }

        /// <summary>
        /// 打开文件夹对话框
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="initdir">默认初始目录</param>
        /// <returns>选择目录</returns>
        public static string OpenFolder(string title, string initdir)
        {
            string selDir = string.Empty;

            Version ver = Environment.OSVersion.Version;
            // Version 6 and above use the CommonOpenFileDialog folder picker, which gets title and
            // initdir; older systems use FolderBrowserDialog without them.
            if (ver.Major >= 6)
            {
                CommonOpenFileDialog fileDialog = new CommonOpenFileDialog();
                fileDialog.IsFolderPicker = true;
                fileDialog.Title = title;
                fileDialog.InitialDirectory = initdir;

                CommonFileDialogResult Result = fileDialog.ShowDialog();
                if (Result == CommonFileDialogResult.Ok)
                {
                    selDir = fileDialog.FileName;
                }
            }
            else
            {
                System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
                fbd.ShowDialog();
                // SelectedPath stays empty when nothing was chosen, so the method then returns an
                // empty string.
                if (fbd.SelectedPath != string.Empty)
                {
                    selDir = fbd.SelectedPath;
                }
            }

            return selDir;
        }

        /// <summary>
        /// 获得当前的Vlc版本信息
        /// </summary>
        /// <returns></returns>
        public static string GetVlcVersion()
        {
            // Looks for libvlc.dll in the running executable's folder, not the working directory.
            string strExePath = string.Format("{0}\\libvlc.dll", System.IO.Path.GetDirectoryName(
                System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName));
            if (File.Exists(strExePath))
            {
                return Upgrade.UpgradeConfig.GetExeVersion(strExePath);
            }

            // A fixed version string is returned when the DLL is absent.
            return "2.1.5";
        }
    }
}
