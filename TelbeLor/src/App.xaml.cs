using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using TelbeLor.global;

namespace TelbeLor
{
    /// <summary>
    /// Starts PlayerWindow, which reads the command line and creates MainWindow. Only one copy
    /// runs: a later start hands its file path to the running copy's PlayerWindow as WM_COPYDATA
    /// (no data means "come forward") and exits.
    /// </summary>
    public partial class App : Application
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref Win32.CopyDataStruct lParam);

        // Held for the life of the process, so later starts see that a copy is running.
        private static Mutex singleInstanceMutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            bool createdNew;
            singleInstanceMutex = new Mutex(true, "TelbeLor_SingleInstance", out createdNew);
            if (!createdNew)
            {
                // Same rule as PlayerWindow: exactly one extra argument is the file to open.
                string[] paras = Environment.GetCommandLineArgs();
                SendToRunningCopy(paras.Length == 2 ? paras[1] : null);
                Shutdown();
                return;
            }

            new PlayerWindow().Show();
        }

        /// <summary>
        /// PlayerWindow (title PublicStaticParams.SoftWareName) reads lpData as UTF-16 text of
        /// cbData / 2 characters, with no terminator. lpData zero brings it forward. Every top-level
        /// window with that title gets the message; only PlayerWindow's hook handles it.
        /// </summary>
        private static void SendToRunningCopy(string path)
        {
            Win32.CopyDataStruct cds = new Win32.CopyDataStruct();
            if (!string.IsNullOrEmpty(path))
            {
                cds.cbData = path.Length * 2;
                cds.lpData = Marshal.StringToHGlobalUni(path);
            }

            IntPtr hwnd = IntPtr.Zero;
            while ((hwnd = FindWindowEx(IntPtr.Zero, hwnd, null, PublicStaticParams.SoftWareName)) != IntPtr.Zero)
            {
                SendMessage(hwnd, PublicStaticParams.WM_COPYDATA, IntPtr.Zero, ref cds);
            }

            if (cds.lpData != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(cds.lpData);
            }
        }
    }
}
