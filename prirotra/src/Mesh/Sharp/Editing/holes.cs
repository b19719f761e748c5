/*
 * Wraps native hole operations on a mesh: turning positions of a half hole into a full hole,
 * listing holes as Component values, and filling a hole from its vertex indices. Each call runs in
 * a ScopeTracer, throws on a non-OK Result and refreshes memory pressure afterward. Hole detection
 * is the exception to the throwing: it catches any exception, traces it and returns whatever
 * result it holds.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp.Editing
{
    //####Holes

    [Obsolete("use mesh (extension) methods")]
    public static class Holes
    {

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result TriangleMeshHalfHoleToFullHole(
            void* in_meshptr,
            UnmanagedArray_double in_positions,
            UnmanagedArray_int* out_triid
        );

        /// <summary>
        /// positions are passed with 3, and the returned ints come from out_triid.
        /// </summary>
        public static unsafe int[] TriangleMeshHalfHoleToFullHole(this MeshHandle mesh, double[] positions)
        {
            UnmanagedArray_int ptr;
            using (var t = new ScopeTracer())
                fixed (double* positionsPtr = positions)
                    TriangleMeshHalfHoleToFullHole(mesh,
                        positions.ToUnmanaged(positionsPtr, 3),
                        &ptr).ThrowIfError();
            mesh.UpdateMemoryPressure();

            return ptr.ToManaged(true);
        }


        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result TriangleMeshDetectHoles(void* pMesh, UnmanagedArray_int* pOutHoleSizes, UnmanagedArray_int* pOutHoleIndices);
        public static unsafe Component[] TriangleMeshDetectHoles(this MeshHandle mesh)
        {
            // Starts empty, so a failure anywhere below returns an empty array rather than null.
            var result = new Component[] { };
            try
            {
                UnmanagedArray_int ptrsize, ptridx;
                using (var t = new ScopeTracer())
                    TriangleMeshDetectHoles(mesh, &ptrsize, &ptridx).ThrowIfError();
                mesh.UpdateMemoryPressure();

                // Builds the Component array from the two native arrays, hole indices and hole
                // sizes.
                result = Component.FromIndicesAndSizes(ptridx, ptrsize);

                // These arrays are not read through ToManaged, so they are deleted here by hand;
                // if a Delete fails it throws into the catch, after result has already been set.
                ptridx.Delete().ThrowIfError();
                ptrsize.Delete().ThrowIfError();
            }
            catch (Exception e)
            {
                e.TraceErrorException(false);
            }
            return result;
        }

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result RepairTriangleMeshFillHole(void* pMeshHandle, UnmanagedArray_int pSelection);
        public static unsafe void RepairTriangleMeshFillHole(MeshHandle pMeshHandle, int[] pVertexSelection)
        {
            using (var t = new ScopeTracer())
                fixed (int* pVertexSelectionPtr = pVertexSelection)
                    RepairTriangleMeshFillHole(pMeshHandle, pVertexSelection.ToUnmanaged(pVertexSelectionPtr, 1)).ThrowIfError();
            pMeshHandle.UpdateMemoryPressure();
        }
        /// <summary>
        /// Forwards pHole.Indices to the int[] overload, which has its own trace scope and
        /// memory-pressure update, so both happen twice for this call.
        /// </summary>
        public static void RepairTriangleMeshFillHole(MeshHandle pMeshHandle, Component pHole)
        {
            using (var t = new ScopeTracer())
                RepairTriangleMeshFillHole(pMeshHandle, pHole.Indices);
            pMeshHandle.UpdateMemoryPressure();
        }
    }
}
