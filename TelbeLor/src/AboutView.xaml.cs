/*
 * Code-behind for the About dialog, plus a helper that extends the desktop window frame's glass
 * effect into a window's client area. ExtendGlassFrame checks that composition is on and that the
 * window has a handle. It then makes the window's WPF and Win32 backgrounds transparent before
 * passing the margins to DWM. AboutWindow fills in the version text when it loads, and it turns
 * its two hyperlinks into a browser launch and a mail-client launch.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Interop;
using System;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TelbeLor
{
    /// <summary>
    /// Field order Left, Right, Top, Bottom matches the native DWM MARGINS layout, so the struct
    /// can be passed by ref to dwmapi.
    /// </summary>
    public struct MARGINS
    {
        public int Left;
        public int Right;
        public int Top;
        public int Bottom;

        public MARGINS(Thickness t)
        {
            // Casting truncates fractional device-independent values, so a Thickness of 10.7
            // becomes a 10-pixel margin.
            Left = (int)t.Left;
            Right = (int)t.Right;
            Top = (int)t.Top;
            Bottom = (int)t.Bottom;
        }
    }

    public class GlassHelper
    {
        /// <summary>
        /// PreserveSig = false turns a failing HRESULT from DWM into a thrown exception instead of
        /// a return code.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("dwmapi.dll", PreserveSig = false)]
        static extern void DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);

        [System.Runtime.InteropServices.DllImport("dwmapi.dll", PreserveSig = false)]
        static extern bool DwmIsCompositionEnabled();

        public static bool ExtendGlassFrame(Window window, Thickness margin)
        {
            // Returns false rather than throwing when composition is off, so callers can fall back
            // to an opaque background.
            if (!DwmIsCompositionEnabled())
            {
                return false;
            }

            //get the window handle of the current window
            IntPtr hwnd = new WindowInteropHelper(window).Handle;

            // The handle is zero until the window has been shown, which is why this method only
            // works from Loaded or later.
            if (hwnd == IntPtr.Zero)
            {
                throw new InvalidOperationException("The Window must be shown before extending glass.");
            }

            // Both the WPF background and the HWND composition target must be transparent, or the
            // glass area would be painted over.
            window.Background = Brushes.Transparent;

            HwndSource.FromHwnd(hwnd).CompositionTarget.BackgroundColor = Colors.Transparent;

            MARGINS margins = new MARGINS(margin);
            DwmExtendFrameIntoClientArea(hwnd, ref margins);
            return true;
        }
    }

    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : ToolWindow
    {
        public AboutWindow()
        {
            InitializeComponent();
            Loaded += Window_Loaded;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ToolWindow's own Loaded handler was subscribed first in the base constructor and
            // assigns titleLabel, so the label is already set when this runs.
            titleLabel.Style = (Style)FindResource("Label_Style_White_16");

            string exeFilePath = Process.GetCurrentProcess().MainModule.FileName;
            // The displayed text is a localized prefix followed by the major version read from the
            // running executable's file.
            Version.Text = PublicStaticParams.FindSourceValue("Version_Text") + Upgrade.UpgradeConfig.GetMajorExeVersion(exeFilePath);
        }



        private void Home_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            PublicStaticParams.OpenUrl(PublicStaticParams.FindSourceValue("Player_Url1") + PublicStaticParams.UrlTrack_MoreInfo);
        }

        private void Contact_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // The link's Uri is placed after "mailto:" and handed to the shell, and Handled stops
            // the Hyperlink from also navigating itself.
            Process.Start(new ProcessStartInfo(String.Format("mailto:{0}", e.Uri)) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
