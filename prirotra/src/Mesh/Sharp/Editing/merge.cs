/*
 * Wraps native cleanup calls that work on a mesh in place: removing degenerate triangles, exact
 * duplicate vertices, vertices within an epsilon of each other, and duplicate triangles. Each
 * wrapper casts the MeshHandle to void*, runs the call inside a ScopeTracer, throws on a non-OK
 * Result and then refreshes memory pressure. Only the two vertex methods are extension methods.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp.Editing
{
    //####Merge
    [Obsolete("use mesh (extension) methods")]
    public static class Merge
    {
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result DeleteTriangleMeshDegenerateTriangles(void* in_meshptr);
        public static unsafe void DeleteTriangleMeshDegenerateTriangles(MeshHandle mesh)
        {
            using (var t = new ScopeTracer())
                DeleteTriangleMeshDegenerateTriangles((void*)mesh).ThrowIfError();
            mesh.UpdateMemoryPressure();
        }


        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result DeleteTriangleMeshExactDuplicateVertices(void* in_meshptr);
        public static unsafe void DeleteTriangleMeshExactDuplicateVertices(this MeshHandle mesh)
        {
            using (var t = new ScopeTracer())
                DeleteTriangleMeshExactDuplicateVertices((void*)mesh).ThrowIfError();
            mesh.UpdateMemoryPressure();
        }



        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result DeleteTriangleMeshEpsilonDuplicateVertices(void* in_meshptr, Double in_epsilon);

        /// <summary>
        /// eps defaults to 0.00001 and is forwarded unchanged; its sign is not checked.
        /// </summary>
        public static unsafe void DeleteTriangleMeshEpsilonDuplicateVertices(this MeshHandle mesh, Double eps = 0.00001)
        {
            using (var t = new ScopeTracer())
                DeleteTriangleMeshEpsilonDuplicateVertices((void*)mesh, eps).ThrowIfError();
            mesh.UpdateMemoryPressure();
        }




        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result DeleteTriangleMeshDuplicateTriangles(void* in_meshptr);
        public static unsafe void DeleteTriangleMeshDuplicateTriangles(MeshHandle p)
        {
            using (var t = new ScopeTracer())
                DeleteTriangleMeshDuplicateTriangles((void*)p).ThrowIfError();
            p.UpdateMemoryPressure();
        }
    }
}
