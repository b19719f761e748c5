/*
 * Asks the native side for the mesh's self-intersecting triangles, returns their ids as a managed
 * int array and then refreshes the mesh's memory pressure.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp.Editing
{
    [Obsolete("use mesh (extension) methods")]
    public static class Intersections
    {
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result TriangleMeshGetSelfIntersections(void* in_meshptr, UnmanagedArray_int* out_triid);
        public static unsafe int[] TriangleMeshGetSelfIntersections(this MeshHandle mesh)
        {
            // Here t is the output array and s is the trace scope.
            UnmanagedArray_int t;
            using (var s = new ScopeTracer())
                TriangleMeshGetSelfIntersections(mesh, &t).ThrowIfError();
            mesh.UpdateMemoryPressure();
            return t.ToManaged(true);
        }
    }
}
