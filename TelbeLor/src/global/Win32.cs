using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace TelbeLor.global
{
    /// <summary>
    /// The user32, gdi32 and kernel32 calls, structures and constants the windows use.
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// Sequential layout of two 32-bit ints matches the native POINT, which GetCursorPos fills
        /// in screen coordinates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// Passed in lParam with WM_WINDOWPOSCHANGING.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }

        /// <summary>
        /// Passed in lParam with WM_COPYDATA; cbData counts bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        public enum EnumShowStyle
        {
            SW_RESTORE = 9
        }

        public enum MSGS
        {
            WM_COPYDATA = 0x004A
        }

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(ref POINT lpPoint);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, int Msg, int wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Returns the count of characters copied, not counting the terminating null; size must not
        /// exceed retVal's capacity, and def is copied when the key is missing.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Deletes every file and sub-folder inside the folder; the folder itself stays.
        /// </summary>
        public static void CleanFolder(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(path);
            // Files go first, then each sub-folder recursively. An exception, such as a missing
            // folder or a locked file, stops the loops and leaves the rest in place.
            foreach (FileInfo file in dir.GetFiles())
            {
                file.Delete();
            }

            foreach (DirectoryInfo sub in dir.GetDirectories())
            {
                sub.Delete(true);
            }
        }
    }
}
