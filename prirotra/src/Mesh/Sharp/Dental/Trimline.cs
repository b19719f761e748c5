/*
 * Wraps the native ComputeTrimline call. The mesh, a teeth selection and key point indices go in
 * together with smoothing and expansion, and a flat double array of positions comes back through
 * ToManaged(true).
 */
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp.Dental
{
    public class Trimline
    {
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result ComputeTrimline(void* in_mesh, UnmanagedArray_int in_teeth_selection, UnmanagedArray_int in_keypoints, UnmanagedArray_double in_params, UnmanagedArray_double* out_pos);
        public static unsafe double[] ComputeTrimline(MeshHandle mesh, int[] teethSelection, int[] keyPoints, double smoothing, double expansion)
        {
            // The native side reads these by position: index 0 is smoothing and index 1 is
            // expansion.
            var managedParams = new double[] { smoothing, expansion };

            UnmanagedArray_double pathPtr;
            using (var t = new ScopeTracer())
                fixed (int* teethPtr = teethSelection)
                fixed (int* keysltr = keyPoints)
                fixed (double* managedylosel = managedParams)
                    ComputeTrimline(
                        mesh,
                        teethSelection.ToUnmanaged(teethPtr, 1),
                        keyPoints.ToUnmanaged(keysltr, 1),
                        managedParams.ToUnmanaged(managedylosel, 1),
                        &pathPtr
                    ).ThrowIfError();
            return pathPtr.ToManaged(true);

        }
    }
}
