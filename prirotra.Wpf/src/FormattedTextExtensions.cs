/*
 * Converts formatted text to outline geometry at the given origin and flattens its curves into
 * line segments within an absolute tolerance.
 */
using System.Windows;
using System.Windows.Media;

namespace prirotra.Wpf
{
    public static class FormattedTextExtensions
    {
        static public PathGeometry ToPolyGeometry(this FormattedText p, Point origin, double tolerance)
        {
            return p.BuildGeometry(origin).GetFlattenedPathGeometry(tolerance, ToleranceType.Absolute);
        }
    }
}
