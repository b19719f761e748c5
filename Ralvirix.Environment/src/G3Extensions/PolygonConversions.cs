/*
 * Converts WPF polyline geometry into geometry3Sharp polygons and groups the closed outlines of a
 * path into solid regions with their holes.
 */
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using g3;
using prirotra.DotNet;
using prirotra.Wpf;
using System;

namespace Ralvirix.Environment.G3Extensions
{
    public static class PolygonConversions
    {
        public static Polygon2d ToG3(this PolyLineSegment polyLineSegment)
        {
            return new Polygon2d(polyLineSegment.Points.Transform(p => new Vector2d(p.X, p.Y)));
        }

        public static List<GeneralPolygon2d> ToG3_SolidRegions(this PathGeometry pathGeometry, double simplifyDeviationTol = 0.1)
        {
            PlanarComplex complex = new PlanarComplex();

            foreach(PathFigure figure in pathGeometry.Figures)
            {
                try
                {
                    // Only the first segment of each figure is read, and it must be a
                    // PolyLineSegment. An exception here is caught and passed to
                    // ErrorHandling.DealMessageError, so that figure adds nothing to the complex.
                    var segment = figure.Segments.FirstOrDefault() as PolyLineSegment;
                    ErrorHandling.Require(segment, nameof(segment));
                    var poly = segment.ToG3();
                    complex.Add(poly);
                }
                catch(Exception e)
                {
                    ErrorHandling.DealMessageError(e);
                }
            }

            // FindSolidRegions nests the collected outlines into outer boundaries with holes and
            // simplifies them within the given deviation tolerance.
            return complex.FindSolidRegions(simplifyDeviationTol).Polygons;
        }
    }
}
