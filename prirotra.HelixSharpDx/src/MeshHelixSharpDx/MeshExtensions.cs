/*
 * Converts meshes between the native handle type and Helix geometry, and computes bounding boxes
 * from a handle's positions. Data moves by copying the native position and index arrays into Helix
 * collections. GC.KeepAlive then keeps the handle reachable until those copies have finished.
 * Normals are not read from the handle but recomputed on the Helix side.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using prirotra.DotNet;
using prirotra.DotNet.Windows;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using HelixToolkit.SharpDX.Core;
using SharpDX;

namespace prirotra.MeshHelixSharpDx
{
    public static class MeshExtensions
    {
        [System.Obsolete("not cached")]
        public static BoundingBox BoundingBox(this MeshHandle mesh, ISet<int>? vertexIndices = null)
        {
            var pointCollection = new HelixToolkit.SharpDX.Core.Vector3Collection();
            pointCollection.SetFrom(mesh.GetPositionsUnsafe());
            // Keeps the handle from being collected before the copy above has finished.
            System.GC.KeepAlive(mesh);
            if (vertexIndices == null)
            {
                return HelixToolkit.SharpDX.Core.BoundingBoxExtensions.FromPoints(pointCollection);
            }

            var vertices = new List<Vector3>();
            for (var i = 0; i < pointCollection.Count; i++)
            {
                if (vertexIndices.Contains(i))
                {
                    vertices.Add(pointCollection[i]);
                }
            }

            return HelixToolkit.SharpDX.Core.BoundingBoxExtensions.FromPoints(vertices);
        }

        public static HelixToolkit.SharpDX.Core.MeshGeometry3D? ToHelixSharpDx(this MeshHandle meshHandle)
        {
            if (meshHandle == null)
            {
                return null;
            }

            var pointCollection = new HelixToolkit.SharpDX.Core.Vector3Collection();
            meshHandle.GetPositionsUnsafe().ToHelixSharpDx(pointCollection);

            var indicesCollection = new HelixToolkit.SharpDX.Core.IntCollection();
            meshHandle.GetIndicesUnsafe().ToHelixSharpDx(indicesCollection);

            System.GC.KeepAlive(meshHandle);

            // Normals are derived from the triangle positions and indices, not taken from the
            // handle.
            var normalsCollection = MeshGeometryHelper.CalculateNormals(pointCollection, indicesCollection);

            var result = new HelixToolkit.SharpDX.Core.MeshGeometry3D()
            {
                Normals = normalsCollection
            };
            result.Positions = pointCollection;
            result.Indices = indicesCollection;
            return result;
        }

        public static MeshHandle ToPrirotra(this HelixToolkit.SharpDX.Core.MeshGeometry3D mesh)
        {
            // Positions go in as a flat run of double components and indices as ints; the Helix
            // mesh's normals are not passed on.
            return Mesh.Sharp.Mesh.CreateTriangleMesh(
                mesh.Positions.Flatten().ToDoubleArray(),
                mesh.Indices.ToIntArray());
        }
    }
}
