using System;
using System.Collections.Generic;
using System.Linq;
using g3;

namespace prirotra.MeshGeometry3Sharp
{
    public static class DMesh3RemeshExtensions
    {
        /// <summary>Splits the edge in halves, depth times over: 2^depth pieces of equal length.</summary>
        public static void SplitEdgeRecursive(this DMesh3 mesh, int edge, int depth)
        {
            if (depth <= 0 || mesh.SplitEdge(edge, out int second) == DMesh3.InvalidID)
                return;
            mesh.SplitEdgeRecursive(edge, depth - 1);
            mesh.SplitEdgeRecursive(second, depth - 1);
        }

        /// <summary>Splits the longest edge first until no edge is longer than maxEdgeLength.</summary>
        public static void SubdividePrioritized(this DMesh3 mesh, double maxEdgeLength)
        {
            var queue = new PriorityQueue<int, double>();
            void Enqueue(int edge)
            {
                var ends = mesh.GetEdgeV(edge);
                double length = (mesh.GetVertex(ends.a) - mesh.GetVertex(ends.b)).Length;
                if (length > maxEdgeLength)
                    queue.Enqueue(edge, -length);
            }
            foreach (int edge in mesh.EdgeIndices().ToList())
                Enqueue(edge);
            while (queue.TryDequeue(out int edge, out double priority))
            {
                if (!mesh.IsEdge(edge))
                    continue;
                var ends = mesh.GetEdgeV(edge);
                if (-priority != (mesh.GetVertex(ends.a) - mesh.GetVertex(ends.b)).Length)
                    continue; // changed since it was queued; queued again then
                int middle = mesh.SplitEdge(edge, out _);
                foreach (int neighbour in mesh.VtxVerticesItr(middle).ToList())
                    Enqueue(mesh.FindEdge(middle, neighbour));
            }
        }
    }

    public static class DMesh3Extensions
    {
        /// <summary>Closes every hole whose boundary loop spans at most maxBoundaryDim in each axis.</summary>
        public static DMesh3 FillAllHoles(this DMesh3 mesh, double maxBoundaryDim)
        {
            foreach (var loop in new MeshBoundaryLoops(mesh).Loops.ToList())
            {
                var bounds = AxisAlignedBox3d.Empty;
                foreach (int v in loop.Vertices)
                    bounds.Contain(mesh.GetVertex(v));
                if (bounds.MaxDim <= maxBoundaryDim)
                    new SimpleHoleFiller(mesh, loop).Fill(-1);
            }
            return mesh;
        }

        /// <summary>The signed distance to the closed mesh (negative inside), bounded by the mesh grown by one cell.</summary>
        public static ImplicitFunction3d ToImplicit(this DMesh3 mesh, double cellSize) => new SignedDistance(mesh, cellSize);

        private class SignedDistance : BoundedImplicitFunction3d
        {
            private readonly DMesh3 _Mesh;
            private readonly DMeshAABBTree3 _Search;
            private readonly double _CellSize;

            public SignedDistance(DMesh3 mesh, double cellSize)
            {
                _Mesh = mesh;
                _Search = new DMeshAABBTree3(mesh, true);
                _CellSize = cellSize;
            }

            public double Value(ref Vector3d pt)
            {
                Abbreviations.ClosestInfo(out var closest, _Mesh, _Search, pt);
                double distance = Math.Sqrt(closest.DistanceSquared);
                return Vector3d.Dot(pt - closest.TriangleClosest, closest.Triangle.Normal) < 0 ? -distance : distance;
            }

            public AxisAlignedBox3d Bounds() => _Mesh.CachedBounds.Expanded(_CellSize);
        }
    }

    public static class Abbreviations
    {
        /// <summary>The nearest point of the mesh to pt, with its triangle.</summary>
        public static void ClosestInfo(out DistPoint3Triangle3 info, DMesh3 mesh, DMeshAABBTree3 spatial, Vector3d pt)
            => info = MeshQueries.TriangleDistance(mesh, spatial.FindNearestTriangle(pt), pt);
    }
}
