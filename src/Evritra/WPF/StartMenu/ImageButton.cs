/*
 * A WPF Button subclass with no members of its own, so it behaves exactly as Button.
 */
using System.Windows.Controls;

namespace Evritra.WPF.StartMenu
{
    public class ImageButton : Button
    {
    }
}
