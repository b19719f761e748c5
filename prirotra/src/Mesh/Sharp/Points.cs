/*
 * Orders a 2D point cloud by a native greedy traversal from a start point and returns the visiting
 * order as indices.
 */
using prirotra.DotNet;
using System.Buffers;
using System.Runtime.InteropServices;

namespace prirotra.Mesh.Sharp
{
    public static class Points
    {
        // ReSharper disable InconsistentNaming
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result PointCloudTraverseShortestGreedy(UnmanagedArray_double in_points, UnmanagedArray_double in_startpoint, UnmanagedArray_int* out_ids);
        // ReSharper restore InconsistentNaming
        
        public static unsafe int[] TraverseShortestGreedy2D(double[] points, double[] startPoint)
        {
            UnmanagedArray_int path;
            // Both arrays are pinned in one fixed statement and viewed with dimension 2, so points
            // holds interleaved x,y pairs; for example, three points take six doubles.
            fixed (double* npPtr = points, stPtr = startPoint)
            {
                using (var __1 = new ScopeTracer(nameof(PointCloudTraverseShortestGreedy)))
                {
                    PointCloudTraverseShortestGreedy(
                        ArrayExtensions.ToUnmanaged(points, npPtr, 2), 
                        ArrayExtensions.ToUnmanaged(startPoint, stPtr, 2), 
                        &path).ThrowIfError();
                }
            }
            // The native output array is converted to int[] and disposed here.
            return path.ToManaged(dispose: true);
        }
    }
}
