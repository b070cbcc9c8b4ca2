// Stand-in for MedSys.PresentationCore.AdjustWindow, the window helper library whose user32
// calls the player's main window uses to clear frame style bits and read WM_WINDOWPOSCHANGING
// flags. Only the members the player calls are here, as plain user32 P/Invoke.

using System;
using System.Runtime.InteropServices;

namespace MedSys.PresentationCore.AdjustWindow
{
    /// <summary>
    /// Index of the window value read or written by GetWindowLong/SetWindowLong.
    /// </summary>
    public enum GWL
    {
        STYLE = -16
    }

    /// <summary>
    /// SetWindowPos flags, as found in WINDOWPOS.flags.
    /// </summary>
    [Flags]
    public enum SetWindowPosFlags
    {
        SWP_NOSIZE = 0x1,
        SWP_NOMOVE = 0x2
    }

    public static class NativeMethods
    {
        [DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, GWL nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SetWindowLong(IntPtr hWnd, GWL nIndex, int dwNewLong);
    }
}
