// Stand-in for NanQi.Controls, the WPF controls library whose TextBoxHelper the player's
// RegisterWindow uses to tell whether a form box was left empty. The player's boxes show no
// placeholder text, so the check is on the box's text alone.

using System.Windows.Controls;

namespace NanQi.Controls
{
    public static class TextBoxHelper
    {
        /// <summary>
        /// True when the box holds no text.
        /// </summary>
        public static bool CheckNull(TextBox textBox)
        {
            return string.IsNullOrEmpty(textBox.Text);
        }
    }
}
