/*
 * Changes an existing mesh in place through a native call from an expansion and a scaling value,
 * then refreshes the handle's memory estimate.
 */
using System.Runtime.InteropServices;
using prirotra.DotNet;
     
namespace prirotra.Mesh.Sharp.Dental
{
    public static class Implants
    {
        // ReSharper disable InconsistentNaming
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result ExtrudeModellanalog(void* in_meshptr, double in_expansion, double in_scaling);
        // ReSharper restore InconsistentNaming

        public static unsafe void ExtrudeModellanalog(MeshHandle mesh, double expansion, double scaling)
        {
            using (var __1 = new ScopeTracer(nameof(ExtrudeModellanalog)))
            {
                ExtrudeModellanalog((void*)mesh, expansion, scaling).ThrowIfError();
            }
            // This is skipped when the call throws, because the in-place change can alter the
            // mesh's unmanaged size.
            mesh.UpdateMemoryPressure();
        }
    }
}
