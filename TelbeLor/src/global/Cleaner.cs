using System.Collections.Generic;
using System.IO;
using Microsoft.VisualBasic.FileIO;

namespace TelbeLor.global
{
    /// <summary>
    /// Removes files from the disk for the "Move to Trash" choice.
    /// </summary>
    public static class Cleaner
    {
        /// <summary>
        /// Moves each existing file to the Recycle Bin, showing only error dialogs.
        /// </summary>
        public static void Delete(List<string> files)
        {
            foreach (string file in files)
            {
                if (File.Exists(file))
                {
                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(file, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                }
            }
        }
    }
}
