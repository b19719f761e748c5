/*
 * Tests which mesh vertices, triangles or points the viewport camera can see. The vertex and
 * triangle tests check facing: a vertex is front when its transformed normal points against the
 * ray from the camera, and a triangle is front only when all three vertices pass. FilterVisible
 * instead projects each world point to the screen, hit-tests there, and keeps the point when the
 * first hit lies close to it, so hidden points drop out.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using HelixToolkit.SharpDX.Core;
using SharpDX;

namespace prirotra.HelixSharpDx
{
    public static class ViewportExtensions
    {
        public static IEnumerable<int> FilterFront(this IViewport3DX pViewport, MeshGeometry3D pMesh,
            Matrix pMatrixToApply, 
            IEnumerable<int> pVertexIndices)
        {
            foreach (var vertexIndex in pVertexIndices)
                if (pViewport.IsFront(pMesh, pMatrixToApply, vertexIndex))
                    yield return vertexIndex;
        }

        public static bool IsFront(this IViewport3DX pViewport,
            MeshGeometry3D pMesh,
            Matrix pMatrixToApply, 
            int pVertexIndex)
        {
            // The position is transformed with translation and taken relative to the camera, while
            // TransformNormal ignores translation. Example: with the camera at (0,0,5), a vertex
            // at the origin and normal (0,0,1), the ray is (0,0,-1), the dot product is -1, and
            // the vertex is front.
            var vVertexPos = Vector3.TransformCoordinate(pMesh.Positions[pVertexIndex], pMatrixToApply) - pViewport.CameraCore.Position;
            vVertexPos.Normalize();
            return Vector3.Dot(
                Vector3.TransformNormal(
                    pMesh.Normals[pVertexIndex], 
                    pMatrixToApply), 
                vVertexPos) < 0;
        }

        public static bool IsFront(this IViewport3DX pViewport, 
            MeshGeometry3D pMesh, 
            Matrix pMatrixToApply,
            Tuple<int, int, int> pTriangle)
        {
            var t = new[] { pTriangle.Item1, pTriangle.Item2, pTriangle.Item3, };
            // Counting the filtered vertices makes the triangle front only when all three pass.
            if (pViewport.FilterFront(pMesh, pMatrixToApply, t).Count() < 3)
                return false;
            return true;
        }

        public static IEnumerable<int> FilterVisible(
            this IViewport3DX viewport,
            Vector3Collection pointsWS,
            IEnumerable<int> indicesToTest
        )
        {
            foreach (var index in indicesToTest)
            {
                var point = pointsWS[index];
                var screen = viewport.Project(point);
                // Takes the first hit under the projected pixel; a null result or an empty hit
                // list skips the point.
                var hit = viewport.FindHits(screen)?.FirstOrDefault();

                if (hit == null)
                    continue;

                // The point stays when the Manhattan distance to the hit point is at most 2. For
                // example, an offset of (1, 0.5, 0.4) sums to 1.9 and is kept; anything farther
                // means some other surface was hit.
                var mightBeBehind = !(Math.Abs(point.X - hit.PointHit.X)
                                      + Math.Abs(point.Y - hit.PointHit.Y)
                                      + Math.Abs(point.Z - hit.PointHit.Z)
                                      <= 2);

                if (mightBeBehind)
                    continue;

                yield return index;
            }
        }
    }
}
