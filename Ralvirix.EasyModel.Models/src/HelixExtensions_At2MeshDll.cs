using System;
using System.Collections.Generic;

using MeshHandle = prirotra.Mesh.Sharp.MeshHandle;

using SharpDX;

namespace Ralvirix.EasyModel.Models
{
    /// <summary>
    /// this is a collction of methods that work on at2diagnosis geometry objects
    /// </summary>
    [Obsolete("use At2MeshSharpDxOperations")]
    public static class HelixExtensions_At2MeshDll
    {
        /// <summary>
        /// compute a bounding box from a list of vertices (better: a list of vertex indices)
        /// </summary>
        public static BoundingBox BoundingBox(MeshHandle mesh, ISet<int> vertexIndices = null)
            => Ralvirix.Models.At2MeshSharpDxOperations.BoundingBox(mesh, vertexIndices);

        /// <summary>
        /// Function to set values of a vector3Collection from a vertex_v3f_array_handle.
        /// Ignoring the last values of the vertices for performance reasons.
        /// </summary>
        public static void SetFromFloatArray(HelixToolkit.SharpDX.Core.Vector3Collection p, prirotra.Mesh.Sharp.Array_float pArray) => Ralvirix.Models.At2MeshSharpDxOperations.SetFromFloatArray(p, pArray);
        public static void SetFromIntArray(HelixToolkit.SharpDX.Core.IntCollection p, prirotra.Mesh.Sharp.Array_int pArray) => Ralvirix.Models.At2MeshSharpDxOperations.SetFromIntArray(p, pArray);
    }
}
