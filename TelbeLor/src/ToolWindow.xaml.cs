/*
 * Base windows that take their whole frame from an application-wide ControlTemplate resource and
 * wire that frame's parts once it exists. The template is assigned in the constructor, but its
 * named parts can only be found after Loaded, so event wiring waits until then. The title label
 * and outer border drag the window, the close button closes it, and Escape with no modifier keys
 * also closes it. UpdateToolWindow repeats the same logic with the upgrade template resource.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace TelbeLor
{
    public class ToolWindow : Window
    {
        /// <summary>
        /// Public so derived windows can reach the template parts; both fields stay null until
        /// Loaded, and also if the template lacks the named element.
        /// </summary>
        public System.Windows.Controls.Button closeBtn;
        public System.Windows.Controls.Label titleLabel;

        public ToolWindow()
        {
            // A missing or non-template resource leaves the template null here, and
            // InitializeEvent then returns without wiring anything.
            Template = System.Windows.Application.Current.Resources["Tool_Window_Template"] as ControlTemplate;
            this.Loaded += (sender, e) =>
                {
                    InitializeEvent();
                    KeyDown += Window_KeyDown;
                };
        }

        private void InitializeEvent()
        {
            var tmpControlTemplate = (System.Windows.Controls.ControlTemplate)System.Windows.Application.Current.Resources["Tool_Window_Template"];
            if (tmpControlTemplate == null)
            {
                return;
            }

            // FindName must be given this window as the templated parent to get this window's
            // instance of the template element.
            titleLabel = tmpControlTemplate.FindName("TitleLabel", this) as Label;
            if (titleLabel != null)
            {
                titleLabel.MouseLeftButtonDown += Window_DragMove;
            }

            var windowBorder = tmpControlTemplate.FindName("MainWindowBorder", this) as Border;
            if (windowBorder != null)
            {
                windowBorder.MouseLeftButtonDown += Window_DragMove;
            }

            closeBtn = tmpControlTemplate.FindName("CloseButton", this) as System.Windows.Controls.Button;
            if (closeBtn != null)
            {
                closeBtn.Click += (sender, e) => { Close(); };
            }
        }

        private void Window_DragMove(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the check keeps other mouse-down
            // paths from calling it.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Requiring no modifiers means combinations such as Shift+Escape do not close the
            // window.
            if (Keyboard.Modifiers == ModifierKeys.None
                && e.Key == Key.Escape)
            {
                Close();
            }
        }
    }

    /// <summary>
    /// Same behaviour as ToolWindow, but built on the Upgrade_Window_Template resource, so that
    /// template must define the same TitleLabel, MainWindowBorder and CloseButton names.
    /// </summary>
    public class UpdateToolWindow : Window
    {
        public System.Windows.Controls.Button closeBtn;
        public System.Windows.Controls.Label titleLabel;

        public UpdateToolWindow()
        {
            Template = System.Windows.Application.Current.Resources["Upgrade_Window_Template"] as ControlTemplate;
            this.Loaded += (sender, e) =>
            {
                InitializeEvent();
                // Like ToolWindow, the key handler is attached only after Loaded, so Escape has no
                // effect before the window has loaded.
                KeyDown += Window_KeyDown;
            };
        }

        private void InitializeEvent()
        {
            var tmpControlTemplate = (System.Windows.Controls.ControlTemplate)System.Windows.Application.Current.Resources["Upgrade_Window_Template"];
            if (tmpControlTemplate == null)
            {
                return;
            }

            titleLabel = tmpControlTemplate.FindName("TitleLabel", this) as Label;
            if (titleLabel != null)
            {
                titleLabel.MouseLeftButtonDown += Window_DragMove;
            }

            var windowBorder = tmpControlTemplate.FindName("MainWindowBorder", this) as Border;
            if (windowBorder != null)
            {
                windowBorder.MouseLeftButtonDown += Window_DragMove;
            }

            closeBtn = tmpControlTemplate.FindName("CloseButton", this) as System.Windows.Controls.Button;
            if (closeBtn != null)
            {
                closeBtn.Click += (sender, e) => { Close(); };
            }
        }

        private void Window_DragMove(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.None
                && e.Key == Key.Escape)
            {
                Close();
            }
        }
    }
}
