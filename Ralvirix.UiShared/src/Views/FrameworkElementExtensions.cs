/*
 * Depth-first search of the visual tree for the first element whose Tag equals the given value,
 * checking the starting element itself first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ralvirix.UiShared.Views
{
    public static class FrameworkElementExtensions
    {
        public static FrameworkElement FindChildWithEqualTagRecursive(this FrameworkElement p, object tag)
        {
            if (object.Equals(p.Tag, tag))
            {
                return p;
            }
            
            // Children that are not FrameworkElements are skipped together with their subtrees.
            // The first match in child order wins, and null is returned if nothing matches.
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(p); i++)
            {
                var child = VisualTreeHelper.GetChild(p, i) as FrameworkElement;
                if (child is FrameworkElement)
                {
                    var childF = FindChildWithEqualTagRecursive(child, tag);
                    if(childF is FrameworkElement)
                    {
                        return childF;
                    }
                }
            }

            return null;
        }
    }
}
