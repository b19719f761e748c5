using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp.Editing
{
    /// <summary>
    /// Cut calls that delete faces along a path and return the affected face indices.
    /// </summary>
    public static class Cut
    {
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result TriangleMeshCutAlongPathWithGraph(
            void* in_mesh,
            void* in_graph,
            UnmanagedArray_int in_path,
            UnmanagedArray_int* out_path);

        /// <summary>
        /// deletes faces from a mesh at a path in a prefilled graph which is the input to the path search
        /// </summary>
        public static unsafe int[] TriangleMeshCutAlongPath(this MeshHandle mesh, GraphHandle graph, int[] pathInGraph)
        {
            UnmanagedArray_int managedPathnArray;
            // The tracer is named after the native entry point because this overload's managed
            // name differs from it.
            using (var t = new ScopeTracer("TriangleMeshCutAlongPathWithGraph"))
                fixed (int* pathInGraphPtr = pathInGraph)
                    TriangleMeshCutAlongPathWithGraph(mesh, graph,
                        pathInGraph.ToUnmanaged(pathInGraphPtr, 1),
                        &managedPathnArray).ThrowIfError();
            mesh.UpdateMemoryPressure();

            return managedPathnArray.ToManaged(true);
        }
        
        /// <summary>
        /// returns faces which have been cut out
        /// </summary>
        /// <param name="pVertices">curve passing through surface</param>
        /// <param name="pNormal">normals at every point of curve</param>
        /// <returns>faces which have been cut down</returns>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result TriangleMeshCutAlongPath(void* in_mesh, UnmanagedArray_double in_keypoints, UnmanagedArray_double in_normals, UnmanagedArray_int* out_path);

        /// <summary>
        /// returns faces which have been cut out
        /// </summary>
        /// <param name="pVertices">curve passing through surface</param>
        /// <param name="pNormal">normals at every point of curve</param>
        /// <returns>faces which have been cut down</returns>
        public static unsafe int[] TriangleMeshCutAlongPath(MeshHandle mesh, double[] pVertices, double[] pNormal)
        {
            UnmanagedArray_int managedPathnArray;
            using (var t = new ScopeTracer())
                fixed (double* pVerticesPtr = pVertices)
                fixed (double* pNormalPtr = pNormal)
                    TriangleMeshCutAlongPath(mesh,
                        pVertices.ToUnmanaged(pVerticesPtr, 3),
                        pNormal.ToUnmanaged(pNormalPtr, 3),
                        &managedPathnArray).ThrowIfError();
            mesh.UpdateMemoryPressure();

            return managedPathnArray.ToManaged(true);
        }
    }
}
