using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp.Dental
{
    /// <summary>
    /// Static wrappers for stump detection and stump creation.
    /// </summary>
    public static class Stumps
    {
        /// <summary>
        /// used for both detect_stump and fill_undercut
        /// </summary>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result DetectTriangleMeshStump(void* in_mesh,
            UnmanagedArray_int in_selection,
            UnmanagedArray_double in_params, // 	grow_by_step, start_kh, step_kh, end_kh, min_verts, max_verts, 
            UnmanagedArray_int* out_selection // 	stump_pairs
            );
        /// <summary>
        /// simplified API via named parameters - this is the API used to create saleable artifacts so everything is localised here
        /// </summary>
        public static double[] DetectParamsNamed(double dilate = 0.0, double startKh = -0.1, double stepKh = 0.005, double endKh = 0.1, double minVertsRatio = 0.03, double maxVertsRatio = 0.33, double radius = 5.0)
             => new double[] { dilate, startKh, stepKh, endKh, minVertsRatio, maxVertsRatio, radius };

        /// <summary>
        /// used for both detect_stump and fill_undercut as well as stump detection
        /// </summary>
        /// <param name="selection"> is read and write</param>
        public static unsafe int[] DetectTriangleMeshStump(MeshHandle mesh, int[] selection, double[] parameters)
        {
            UnmanagedArray_int retPtr;
            using (var t = new ScopeTracer())
            {
                fixed (int* selectionPtr = selection)
                fixed (double* parametersPtr = parameters)
                    DetectTriangleMeshStump(mesh, selection.ToUnmanaged(selectionPtr, 1), parameters.ToUnmanaged(parametersPtr, 1), &retPtr).ThrowIfError();
            }
            return retPtr.ToManaged(true);
        }

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result CreateStump(void* in_meshptr,
            UnmanagedArray_double in_params,
            void** out_analog
            );

        /// <summary>
        /// Returns a new mesh handle built by the native call. retPtr starts as null, so a call
        /// that sets nothing still yields a handle over null.
        /// </summary>
        public static unsafe MeshHandle CreateStump(MeshHandle mesh, double[] parameters)
        {
            void* retPtr = null;
            using (var t = new ScopeTracer())
                fixed (double* parametersPtr = parameters)
                    CreateStump(mesh, parameters.ToUnmanaged(parametersPtr, 1), &retPtr).ThrowIfError();
            return new MeshHandle(retPtr);
        }
    }

}
