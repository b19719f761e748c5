/*
 * Wraps two mesh repair sequences, each as one call: removing non-manifold parts while keeping the
 * border of the largest detected hole, and deleting the vertices that touch self-intersecting
 * faces.
 */
using prirotra.DotNet;
using prirotra.Mesh.Sharp.Editing;
using System;

namespace prirotra.Mesh.Sharp
{
    [Obsolete("use mesh (extension) methods")]
    public static class Abbreviations
    {
        public static void DeleteNonManifoldExceptBiggestHole(MeshHandle mesh, int dilate = 0)
        {
            var holes = Holes.TriangleMeshDetectHoles(mesh);
            // The hole with the most border indices is kept; when nothing is picked, the mesh is
            // left unchanged.
            var biggest = holes.Highest(t => t.Indices.Length);
            if (biggest == null) return;
            Repair.TriangleMeshRemoveNonManifoldWithoutBorder(mesh, biggest.Indices, dilate);
        }

        public static void DeleteSelfIntersections(MeshHandle mesh)
        {
            var faces = Intersections.TriangleMeshGetSelfIntersections(mesh);
            if (faces.Length == 0) return;

            var verts = Selection.TriangleMeshSelectionFaceToVertex(mesh, faces);
            Delete.DeleteTriangleMeshVertices(mesh, verts);
        }
    }
}
