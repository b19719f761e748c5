/*
 * Approximates the length of any geometry by flattening it into polylines and summing the
 * distances between consecutive points of each figure.
 */
using System.Windows;
using System.Windows.Media;

namespace prirotra.Wpf
{
    public static class GeometryExtensions
    {
        public static double EstimateLength(this Geometry p, double pTolerance, ToleranceType pToleranceType)
        {
            PathGeometry geometry = p.GetFlattenedPathGeometry(pTolerance, pToleranceType);
            double length = 0.0;
            foreach (var figure in geometry.Figures)
            {
                Point previous = figure.StartPoint;

                foreach (var s in figure.Segments)
                {
                    // The cast relies on flattening producing only polyline segments; any other
                    // segment type throws InvalidCastException. A figure from (0,0) to (3,4) adds
                    // 5.
                    var poly = (PolyLineSegment)s;
                    foreach (var p1 in poly.Points)
                    {
                        length += Point.Subtract(p1, previous).Length;
                        previous = p1;
                    }
                }
                if (figure.IsClosed)
                {
                    length += Point.Subtract(figure.StartPoint, previous).Length;
                }
            }
            return length;
        }
    }
}
