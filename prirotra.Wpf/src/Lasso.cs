/*
 * Draws a freehand selection polygon on a canvas and tests points against it. Two polygons share
 * the same points: an invisible one with a transparent fill, used for hit testing, and a dashed,
 * tinted one for display. The call order is: construct, feed UpdateShape, call FinishShape before
 * TestIsInside, then Dispose to remove both shapes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace prirotra.Wpf
{
    public class Lasso : IDisposable
    {
        protected Polygon _Shape;
        protected Polygon _ShapeVisual;
        protected Canvas _Canvas;

        public Lasso(Canvas on, Point start)
        {
            _Canvas = on;

            _Shape = new Polygon();
            RenderOptions.SetEdgeMode(_Shape, EdgeMode.Aliased);
            // Hit testing stays off while drawing so the shape does not catch the pointer. The
            // transparent fill, rather than a null one, makes the interior hit-testable once
            // FinishShape turns hit testing on.
            _Shape.IsHitTestVisible = false;
            _Shape.Fill = Brushes.Transparent;
            _Shape.Points = new PointCollection() { start };
            _Canvas.Children.Add(_Shape);

            _ShapeVisual = new Polygon();
            _ShapeVisual.IsHitTestVisible = false;
            _ShapeVisual.Fill = new SolidColorBrush(Color.FromScRgb(0.2f, 0f, 1f, 0f));
            _ShapeVisual.Stroke = Brushes.Black;
            _ShapeVisual.StrokeDashArray = new DoubleCollection(new double[] { 2.0, 2.0 });
            _ShapeVisual.StrokeThickness = 2.0;
            _ShapeVisual.Points = new PointCollection() { start };
            _Canvas.Children.Add(_ShapeVisual);
        }

        public void UpdateShape(Point to)
        {
            if (_Shape == null)
            {
                return;
            }

            if (_Shape.Points.Count > 1)
            {
                // The last point follows the pointer, and the point before it is the last fixed
                // vertex. From a fixed vertex at (0,0), moving to (10,0) only moves the live
                // point. Moving to (30,0), more than 24 away, keeps (10,0) as a vertex and appends
                // a new live point.
                Point last = _Shape.Points[_Shape.Points.Count - 2];
                if ((last - to).Length > 24.0)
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

        protected void AddPoint(Point p)
        {
            _Shape.Points.Add(p);
            _ShapeVisual.Points.Add(p);
        }

        protected void SetLastPoint(Point to)
        {
            _Shape.Points[_Shape.Points.Count - 1] = to;
            _ShapeVisual.Points[_ShapeVisual.Points.Count - 1] = to;
        }

        public void FinishShape()
        {
            _Shape.IsHitTestVisible = true;
        }

        public bool TestIsInside(Point p)
        {
            // True only when the invisible shape is the topmost hit-testable element at p in
            // canvas coordinates, so the result is always false before FinishShape. Areas enclosed
            // twice by a self-crossing lasso count as outside under the even-odd fill rule.
            var hit = _Canvas.InputHitTest(p);
            return hit == _Shape;
        }

        public void Dispose()
        {
            _Canvas.Children.Remove(_ShapeVisual);
            _Canvas.Children.Remove(_Shape);
        }
    }
}
