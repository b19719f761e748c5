/*
 * Converts formatted text into its outline geometry at origin, flattened into straight segments
 * that stay within an absolute tolerance of the curves.
 */
#nullable enable
using System.Windows.Media;

namespace prirotra.Wpf
{
    public static class FormattedTextExtensions
    {
        public static PathGeometry ToPolyGeometry(this FormattedText p, System.Windows.Point origin, double tolerance) => p.BuildGeometry(origin).GetFlattenedPathGeometry(tolerance, ToleranceType.Absolute);
    }
}
