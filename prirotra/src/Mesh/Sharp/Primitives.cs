/*
 * Builds a cylinder triangle mesh natively from subdivision counts, a radius and cap flags, and
 * wraps the result in a MeshHandle.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;
     
namespace prirotra.Mesh.Sharp
{
    public static class Primitives
    {
        // ReSharper disable InconsistentNaming
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result CreateTriangleMeshCylinder(Int32 in_circle_subdiv, Int32 in_vertical_subdiv, Double in_radius, Boolean in_close_top, Boolean in_close_bottom, void* out_mesh);
        // ReSharper restore InconsistentNaming
        
        public static unsafe MeshHandle CreateTriangleMeshCylinder(int circleSubdiv, int verticalSubdiv, double radius, bool closeTop, bool closeBottom)
        {
            void* res;
            using (var __1 = new ScopeTracer(nameof(CreateTriangleMeshCylinder)))
            {
                // The address of res is passed as the output slot, and res holds the new mesh
                // pointer only after the call returns without error.
                CreateTriangleMeshCylinder(circleSubdiv, verticalSubdiv, radius, closeTop, closeBottom, &res).ThrowIfError();
            }
            return new MeshHandle(res);
        }
    }
}
