/*
 * Two mesh clean-up shortcuts over native mesh calls: one removes non-manifold geometry while
 * sparing the largest detected hole, the other deletes every vertex of the faces reported as
 * self-intersecting.
 */
using System;
using System.Diagnostics;
using prirotra.DotNet;
using prirotra.Mesh.Sharp.Editing;

namespace prirotra.Mesh.Sharp
{
    [Obsolete("use mesh (extension) methods")]
    public static class Abbreviations
    {
        public static void DeleteNonManifoldExceptBiggestHole(MeshHandle mesh, int dilate = 0)
        {
            var exception =
                mesh
                    .TriangleMeshDetectHoles()
                    .Highest(t => t.Indices.Length);

            // When no hole is picked (null), the mesh is left unchanged.
            if (exception == null)
                return;

            mesh.TriangleMeshRemoveNonManifoldWithoutBorder(exception.Indices, dilate);
        }

        public static void DeleteSelfIntersections(MeshHandle mesh)
        {
            var selfIntersections = mesh.TriangleMeshGetSelfIntersections();
            Trace.TraceInformation($"found {selfIntersections.Length} self-intersections. deleting ...");

            if (selfIntersections.Length == 0)
                return;

            // Turns the face selection into its vertices, so whole vertices and their faces are
            // deleted.
            selfIntersections = mesh.TriangleMeshSelectionFaceToVertex(selfIntersections);

            mesh.DeleteVertices(selfIntersections);

            return;
        }
    }
}
