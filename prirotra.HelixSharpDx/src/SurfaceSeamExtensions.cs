/*
 * Turns a seam into renderable geometry in three ways: small spheres at its points, a tube along
 * it, or a pair of line strips offset along the sample normals. Each builder returns null for
 * fewer than two points. Each walks whole parameters 0 through Count - 1 for an open seam or 0
 * through Count for a closed one. In the closed case, for example 4 points visit i = 0..4, and
 * Evaluate(4) wraps back to point 0 to close the shape.
 */
using System.Collections.Generic;
using System;
using prirotra.DotNet;
using System.Linq;
using HelixToolkit.SharpDX.Core;
using SharpDX;

namespace prirotra.HelixSharpDx
{
    public static class SurfaceSeamExtensions
    {
        public static MeshGeometry3D ToDotsGeometry(this SurfaceSeam model, float diameter = 0.25f)
        {
            if (model.Points.Count < 2)
                return null;

            const int slices = 8;
            var b = new MeshBuilder(true, false, false);
            int num = model.Points.Count - (model.Closed ? 0 : 1);
            for (var i = 0; i <= num; i++)
            {
                SurfaceSample point = model.Evaluate(i);
                // Radius is half the diameter; 8 slices and 8 stacks keep each dot coarse.
                b.AddSphere(point.Position, diameter * 0.5f, slices, slices);
            }

            return b.ToMeshGeometry3D();
        }

        public static MeshGeometry3D ToNoodleGeometry(this SurfaceSeam model, float thickness = 0.25f)
        {
            if (model.Points.Count < 2)
                return null;

            // Squared spacing threshold: a sample is kept only if it lies more than sqrt(2) *
            // thickness from the last kept one, so thickness 0.25 gives a limit of 0.125, about
            // 0.354 units apart.
            var limit = thickness * thickness * 2;
            const int slices = 8;

            var b = new MeshBuilder(true, false, false);

            var first = true;
            var points = new List<Vector3>();
            int num = model.Points.Count - (model.Closed ? 0 : 1);
            for (var i = 0; i <= num; i++)
            {
                SurfaceSample point = model.Evaluate(i);
                var center = point.Position;
                if (first)
                {
                    points.Add(center);
                    first = false;
                }
                else if ((center - points[points.Count - 1]).LengthSquared() > limit)
                {
                    points.Add(center);
                }
            }

            // model.Closed is passed on as the tube's closed flag, and thickness is the tube size.
            b.AddTube(points, thickness, slices, model.Closed, true, true);
            return b.ToMeshGeometry3D();
        }
        
        public static LineGeometry3D ToLineGeometry(this SurfaceSeam model)
        {
            if (model.Points.Count < 2)
                return null;

            var dotBuilder = new LineBuilder();

            // A step of 1 visits the same whole parameters as the other builders.
            float parameterStep = 1f;
            var first = true;
            var last = Vector3.Zero;
            var lastNormalEnd = Vector3.Zero;
            float i = 0;
            while (i <= model.Points.Count - (model.Closed ? 0 : 1))
            {
                var p = model.Evaluate(i);
                var x = p.Position;
                var n = p.Position;
                var nanX = float.IsNaN(p.Normal.X);
                var nanY = float.IsNaN(p.Normal.Y);
                var nanZ = float.IsNaN(p.Normal.Z);
                // Only a normal with no NaN component splits the sample into two rails 0.05 to
                // either side along the normal; otherwise both rails pass through the position
                // itself.
                if (!nanX && !nanY && !nanZ)
                {
                    x += p.Normal * 0.05f;
                    n -= p.Normal * 0.05f;
                }

                // The first sample only seeds the rail ends; each later one adds one segment to
                // each rail, so n samples give n - 1 segments per rail.
                if (first)
                {
                    last = x;
                    lastNormalEnd = n;
                    first = false;
                }
                else
                {
                    dotBuilder.AddLine(last, x);
                    dotBuilder.AddLine(lastNormalEnd, n);
                    last = x;
                    lastNormalEnd = n;
                }

                i += parameterStep;
            }

            return dotBuilder.ToLineGeometry3D(false);
        }
    }
}
