/*
 * Keyboard handlers that react only to the confirm key: one pushes a TextBox's Text binding to its
 * source, and the other moves focus to the next element in tab order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace prirotra.Wpf
{
    public static class KeyEventHandlers
    {
        /// <summary>
        /// In WPF, Key.Enter and Key.Return share one value.
        /// </summary>
        public static bool IsConfirm(this Key key) => key == Key.Enter || key == Key.Return;

        public static readonly KeyEventHandler UpdateSourceOnConfirm = (sender, e) =>
        {
            if (!IsConfirm(e.Key))
            {
                return;
            }

            if (sender is TextBox tb)
            {
                // Without a Text binding the expression is null, and nothing happens.
                tb.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
        };

        public static readonly KeyEventHandler MoveFocusNextOnConfirm = (sender, e) =>
            {
                if (!IsConfirm(e.Key))
                {
                    return;
                }

                if (sender is FrameworkElement element)
                {
                    element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            };
    }
}
