/*
 * Removes vertices, triangles or artifacts from a mesh in place through native calls. Vertex and
 * triangle deletion share DeleteComponents, which pins the index selection and hands it to
 * whichever native function the DeleteFunction delegate points at. Artifact deletion passes a
 * single integer instead. All three public methods catch any exception and pass it to
 * ErrorHandling.DealMessageError rather than rethrowing, so callers get no exception back.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp.Editing
{
    [Obsolete("use mesh (extension) methods")]
    public class Delete
    {
        /// <summary>
        /// Matches both the vertex and the triangle extern signatures, so either can be passed to
        /// DeleteComponents as a method group.
        /// </summary>
        protected unsafe delegate void DeleteFunction(void* pMeshHandle, Array_int pSelection);

        [DllImport("at2meshdll.dll", EntryPoint = "?DeleteTriangleMeshVertices@at2mdll@@YAXPEAXU?$Array@H@1@@Z", CallingConvention = CallingConvention.Cdecl)] 
        public static extern unsafe void DeleteTriangleMeshVertices(void* pMeshHandle, Array_int pSelection);
        [DllImport("at2meshdll.dll", EntryPoint = "?DeleteTriangleMeshTriangles@at2mdll@@YAXPEAXU?$Array@H@1@@Z", CallingConvention = CallingConvention.Cdecl)] 
        public static extern unsafe void DeleteTriangleMeshTriangles(void* pMeshHandle, Array_int pSelection);
        [DllImport("at2meshdll.dll", EntryPoint = "?DeleteTriangleMeshArtifacts@at2mdll@@YAXPEAXH@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void DeleteTriangleMeshArtifacts(void* pMeshHandle, int pArtifactDefinition);

        /// <summary>
        /// Memory pressure is updated only when the native call returns without throwing, because
        /// the update follows the call inside the try.
        /// </summary>
        public static unsafe void DeleteTriangleMeshArtifacts(MeshHandle pMeshHandle, int pArtifactDefinition)
        {
            try
            {
                DeleteTriangleMeshArtifacts(pMeshHandle, pArtifactDefinition);
                pMeshHandle.UpdateMemoryPressure();
            }
            catch (Exception e)
            {
                ErrorHandling.DealMessageError(e);
            }
        }
        public static unsafe void DeleteTriangleMeshVertices(MeshHandle pMeshHandle, int[] pVertexSelection)
        {
            DeleteComponents(pMeshHandle, pVertexSelection, DeleteTriangleMeshVertices);
        }
        public static unsafe void DeleteTriangleMeshTriangles(MeshHandle pMeshHandle, int[] pTriangleSelection)
        {
            DeleteComponents(pMeshHandle, pTriangleSelection, DeleteTriangleMeshTriangles);
        }
        /// <summary>
        /// Pins the selection, wraps it as one int per item and calls pFunction. If the native call
        /// throws, UpdateMemoryPressure is skipped and the exception goes to DealMessageError.
        /// </summary>
        protected static unsafe void DeleteComponents(MeshHandle pMeshHandle, int[] pSelection, DeleteFunction pFunction)
        {
            fixed (int* pVertices = pSelection)
            {
                try
                {
                    pFunction(pMeshHandle, new Array_int(pVertices, pSelection.Length, 1));
                    pMeshHandle.UpdateMemoryPressure();
                }
                catch (Exception e)
                {
                    ErrorHandling.DealMessageError(e);
                }
            }
        }
    }
}
