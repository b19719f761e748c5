/*
 * Builds a cylinder mesh in native code and wraps the native pointer, written through &p, in a new
 * MeshHandle. The inputs are circle and vertical subdivision counts, a radius, and flags for
 * closing the top and bottom.
 */
using System.Runtime.InteropServices;

namespace prirotra.Mesh.Sharp
{
    public static class Primitives
    {
        [DllImport("at2meshdll.dll", EntryPoint = "?CreateTriangleMeshCylinder@at2mdll@@YAXHHM_N0PEAPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void CreateTriangleMeshCylinder(
            int in_circle_subdiv,
            int in_vertical_subdiv,
            float in_radius, 
            bool in_close_top,
            bool in_close_bottom,
            void* out_mesh);

        public static unsafe MeshHandle CreateTriangleMeshCylinder(
            int circleSubdiv,
            int verticalSubdiv,
            float radius,
            bool closeTop,
            bool closeBottom)
        {
            void* p;
            CreateTriangleMeshCylinder(circleSubdiv, verticalSubdiv, radius, closeTop, closeBottom, &p);
            return new(p);
        }
    }
}
