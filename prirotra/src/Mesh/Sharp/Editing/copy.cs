/*
 * Builds new meshes from existing ones. CopyTriangleMesh forwards to MeshHandle.Copy.
 * CreateTriangleMeshFromFaceSelection pins the face index array, calls the native function and
 * wraps the returned pointer in a new MeshHandle.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp.Editing
{
    public static class Copy
    {
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result CreateTriangleMeshFromFaceSelection(void* in_meshptr, UnmanagedArray_int in_faceselection, void** out_meshptr);

        [Obsolete("use member method")]
        public static MeshHandle CopyTriangleMesh(MeshHandle mesh) => mesh.Copy();

        [Obsolete("use member method")]
        public static unsafe MeshHandle CreateTriangleMeshFromFaceSelection(this MeshHandle mesh, int[] faceSelection)
        {
            void* retPtr = null;
            using (var t = new ScopeTracer())
                fixed (int* faceSelectionPtr = faceSelection)
                    CreateTriangleMeshFromFaceSelection(mesh, faceSelection.ToUnmanaged(faceSelectionPtr, 1), &retPtr).ThrowIfError();
            // Reached only if ThrowIfError did not throw, so retPtr holds the pointer the native
            // call wrote.
            return new MeshHandle(retPtr);
        }
    }
}
