/*
 * Converts between g3 index and vector types and flat number sequences or System.Numerics vectors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using g3;

namespace prirotra.MeshGeometry3Sharp
{
    public static class NumericsExtensions
    {
        public static IEnumerable<int> Flatten(this IEnumerable<Index3i> p) => p.SelectMany(t => t.Flatten());

        /// <summary>
        /// Yields a, b, c in order, so triangle sequences flatten to three indices per face.
        /// </summary>
        public static IEnumerable<int> Flatten(this Index3i p)
        {
            yield return p.a;
            yield return p.b;
            yield return p.c;
        }

        /// <summary>
        /// Yields c, b, a, which reverses the winding of the triangle.
        /// </summary>
        public static IEnumerable<int> FlattenReverse(this Index3i p)
        {
            yield return p.c;
            yield return p.b;
            yield return p.a;
        }

        public static IEnumerable<double> Flatten(this IEnumerable<Vector3d> p) => p.SelectMany(t => t.Flatten());

        public static IEnumerable<double> Flatten(this Vector3d p)
        {
            yield return p.x;
            yield return p.y;
            yield return p.z;
        }

        /// <summary>
        /// Narrows each component to float, so a round trip through ToGeometry3Sharp can lose
        /// precision.
        /// </summary>
        public static Vector3 ToDotNet(this Vector3d p)
        {
            return new Vector3((float) p.x, (float) p.y, (float) p.z);
        }

        public static Vector3d ToGeometry3Sharp(this Vector3 p)
        {
            return new Vector3d(p.X, p.Y, p.Z);
        }
    }
}
