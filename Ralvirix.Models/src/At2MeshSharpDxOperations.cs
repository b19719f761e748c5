/*
 * Converts native mesh arrays into HelixToolkit collections: BoundingBox fills a Vector3Collection
 * from the mesh's vertex positions via SetFromFloatArray and bounds all or only selected vertices,
 * while SetFromIntArray flattens an integer array.
 */
using System.Collections.Generic;
using SharpDX;
using HelixToolkit.SharpDX.Core;

using prirotra.DotNet;
using prirotra.Mesh.Sharp;


namespace Ralvirix.Models
{
    public static class At2MeshSharpDxOperations
    {
        public static BoundingBox BoundingBox(this MeshHandle mesh, ISet<int> vertexIndices = null)
        {
            var vertexPositionsSharpDx = new Vector3Collection();
            SetFromFloatArray(vertexPositionsSharpDx, Mesh.ReadTriangleMeshVertexPosition(mesh.Value));
            // A null set bounds every vertex.
            if (vertexIndices == null)
            {
                return BoundingBoxExtensions.FromPoints(vertexPositionsSharpDx);
            }
            var meshVertexPositions = new List<Vector3>();
            // Walks the vertex positions rather than the set, so indices outside the mesh are
            // ignored.
            for (int index = 0; index < vertexPositionsSharpDx.Count; index++)
            {
                if (vertexIndices.Contains(index))
                {
                    meshVertexPositions.Add(vertexPositionsSharpDx[index]);
                }
            }
            return BoundingBoxExtensions.FromPoints(meshVertexPositions);
        }

        public static unsafe void SetFromFloatArray(this Vector3Collection p, Array_float pArray)
        {
            if (p.Count != pArray.item_count) p.Resize(pArray.item_count, false);
            int index = 0;
            Vector3 temp = default;
            // item_count counts vectors, so vector i reads flat elements 3i, 3i+1 and 3i+2.
            for (int i = 0; i < p.Count; ++i)
            {
                temp.X = pArray.item_data[index++];
                temp.Y = pArray.item_data[index++];
                temp.Z = pArray.item_data[index++];
                p[i] = temp;
            }
        }

        public static unsafe void SetFromIntArray(this IntCollection p, Array_int pArray)
        {
            // Each item may hold several ints, so 4 items of dimension 3 give 12 ints, copied in
            // order.
            var num = (int)(pArray.item_count * pArray.item_dimension);
            if (p.Count != num) p.Resize(num, false);
            for (int j = 0; j < p.Count; ++j)
            {
                p[j] = pArray.item_data[j];
            }
        }

    }
}
