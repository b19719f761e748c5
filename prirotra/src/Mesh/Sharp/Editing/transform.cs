/*
 * Forwards a mesh transform to MeshHandle.Transform with the given matrix array.
 */
using System;

namespace prirotra.Mesh.Sharp.Editing
{
    [Obsolete("use (extension) methods")]
    public static class Transform
    {
        [Obsolete("use member method")]
        public static void TransformMesh(MeshHandle mesh, double[] matrix) => mesh.Transform(matrix);
    }
}
