using System.Linq;
using g3;
using prirotra.Mesh.Sharp;

namespace prirotra.MeshGeometry3Sharp
{
    /// <summary>
    /// Converts between the native mesh (<see cref="MeshHandle"/>) and geometry3Sharp's
    /// <see cref="DMesh3"/>: the same vertices in the same order and the same triangles.
    /// </summary>
    public static class Convert
    {
        /// <param name="releaseMemory">The DMesh3 is copied and left as it is either way; it is freed by the GC once unreferenced.</param>
        public static MeshHandle ToPrirotra(this DMesh3 mesh, bool releaseMemory = true)
        {
            var compact = mesh.VertexIndices().Select((v, i) => (v, i)).ToDictionary(t => t.v, t => t.i);
            var positions = mesh.VertexIndices().SelectMany(v => mesh.GetVertex(v).Flatten()).ToArray();
            var indices = mesh.TriangleIndices().SelectMany(t => mesh.GetTriangle(t).Flatten()).Select(v => compact[v]).ToArray();
            return prirotra.Mesh.Sharp.Mesh.CreateTriangleMesh(positions, indices);
        }

        public static DMesh3 ToG3(this MeshHandle mesh)
        {
            var positions = mesh.GetPositionsCopy();
            var indices = mesh.GetIndicesCopy();
            var result = new DMesh3(false, false, false, false);
            for (int i = 0; i < positions.Length; i += 3)
                result.AppendVertex(new Vector3d(positions[i], positions[i + 1], positions[i + 2]));
            for (int i = 0; i < indices.Length; i += 3)
                result.AppendTriangle(indices[i], indices[i + 1], indices[i + 2]);
            return result;
        }

        public static DMesh3 ToGeometry3Sharp(this MeshHandle mesh) => mesh.ToG3();
    }
}
