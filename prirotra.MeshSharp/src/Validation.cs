using System.Runtime.InteropServices;

namespace prirotra.Mesh.Sharp
{
    public static class Validation
    {
        /// <summary>
        /// Perform triangle mesh validation if every edge is shared by 1 or 2 triangles.
        /// </summary>
        [DllImport("at2meshdll.dll", EntryPoint = "?TriangleMeshIsManifoldWithBorder@at2mdll@@YA_NPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe bool TriangleMeshIsManifoldWithBorder(void* in_meshptr);

        public static unsafe bool TriangleMeshIsManifoldWithBorder(MeshHandle mesh)
        {
            var r = TriangleMeshIsManifoldWithBorder((void*)mesh);
            mesh.UpdateMemoryPressure();
            return r;
        }
    }
}
