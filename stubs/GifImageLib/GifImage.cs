// Stand-in for GifImageLib, the animated GIF control library whose GifImage element the player's
// list items place in XAML as the "now playing" marker. The player sets only layout and
// Visibility on it and never gives it a source, so it is a plain Image with no GIF decoding.

using System.Windows.Controls;

namespace GifImageLib
{
    public class GifImage : Image
    {
    }
}
