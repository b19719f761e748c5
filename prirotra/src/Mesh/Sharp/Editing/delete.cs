/*
 * Deletes vertices, triangles or artifacts from a mesh in place. Vertex deletion forwards to
 * MeshHandle.DeleteVertices. Triangle deletion goes through DeleteComponents, which pins the
 * selection, calls a native function passed in as a DeleteFunction delegate and then refreshes
 * memory pressure. Artifact and triangle deletion catch any exception and report it with
 * TraceErrorException(false) instead of rethrowing, so callers get no failure signal.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp.Editing
{
    [Obsolete("use mesh (extension) methods")]
    public class Delete
    {

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result DeleteTriangleMeshVertices(IntPtr pMeshHandle, UnmanagedArray_int pSelection);

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result DeleteTriangleMeshTriangles(void* pMeshHandle, UnmanagedArray_int pSelection);

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result DeleteTriangleMeshArtifacts(void* pMeshHandle, Int32 pArtifactDefinition);
        /// <summary>
        /// Forwards the selection with a fixed second argument of 1.
        /// </summary>
        [Obsolete("use member method")]
        public static void DeleteTriangleMeshVertices(MeshHandle pMeshHandle, int[] pVertexSelection)
            => pMeshHandle.DeleteVertices(pVertexSelection, 1);

        [Obsolete("use extension method")]
        public static unsafe void DeleteTriangleMeshArtifacts(MeshHandle pMeshHandle, Int32 pArtifactDefinition)
        {
            // On failure ThrowIfError throws before UpdateMemoryPressure runs, and the catch only
            // traces the exception.
            try
            {
                using (var t = new ScopeTracer())
                    DeleteTriangleMeshArtifacts((void*)pMeshHandle, pArtifactDefinition).ThrowIfError();
                pMeshHandle.UpdateMemoryPressure();
            }
            catch (Exception e)
            {
                e.TraceErrorException(false);
            }
        }

        [Obsolete("use extension method")]
        public static unsafe void DeleteTriangleMeshTriangles(MeshHandle pMeshHandle, int[] pTriangleSelection)
        {
            // The trace scope spans the whole DeleteComponents call, including pinning, the
            // memory-pressure update and the catch.
            using (var t = new ScopeTracer())
                DeleteComponents(pMeshHandle, pTriangleSelection, DeleteTriangleMeshTriangles);
        }

        /// <summary>
        /// Its signature matches DeleteTriangleMeshTriangles, so that extern can be passed as a
        /// method group.
        /// </summary>
        protected unsafe delegate Result DeleteFunction(void* pMeshHandle, UnmanagedArray_int pSelection);

        /// <summary>
        /// Shared body for selection-based deletion: pin, call, check, refresh. An exception from
        /// any step ends in the trace call.
        /// </summary>
        protected static unsafe void DeleteComponents(MeshHandle pMeshHandle, int[] pSelection, DeleteFunction pFunction)
        {
            try
            {
                fixed (int* pSelectionPtr = pSelection)
                    pFunction(pMeshHandle, pSelection.ToUnmanaged(pSelectionPtr, 1)).ThrowIfError();
                pMeshHandle.UpdateMemoryPressure();
            }
            catch (Exception e)
            {
                e.TraceErrorException(false);
            }
        }
    }
}
