/*
 * Asks the native library for the self-intersecting triangles of a mesh and returns their ids as a
 * managed int array. Memory pressure is refreshed after the call, and the native output is
 * converted with ToSafeAndDispose.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp.Editing
{
    [Obsolete("use mesh (extension) methods")]
    public static class Intersections
    {
        [DllImport("at2meshdll.dll", EntryPoint = "?TriangleMeshGetSelfIntersections@at2mdll@@YAXPEAXPEAU?$OutputArray@H@1@@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void TriangleMeshGetSelfIntersections(void* in_meshptr, Array_int* out_triid);

        public static unsafe int[] TriangleMeshGetSelfIntersections(MeshHandle mesh)
        {
            Array_int triid;
            TriangleMeshGetSelfIntersections(mesh, &triid);
            mesh.UpdateMemoryPressure();
            return triid.ToSafeAndDispose();
        }
    }
}
