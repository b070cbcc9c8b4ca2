// Stand-in for Microsoft.WindowsAPICodePack.Dialogs (the Windows API Code Pack), whose
// CommonOpenFileDialog the player's GeneralDialog.OpenFolder uses as a folder picker. It hands on
// to WPF's own Microsoft.Win32.OpenFolderDialog; only folder picking is used, so only that is here.

using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        public CommonOpenFileDialog()
        {
        }

        /// <summary>
        /// The dialog always picks a folder; the player sets this to true.
        /// </summary>
        public bool IsFolderPicker { get; set; }

        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        /// <summary>
        /// The chosen folder's full path once ShowDialog returned Ok.
        /// </summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            OpenFolderDialog dialog = new OpenFolderDialog();
            dialog.Title = Title;
            dialog.InitialDirectory = InitialDirectory;
            if (dialog.ShowDialog() == true)
            {
                FileName = dialog.FolderName;
                return CommonFileDialogResult.Ok;
            }
            return CommonFileDialogResult.Cancel;
        }
    }
}
