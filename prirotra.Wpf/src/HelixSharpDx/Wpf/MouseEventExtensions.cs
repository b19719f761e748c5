/*
 * Reads which mouse button triggered a Helix 3D mouse event through the WPF event it wraps.
 */
using System.Windows.Input;
using HelixToolkit.Wpf.SharpDX;

namespace prirotra.HelixSharpDx.Wpf
{
    public static class MouseEventExtensions
    {
        public static bool IsMouseButton(this Mouse3DEventArgs args, MouseButton button)
        {
            // Null args, and events whose original input is not a button event such as a plain
            // move, both yield null here and so false below.
            var orginalEvent = args?.GetOriginalEvent();
            if (orginalEvent == null)
            {
                return false;
            }

            return orginalEvent.ChangedButton == button;
        }

        public static MouseButtonEventArgs? GetOriginalEvent(this Mouse3DEventArgs args)
        {
            return args?.OriginalInputEventArgs as MouseButtonEventArgs;
        }
    }
}
