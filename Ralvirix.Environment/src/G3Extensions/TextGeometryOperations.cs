/*
 * Turns formatted text into a flat triangle mesh. The text outline becomes polygons, the polygons
 * become solid regions, each region is triangulated, and all pieces are appended into one mesh.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using g3;
using SharpDX;
using Point = System.Windows.Point;
using prirotra.Wpf;

namespace Ralvirix.Environment.G3Extensions
{
    public static class TextGeometryOperations
    {
        /// <summary>
        /// Converts given text to a vector image. The generated points are not transformed.
        /// Usually the text is generated as PathGeometry and is transformed into a encompassing rectangle around (0,0) by taking only negative values.
        /// This introduces the x axis into the mirror axis and the y axis into the origin.
        /// Proper values are obtained by calling Transform(pt => new Vector2d(pt.x, pt.y)).
        /// </summary>
        public static DMesh3 ToG3(this FormattedText text, double tolerance, Func<Vector2d, Vector2d> transform)
        {
            // The same tolerance is used to flatten the glyph outlines and to simplify the
            // regions.
            List<GeneralPolygon2d> regions = text.ToPolyGeometry(new Point(0, 0), tolerance).ToG3_SolidRegions(tolerance);
            MeshEditor editor = new MeshEditor(new DMesh3());

            foreach(var region in regions)
            {
                // Transform changes the region in place, so the caller's function is applied
                // before triangulation and decides the final coordinates.
                region.Transform(transform);
                TriangulatedPolygonGenerator polyMesher = new TriangulatedPolygonGenerator();
                polyMesher.Polygon = region;
                polyMesher.WantUVs = false;
                var regionMesh = polyMesher.Generate().MakeDMesh();
                editor.AppendMesh(regionMesh);
            }

            var mesh = editor.Mesh;
            // Flips the winding of every triangle in the combined mesh before it is returned.
            mesh.ReverseOrientation();
            return mesh;
        }

        /// <summary>
        /// Places a 2D point on the z = 0 plane.
        /// </summary>
        static Vector3 PointToVectorAlongXY(Point p)
        {
            return new Vector3((float)p.X, (float)p.Y, 0f);
        }
    }
}
