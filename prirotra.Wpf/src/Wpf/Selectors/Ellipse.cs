/*
 * Ellipse selector drawn as a 36-point polygon. With IsStartCenter, the start is the center and
 * the current point's offset gives the radii; otherwise the start and the current point are
 * opposite corners of the bounding box. The last point passed to UpdateShape is kept, so toggling
 * IsStartCenter reshapes the ellipse at once.
 */
using System;
using System.Windows;
using prirotra.DotNet;
using prirotra.Wpf;

namespace prirotra.Wpf.Selectors
{
    public class Ellipse : SelectorBase
    {
        /// <summary>
        /// One point per 10 degrees.
        /// </summary>
        protected const int POINT_COUNT = 36; //0,10,...,350
        private bool _IsStartCenter;
        protected Point? _LastUpdateShapeTo;

        public bool IsStartCenter 
        { 
            get => _IsStartCenter; 
            set => SetProperty(ref _IsStartCenter, value, IsStartCenterChanged); 
        }

        private void IsStartCenterChanged(bool from, bool to)
        {
            // Before the first UpdateShape there is nothing to redraw.
            if(!_LastUpdateShapeTo.HasValue)
            {
                return;
            }

            UpdateShape(_LastUpdateShapeTo.Value);
        }

        public override void Init(System.Windows.Controls.Canvas on, Point start)
        {
            base.Init(on, start);
            for (var i = 0; i < POINT_COUNT; ++i)
            {
                AddPoint(start);
            }
        }

        public override void UpdateShape(Point to)
        {
            _LastUpdateShapeTo = to;

            // Negative offsets give negative radii, which mirror the point order but trace the
            // same ellipse.
            var xr = to.X - _Start.X;
            var yr = to.Y - _Start.Y;

            if (!IsStartCenter)
            {
                // Example: start (0, 0) and to (10, 20) give radii 5 and 10 and center (5, 10), so
                // angle 0 lands at (5, 20).
                xr *= 0.5;
                yr *= 0.5;
            }

            for(var curA = 0; curA < POINT_COUNT; ++curA)
            {
                var a = curA / (double)POINT_COUNT * Math.PI * 2; //0..360

                var p = new Point(xr * Math.Sin(a), yr * Math.Cos(a));
                p.Offset(_Start.X, _Start.Y);

                if(!IsStartCenter)
                {
                    p.Offset(xr, yr);
                }
                
                SetPoint(curA, p);
            }
        }
    }
}
