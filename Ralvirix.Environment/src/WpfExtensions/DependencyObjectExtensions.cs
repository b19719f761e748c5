/*
 * Casts an element's DataContext to T. A non-FrameworkElement or a mismatched context throws.
 */
using System.Windows;

namespace Ralvirix.Environment.WpfExtensions
{
    public static class DependencyObjectExtensions
    {
        public static T ViewModel<T>(this DependencyObject pThis)
        {
            return (T)((FrameworkElement)pThis).DataContext;
        }
    }
}
