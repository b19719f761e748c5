/*
 * Places an element on a Canvas so that its centre, not its corner, sits at a given point plus an
 * offset.
 */
using System.Windows;
using System.Windows.Controls;
using SharpDX;

namespace prirotra.HelixSharpDx.Wpf
{
    public static class UIElementExtensions
    {
        public static void SetCanvasPositionCenter(this UIElement of, Vector2 position, Vector2 offset = new Vector2())
        {
            var frameworked = of as FrameworkElement;
            // Width 40 and height 20 at position (100, 50) give Left 80 and Top 40. Before layout
            // ActualWidth and ActualHeight are 0, and non-FrameworkElements get no centring, so in
            // those cases the corner sits at the point.
            Canvas.SetLeft(of, position.X - (frameworked == null ? 0 : (frameworked.ActualWidth * 0.5)) + offset.X);
            Canvas.SetTop(of, position.Y - (frameworked == null ? 0 : (frameworked.ActualHeight * 0.5)) + offset.Y);
        }
    }
}
