/*
 * Wraps two native mesh-copy entry points, one for a whole mesh and one for a face selection. Each
 * managed overload passes the source mesh and the address of a local pointer, lets the native call
 * write the new mesh pointer there, and wraps that pointer in a new MeshHandle. The face-selection
 * overload pins the caller's index array only while the native call runs.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp.Editing
{
    [Obsolete("use mesh (extension) methods")]
    public static class Copy
    {
        [DllImport("at2meshdll.dll", EntryPoint = "?CopyTriangleMesh@at2mdll@@YAXPEAXPEAPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void CopyTriangleMesh(void* in_meshptr, void** out_meshptr);
        [DllImport("at2meshdll.dll", EntryPoint = "?CreateTriangleMeshFromFaceSelection@at2mdll@@YAXPEAXU?$Array@H@1@PEAPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void CreateTriangleMeshFromFaceSelection(
            void* in_meshptr,
            Array_int in_faceselection,
            void** out_meshptr);

        public static unsafe MeshHandle CopyTriangleMesh(MeshHandle mesh)
        {
            void* meshp;
            // meshp is written by the native call through its address, so it needs no initial
            // value before this line.
            CopyTriangleMesh(mesh, &meshp);
            return new(meshp);
        }
        public static unsafe MeshHandle CreateTriangleMeshFromFaceSelection(MeshHandle mesh, int[] faceSelection)
        {
            void* meshp = null;
            // The selection stays pinned only inside this block, so its address in Array_int is
            // valid just for this one call; it is wrapped with one component per item.
            fixed (int* p = faceSelection)
            {
                CreateTriangleMeshFromFaceSelection(
                    mesh,
                    new Array_int(p, faceSelection.Length, 1),
                    &meshp);
            }
            return new(meshp);
        }
    }
}
