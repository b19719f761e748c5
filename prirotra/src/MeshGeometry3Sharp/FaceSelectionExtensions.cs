/*
 * Edits or inspects the vertices and boundary of a g3 face selection.
 */
using g3;

namespace prirotra.MeshGeometry3Sharp
{
    public static class FaceSelectionExtensions
    {
        public static void SetPositionAlongAxis(this MeshFaceSelection selection, int axis, double to)
        {
            foreach (var v in new MeshVertexSelection(selection.Mesh, selection))
            {
                var vertex = selection.Mesh.GetVertex(v);

                // All selected vertices get the same coordinate on this axis, so they lie on one
                // plane.
                vertex[axis] = to;

                selection.Mesh.SetVertex(v, vertex);
            }
        }

        public static MeshBoundaryLoops ToBoundaryLoops(this MeshFaceSelection selection)
        {
            var t1 = new DSubmesh3(selection.Mesh, selection);
            var t2 = t1.SubMesh;

            // Built with auto-compute off, so callers must call Compute; its loops index the
            // submesh, not the original mesh.
            var t3 = new MeshBoundaryLoops(t2, false);
            return t3;
        }
    }
}
