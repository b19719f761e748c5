/*
 * Rectangle selector whose four corners span from the start point to the current point, in the
 * order start, (start.X, to.Y), to, (to.X, start.Y).
 */
using System.Windows;

namespace prirotra.Wpf.Selectors
{
    public class Box : SelectorBase
    {
        public override void Init(System.Windows.Controls.Canvas on, Point start)
        {
            base.Init(on, start);
            // Four placeholder points at start give UpdateShape indices to overwrite.
            for (var i = 0; i < 4; ++i)
            {
                AddPoint(start);
            }
        }

        public override void UpdateShape(Point to)
        {
            SetPoint(0, _Start);
            SetPoint(1, new Point(_Start.X, to.Y));
            SetPoint(2, to);
            SetPoint(3, new Point(to.X, _Start.Y));
        }
    }
}
