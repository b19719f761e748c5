/*
 * Copies geometry data from one object to another, giving the target new position, index, color
 * and, for meshes, normal collections, so later edits to the target don't reach the source.
 */
using HelixToolkit.SharpDX.Core;
using SharpDX;
using System.Linq;

namespace prirotra.HelixSharpDx
{
    public static class Geometry3DExtensions
    {
        public static void CopyProperties(Geometry3D from, Geometry3D to)
        {
            to.Positions = from.Positions != null ? new Vector3Collection(from.Positions) : null;
            to.Indices = from.Indices != null ? new IntCollection(from.Indices) : null;
            to.Colors = from.Colors != null ? new Color4Collection(from.Colors) : null;
            to.Bound = from.Bound;
            to.BoundingSphere = from.BoundingSphere;
            // Normals are copied only when both sides are meshes; for line geometry they are
            // skipped.
            if (from is MeshGeometry3D fromMesh && to is MeshGeometry3D toMesh)
                toMesh.Normals = fromMesh.Normals != null ? new Vector3Collection(fromMesh.Normals) : null;
        }
    }
}
