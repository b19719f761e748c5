/*
 * Key handlers for KeyDown-style events that react only to Enter. One pushes a text box's text
 * into its binding source; the other moves keyboard focus to the next element. Neither marks the
 * event handled, so the key keeps routing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace prirotra.Wpf
{
    public static class KeyEventHandlers
    {
        public static bool IsConfirm(this Key key)
        {
            return key == Key.Enter || key == Key.Return;
        }

        // these can be useful when we do not have bindings updated immediately, see
        // https://stackoverflow.com/questions/1202079/wpf-textbox-data-bindings-update
        public static readonly KeyEventHandler UpdateSourceOnConfirm = (sender, e) =>
        {
            if (!e.Key.IsConfirm())
            {
                return;
            }

            TextBox? textBox = sender as TextBox;
            if (textBox != null)
            {
                // Writes the text to the source now, which matters when the binding updates on
                // lost focus. A text box with no Text binding is left unchanged.
                textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }
        };

        public static readonly KeyEventHandler MoveFocusNextOnConfirm = (sender, e) =>
        {
            if (!e.Key.IsConfirm())
            {
                return;
            }

            FrameworkElement? element = sender as FrameworkElement;
            if (element != null)
            {
                TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
                element.MoveFocus(request);
            }
        };
    }
}
