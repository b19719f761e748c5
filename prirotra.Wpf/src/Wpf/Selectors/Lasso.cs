/*
 * Freehand selector: the last point follows the cursor, and once the cursor is more than
 * NewPointDistanceThreshold from the previous fixed point, a new point is appended and the old
 * tail stays in place.
 */
using System.Windows;

namespace prirotra.Wpf.Selectors
{
    public class Lasso : SelectorBase
    {
        public double NewPointDistanceThreshold { get; set; } = 2;

        public override void Init(System.Windows.Controls.Canvas on, Point start)
        {
            base.Init(on, start);
            AddPoint(start);
        }

        public override void UpdateShape(Point to)
        {
            if(_Shape == null)
            {
                return;
            }

            // Points[Count - 2] is the last fixed vertex; the first call only appends the moving
            // tail.
            if(_Shape.Points.Count > 1)
            {
                if((_Shape.Points[_Shape.Points.Count - 2] - to).Length > NewPointDistanceThreshold)
                {
                    AddPoint(to);
                }
                else
                {
                    SetLastPoint(to);
                }
            }
            else
            {
                AddPoint(to);
            }
        }
    }
}
