/*
 * Converts between prirotra mesh handles and HelixToolkit geometry. Positions and indices are
 * taken from the handle as flat native arrays and copied into Helix collections through the array
 * extensions. The reverse conversion passes the flattened collections to the triangle-mesh
 * factory. Bounding boxes are built from the copied positions, either for all of them or for a
 * chosen set of vertex indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using HelixToolkit.SharpDX.Core;

using SharpDX;
using prirotra.Mesh.Sharp;
using prirotra.HelixSharpDx;
using prirotra.HelixSharpDx.Tools;

namespace prirotra.MeshHelixSharpDx
{
    public  static class MeshExtensions
    {
        

        /// <summary>
        /// A null set means every vertex. Otherwise every vertex is tested for membership, so
        /// indices outside the vertex range never match.
        /// </summary>
        public static BoundingBox BoundingBox(this MeshHandle mesh, ISet<int> vertexIndices = null)
        {
            var _allVertices = new Vector3Collection();
            _allVertices.SetFromFloatArray(mesh.GetPositionsUnsafe());

            if (vertexIndices == null )
            {
                return _allVertices.FromPoints();
            }

            var _selectedVertices = new List<Vector3>();
            for (int i = 0; i < _allVertices.Count; i++)
            {
                if (vertexIndices.Contains(i))
                {
                    _selectedVertices.Add(_allVertices[i]);
                }
            }

            
            return _selectedVertices.FromPoints();
        }

        /// <summary>
        /// A null handle gives null instead of throwing.
        /// </summary>
        public static MeshGeometry3D ToHelixSharpDx(this MeshHandle meshHandle)
        {
            if (meshHandle==null)
            {
                return null;
            }
            
            var _meshGeometry = new MeshGeometry3D();
            _meshGeometry.Positions = new Vector3Collection();
            _meshGeometry.Positions.SetFromFloatArray(meshHandle.GetPositionsUnsafe());
            _meshGeometry.Indices = new IntCollection();
            _meshGeometry.Indices.SetFromIntArray(meshHandle.GetIndicesUnsafe());
            // Normals are computed only after positions and indices are assigned, because the
            // calculation reads both.
            _meshGeometry.Normals = MeshGeometryHelper.CalculateNormals(_meshGeometry);
            
            // Refreshes the geometry after its collections were replaced, ending with bounds taken
            // from the new positions.
            _meshGeometry.UpdateVertices();
            _meshGeometry.UpdateTriangles();
            _meshGeometry.UpdateBounds();
            
            return _meshGeometry;
        }

        public static MeshHandle ToPrirotra(this MeshGeometry3D mesh)
        {
            return prirotra.Mesh.Sharp.Mesh.CreateTriangleMesh(mesh.Positions.ToFloatArray(),
                                           mesh.Indices.ToIntArray());
        }



    }
}
