/*
 * Wraps native mesh repair. The non-manifold removal wrapper pins the excluded index array,
 * forwards it with dilate, throws on failure and refreshes the mesh's memory pressure.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp.Editing
{
    public static class Repair
    {

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result TriangleMeshRemoveNonManifoldWithoutBorder(
            void* in_meshptr,
            Int32 in_dilate,
            UnmanagedArray_int in_excluded
            );
        /// <summary>
        /// The managed order is (excluded, dilate), with dilate defaulting to 0; the native call
        /// takes dilate first.
        /// </summary>
        public static unsafe void TriangleMeshRemoveNonManifoldWithoutBorder(this MeshHandle mesh, int[] excluded, int dilate = 0)
        {
            using (var t = new ScopeTracer())
                fixed (int* excludedPtr = excluded)
                    TriangleMeshRemoveNonManifoldWithoutBorder(mesh, dilate,
                        excluded.ToUnmanaged(excludedPtr, 1)).ThrowIfError();
            mesh.UpdateMemoryPressure();
        }



        //#### RepairMethods
        [Obsolete("ich weiß dass sie nicht zuverlässig ist - Jan K. Does nothing for now")]
        public static Result TriangleMeshRepairZeroAreaFaces(MeshHandle mesh) => Result.OK;

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result TriangleMeshRepairZeroAreaFaces(void* in_meshptr);
    }
}
