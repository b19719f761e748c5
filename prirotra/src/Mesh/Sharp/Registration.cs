/*
 * Computes rigid registrations through native code: a pose from three point pairs, a 4x4 matrix
 * from three point pairs, and a 4x4 matrix refined by surface ICP between two meshes. Each method
 * pins a managed result array, hands the native side a view over it by pointer, and returns that
 * managed array afterwards. The two point methods trace errors and return null, while the ICP
 * method lets exceptions propagate.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;
     
namespace prirotra.Mesh.Sharp
{
    public class Registration
    {
        // ReSharper disable InconsistentNaming
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result GetThreePointPose(UnmanagedArray_double in_origin, UnmanagedArray_double in_target, UnmanagedArray_double* out_pose);
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result GetThreePointTransformation(UnmanagedArray_double pFromPoints, UnmanagedArray_double pToPoints, UnmanagedArray_double* pOutMatrix);
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result GetSurfaceICPTransformation(void* in_origin, void* in_target, UnmanagedArray_double in_matrix, double in_corres_dist, Int32 in_iterations, double in_pointcloud_resolution, UnmanagedArray_double* out_matrix);
        // ReSharper restore InconsistentNaming
        
        public static unsafe double[] GetThreePointPose(double[] origin, double[] target)
        {
            try
            {
                // Seven doubles, which are viewed below as seven items of dimension 1.
                var result = new double[7];
                fixed(double* resultPtr = result, originPtr = origin, targetPtr = target)
                {
                    var resultUnmanaged = new UnmanagedArray_double(resultPtr, result.Length, 1);
                    using (var __1 = new ScopeTracer(nameof(GetThreePointPose)))
                    {
                        // Origin and target are read as interleaved x,y,z triples. resultUnmanaged
                        // must stay inside the fixed block because it points into the pinned
                        // result.
                        GetThreePointPose(origin.ToUnmanaged(originPtr, 3), target.ToUnmanaged(targetPtr, 3), &resultUnmanaged).ThrowIfError();
                    }   
                }
                return result;
            }
            catch (Exception e) { e.TraceErrorException(); }
            // This line is reached only after an exception was traced, so callers must check for
            // null.
            return null;
        }
        
        public static unsafe double[] GetThreePointTransformation(double[] pFromPoints, double[] pToPoints)
        {
            // The array is created before the try, but on failure null is returned after the
            // error has been traced.
            var result = new double [16];
            try
            {
                fixed(double* resultPtr = result, fromPtr = pFromPoints, toPtr = pToPoints)
                {
                    // Dividing 16 by 4 gives four items of dimension 4, a 4x4 view over the same
                    // pinned array.
                    var resultUnmanaged = new UnmanagedArray_double(resultPtr, result.Length / 4, 4);
                    using (var __1 = new ScopeTracer(nameof(GetThreePointTransformation)))
                    {
                        GetThreePointTransformation(pFromPoints.ToUnmanaged(fromPtr, 3), pToPoints.ToUnmanaged(toPtr, 3), &resultUnmanaged).ThrowIfError();
                    }
                }
            }
            catch (Exception e) { e.TraceErrorException(); return null; }
            return result;
        }

        public static unsafe double[] GetSurfaceICPTransformation(
            MeshHandle pFromMeshHandle, 
            MeshHandle pToMeshHandle, 
            double[] pInitialGuessMatrix, 
            double correspondenceDist, 
            int iterations, 
            double pointcloudResolution = 0.0
        )
        {
            // There is no try here, so a native error propagates as an exception instead of
            // producing a null result.
            var result = new double[16];
            fixed (double* resultPtr = result, guessPtr = pInitialGuessMatrix)
            {
                var unmanaged_result = new UnmanagedArray_double(
                    resultPtr, 
                    4, 
                    4);
                
                using (var __1 = new ScopeTracer(nameof(GetSurfaceICPTransformation)))
                {
                    // The initial guess is viewed with dimension 4, matching the 4x4 layout of the
                    // result.
                    GetSurfaceICPTransformation(
                        (void*)pFromMeshHandle,
                        (void*)pToMeshHandle,
                        pInitialGuessMatrix.ToUnmanaged(guessPtr, 4),
                        correspondenceDist,
                        iterations,
                        pointcloudResolution,
                        &unmanaged_result
                    ).ThrowIfError();
                }
            }
            
            // Both meshes get their memory estimate refreshed, but only if the call did not throw.
            pFromMeshHandle.UpdateMemoryPressure();
            pToMeshHandle.UpdateMemoryPressure();
            return result;
        }
    }
}
