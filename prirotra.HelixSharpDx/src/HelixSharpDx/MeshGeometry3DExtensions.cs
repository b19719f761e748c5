/*
 * Works on mesh geometry: derives edge lines and rotated bounds, copies, transforms, shifts,
 * recolors and flips meshes, and finds vertices inside a sphere. Transformed and FlippedNormals
 * build a new mesh through Copy and leave the input untouched, while MoveOrigin and both Paint
 * overloads change the given mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HelixToolkit.SharpDX.Core;
using SharpDX;

namespace prirotra.HelixSharpDx
{
    public static class MeshGeometry3DExtensions
    {
        public static LineGeometry3D ToLineGeometry3D(this MeshGeometry3D mesh, double sharpAngle)
        {
            var lineGeometry3D = new LineGeometry3D();
            // The line geometry shares the mesh's position collection rather than copying it, so
            // edits to one show in the other.
            lineGeometry3D.Positions = mesh.Positions;
            lineGeometry3D.Indices = MeshGeometryHelper.FindSharpEdges(mesh, sharpAngle);
            return lineGeometry3D;
        }

        public static BoundingBox BoundingBoxAfterRotation(this MeshGeometry3D mesh, Quaternion rotation)
        {
            // Rotates copies of the positions about the origin and boxes the result; the mesh
            // itself is unchanged.
            return BoundingBox.FromPoints(mesh.Positions.Select(t => Vector3.Transform(t, rotation)).ToArray());
        }

        public static MeshGeometry3D Transformed(this MeshGeometry3D mesh, Matrix transform)
        {
            var converted = Copy(mesh);
            for (var i = 0; i < converted.Positions.Count; i++)
                converted.Positions[i] = Vector3.TransformCoordinate(converted.Positions[i], transform);
            if (converted.Normals != null)
                for (var i = 0; i < converted.Normals.Count; i++)
                    converted.Normals[i] = Vector3.TransformNormal(converted.Normals[i], transform);

            // Positions were edited element by element, so the copy is refreshed explicitly for
            // its vertices and bounds.
            converted.UpdateVertices();
            converted.UpdateBounds();
            return converted;
        }

        public static void MoveOrigin(this MeshGeometry3D mesh, Vector3 to)
        {
            // Subtracting the new origin shifts every vertex: with to=(1,0,0), vertex (3,2,0)
            // becomes (2,2,0); normals need no change for a shift.
            for (var i = 0; i < mesh.Positions.Count; i++)
                mesh.Positions[i] -= to;
            mesh.UpdateVertices();
            mesh.UpdateBounds();
        }

        public static int[] FindAllVerticesInSphere(this MeshGeometry3D mesh, BoundingSphere sphere)
        {
            var verticesInSphereIndex = new List<int>(mesh.Positions.Count / 8);
            Vector3 diff = new Vector3();
            var radius = sphere.Radius;
            var squareRadius = sphere.Radius * sphere.Radius;
            var origin = sphere.Center;
            for (int i = 0; i < mesh.Positions.Count; i++)
            {
                var vertex = mesh.Positions[i];
                diff.X = vertex.X - origin.X;
                // These early checks reject only vertices too far on the positive side of an axis;
                // the squared length test decides the rest without a square root. With center 0
                // and radius 1, (0.8,0.8,0) passes each axis but has squared length 1.28 > 1, so
                // it is skipped.
                if (diff.X > radius)
                    continue;

                diff.Y = vertex.Y - origin.Y;
                if (diff.Y > radius)
                    continue;

                diff.Z = vertex.Z - origin.Z;
                if (diff.Z > radius)
                    continue;
                if (diff.LengthSquared() > squareRadius)
                    continue;
                verticesInSphereIndex.Add(i);
            }
            return verticesInSphereIndex.ToArray();
        }

        public static void Paint(this MeshGeometry3D pMesh, Color4 pColor)
        {
                // Replaces the colors with one entry per position, all the same color.
                pMesh.Colors = new Color4Collection(Enumerable.Repeat(pColor, pMesh.Positions.Count));
        }

        public static void Paint(this MeshGeometry3D mesh, PointGeometry3D points,
            Color4 fallback, Matrix? transform = null, float radius = float.Epsilon)
        {
            var searchResult = new Color4Collection();

            // Each vertex, optionally transformed into the points' space, takes the color of the
            // first point the octree finds within radius, or the fallback; the default
            // float.Epsilon radius matches only nearly coinciding points.
            searchResult.AddRange(mesh.Positions.Select(t =>
                {
                    var pointHitTestResults = new List<HitTestResult>(4);

                    if (transform.HasValue)
                        t = Vector3.TransformCoordinate(t, transform.Value);

                    points.Octree.FindNearestPointByPointAndSearchRadius(null, ref t, radius,
                        ref pointHitTestResults);

                    // The hit's Tag serves as the index into the point colors.
                    return pointHitTestResults.Count > 0 ? points.Colors[(int) pointHitTestResults[0].Tag] : fallback;
                })
            );

            mesh.Colors = searchResult;
        }

        public static MeshGeometry3D Copy(this MeshGeometry3D pMesh)
        {
            var copiedResult = new MeshGeometry3D();
            Geometry3DExtensions.CopyProperties(pMesh, copiedResult);
            return copiedResult;
        }

        public static LineGeometry3D Copy(this LineGeometry3D pMesh)
        {
            var copiedResult = new LineGeometry3D();
            Geometry3DExtensions.CopyProperties(pMesh, copiedResult);
            return copiedResult;
        }

        public static MeshGeometry3D FlippedNormals(this MeshGeometry3D p)
        {
            var result = Copy(p);

            // Swapping the second and third index reverses each triangle's winding, so (0,1,2)
            // becomes (0,2,1); indices past the last multiple of three are untouched.
            for (var i = 0; i < result.Indices.Count / 3; ++i)
            {
                var bufferIndex = result.Indices[3 * i + 1];
                result.Indices[3 * i + 1] = result.Indices[3 * i + 2];
                result.Indices[3 * i + 2] = bufferIndex;
            }

            result.UpdateTriangles();

            // Normals are recalculated from the new winding rather than negated from the old ones.
            result.Normals = MeshGeometryHelper.CalculateNormals(result);
            return result;
        }
    }
}
