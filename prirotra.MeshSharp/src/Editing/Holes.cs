/*
 * Finds, converts and fills holes in a mesh through native calls. TriangleMeshDetectHoles receives
 * two native output arrays, hole sizes and hole indices, and builds Component objects from them. A
 * Component can then be handed to RepairTriangleMeshFillHole, which passes its Indices as the
 * selection to fill. TriangleMeshHalfHoleToFullHole sends positions three floats per item and
 * returns native triangle ids as a managed array.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp.Editing
{
    [Obsolete("use mesh (extension) methods")]
    public class Holes
    {
        [DllImport("at2meshdll.dll", EntryPoint = "?TriangleMeshHalfHoleToFullHole@at2mdll@@YAXPEAXU?$Array@M@1@PEAU?$OutputArray@H@1@@Z", CallingConvention = CallingConvention.Cdecl)] 
        public static extern unsafe void TriangleMeshHalfHoleToFullHole(
            void* in_meshptr, 
            Array_float in_positions, 
            Array_int* out_triid);

        [DllImport("at2meshdll.dll", EntryPoint = "?TriangleMeshDetectHoles@at2mdll@@YAXPEAXPEAU?$OutputArray@H@1@1@Z", CallingConvention = CallingConvention.Cdecl)] 
        public static extern unsafe void TriangleMeshDetectHoles(
            void* pMesh, 
            Array_int* pOutHoleSizes, 
            Array_int* pOutHoleIndices);

        [DllImport("at2meshdll.dll", EntryPoint = "?RepairTriangleMeshFillHole@at2mdll@@YAXPEAXU?$Array@H@1@@Z", CallingConvention = CallingConvention.Cdecl)] 
        public static extern unsafe void RepairTriangleMeshFillHole(void* pMeshHandle, Array_int pSelection);

        public static unsafe int[] TriangleMeshHalfHoleToFullHole(MeshHandle mesh, float[] positions)
        {
            // triid is filled by the native call and converted only after the pin on positions has
            // ended and memory pressure is updated.
            Array_int triid;
            fixed (float* p = positions)
            {
                TriangleMeshHalfHoleToFullHole(
                    mesh,
                    new Array_float(p, positions.Length, 3),
                    &triid);
            }
            mesh.UpdateMemoryPressure();
            return triid.ToSafeAndDispose();
        }

        public static unsafe Component[] TriangleMeshDetectHoles(MeshHandle mesh)
        {
            // Starts as an empty array, so a caught exception still returns a non-null result to
            // the caller.
            var hs = new Component[0];
            try
            {
                Array_int holesizes, holeidxs;
                TriangleMeshDetectHoles(mesh, &holesizes, &holeidxs);
                mesh.UpdateMemoryPressure();
                // Both native outputs are disposed only after the Component array has been built
                // from them.
                hs = Component.FromIndicesAndSizes(holeidxs, holesizes);
                holesizes.Dispose();
                holeidxs.Dispose();
            }
            catch ( Exception e )
            {
                prirotra.DotNet.ErrorHandling.DealMessageError(e);
            }
            return hs;
        }

        /// <summary>
        /// Unlike hole detection, this method has no try/catch, so exceptions from the native call
        /// reach the caller.
        /// </summary>
        public static unsafe void RepairTriangleMeshFillHole(MeshHandle pMeshHandle, int[] pVertexSelection)
        {
            fixed (int* pVertices = pVertexSelection)
            {
                RepairTriangleMeshFillHole(
                    pMeshHandle,
                    new Array_int(pVertices, pVertexSelection.Length, 1));
                pMeshHandle.UpdateMemoryPressure();
            }
        }
        /// <summary>
        /// Forwards the hole's index list, so a Component from TriangleMeshDetectHoles can be
        /// filled directly.
        /// </summary>
        public static void RepairTriangleMeshFillHole(MeshHandle pMeshHandle, Component pHole)
            => RepairTriangleMeshFillHole(pMeshHandle, pHole.Indices);
    }
}
