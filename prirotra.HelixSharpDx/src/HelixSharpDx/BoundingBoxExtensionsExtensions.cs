/*
 * Computes an axis-aligned box enclosing a list of points in one pass; a null or empty list yields
 * a default box.
 */
using System.Collections.Generic;
using HelixToolkit.SharpDX.Core;
using SharpDX;

namespace prirotra.HelixSharpDx
{
    public static class BoundingBoxExtensionsExtensions
    {
        public static BoundingBox FromPointsWithoutAvoidance(IList<Vector3> points)
        {
            if (points == null || points.Count == 0)
                return new BoundingBox();
            // Starting at the extremes lets the first point set both corners; for (1,5,0) and
            // (3,2,-1) the box spans (1,2,-1) to (3,5,0).
            var min = new Vector3(float.MaxValue);
            var max = new Vector3(float.MinValue);
            foreach (var item in points)
            {
                var point = item;
                Vector3.Min(ref min, ref point, out min);
                Vector3.Max(ref max, ref point, out max);
            }

            return new BoundingBox(min, max);
        }
    }
}
