/*
 * Builds a gingiva stamp mesh from an existing mesh with one native call. Four doubles are packed
 * into a pinned array and passed with the mesh pointer, and the returned pointer is wrapped as a
 * new MeshHandle.
 */
using System.Runtime.InteropServices;
using prirotra.DotNet;
     
namespace prirotra.Mesh.Sharp.Dental
{
    public static class Gingivas
    {
        // ReSharper disable InconsistentNaming
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result CreateGingivaStamp(void* in_meshptr, UnmanagedArray_double in_params, void** out_analog);
        // ReSharper restore InconsistentNaming

        public static unsafe MeshHandle CreateGingivaStamp(MeshHandle mesh, double stempelHhe, double distanzStempelZurSeite, double distanzStempelZumBoden, double faktorDerRichtung = 0.5)
        {
            // The native side receives these values in this fixed order, so reordering the array
            // changes which value it reads as which.
            var param = new [] { stempelHhe, distanzStempelZurSeite, distanzStempelZumBoden, faktorDerRichtung };
            
            void* ptr;
            
            using (var __1 = new ScopeTracer(nameof(CreateGingivaStamp)))
            fixed (double* paramPtr = param)
            {
                CreateGingivaStamp((void*)mesh, param.ToUnmanaged(paramPtr), (void**)&ptr).ThrowIfError();
            }
            
            return new MeshHandle(ptr);
        }
    }
}
