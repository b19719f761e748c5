using System.Runtime.InteropServices;
using prirotra.DotNet;
     
namespace prirotra.Mesh.Sharp
{
    public static class Validation
    {
        // ReSharper disable InconsistentNaming
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result TriangleMeshIsManifoldWithBorder(void* in_meshptr, bool* out_result);
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result TriangleMeshIsManifold(void* in_meshptr, bool* out_result);
        // ReSharper restore InconsistentNaming
        
        /// <summary>
        /// Check if triangle mesh is manifold as defined by vertices on a border and the remaining mesh
        /// </summary>
        /// <returns>true if the mesh parts around border vertices are manifold, false otherwise</returns>
        public static unsafe bool TriangleMeshIsManifoldWithBorder(this MeshHandle mesh)
        {
            bool res;
            
            using (var __1 = new ScopeTracer(nameof(TriangleMeshIsManifoldWithBorder)))
            {
                // Native code writes the result through a pointer to this stack bool.
                TriangleMeshIsManifoldWithBorder((void*)mesh, &res).ThrowIfError();
            }
            
            mesh.UpdateMemoryPressure();
            
            return res;
        }
        
        /// <summary>
        /// Check if triangle mesh is manifold
        /// </summary>
        /// <returns>true if manifold, false otherwise</returns>
        public static unsafe bool TriangleMeshIsManifold(this MeshHandle mesh)
        {
            bool res;
            
            using (var __1 = new ScopeTracer(nameof(TriangleMeshIsManifold)))
            {
                // Native code writes the result through a pointer to this stack bool.
                TriangleMeshIsManifold((void*)mesh, &res).ThrowIfError();
            }
            
            // Validation may cache connectivity data on the mesh, so its memory estimate is
            // refreshed.
            mesh.UpdateMemoryPressure();
            
            return res;
        }
        
    }
}
