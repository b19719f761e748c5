using System;
using System.Numerics;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp
{
    public class Registration
    {
        [DllImport("at2meshdll.dll", EntryPoint = "?GetThreePointPose@at2mdll@@YAXU?$Array@M@1@0PEAU21@@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void GetThreePointPose(
            Array_float in_origin,
            Array_float in_target,
            Array_float* out_pose);

        [DllImport("at2meshdll.dll", EntryPoint = "?GetThreePointTransformation@at2mdll@@YAXU?$Array@M@1@0PEAU21@@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void GetThreePointTransformation(Array_float pFromPoints, Array_float pToPoints, Array_float* pOutMatrix);

        [DllImport("at2meshdll.dll", EntryPoint = "?GetSurfaceICPTransformation@at2mdll@@YAXPEAX0U?$Array@M@1@MHMPEAU21@@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void GetSurfaceICPTransformation(void* in_origin, void* in_target, Array_float in_matrix,
            float in_corres_dist, int in_iterations, float in_pointcloud_resolution, Array_float* out_matrix);

        /// <summary>
        /// Calculates how to move a plane, defined by three points origin, to the plane defined by the three moved points.
        /// </summary>
        /// <returns>
        /// 7 element array encoding position + orientation quaternion.
        /// </returns>
        public static unsafe float[] GetThreePointPose(float[] origin, float[] target)
        {
            try
            {
                var o = new float[7];
                fixed (float* pOrigin = origin, pTarget = target, pO = o)
                {
                    var O = new Array_float(pO, o.Length, 1);
                    GetThreePointPose(
                        new Array_float(pOrigin, origin.Length, 3),
                        new Array_float(pTarget, target.Length, 3),
                        &O);
                    return o;
                }
            }
            catch (Exception e)
            {
                ErrorHandling.DealMessageError(e);
            }
            return null;
        }

        public static unsafe float[] GetThreePointTransformation(float[] pFromPoints, float[] pToPoints)
        {
            var m = new float[16];
            try
            {
                fixed (float* p = m)
                {
                    var M = new Array_float(p, m.Length, 4);
                    fixed (float* pFrom = pFromPoints)
                    fixed (float* pTo = pToPoints)
                    {
                        GetThreePointTransformation(
                            new Array_float(pFrom, pFromPoints.Length, 3),
                            new Array_float(pTo, pToPoints.Length, 3),
                            &M);
                    }
                }
            }
            catch (Exception e)
            { ErrorHandling.DealMessageError(e); return null; }
            return m;
        }

        /// <summary>
        /// This gets a 4x4 column major transformation matrix to match the geometries using ICP.
        /// </summary>
        /// <param name="pFromMeshHandle">This mesh gets transformed.</param>
        /// <param name="pToMeshHandle">Match this mesh.</param>
        /// <param name="pInitialGuessMatrix">Starting point for the ICP algorithm.</param>
        /// <param name="correspondenceDist">This distance is used to test if a correspondence is a valid one.</param>
        /// <param name="iterations">Number of iterations.</param>
        /// <param name="pointcloudResolution">Specify it to recalculate the pointCloud each iteration.</param>
        public static unsafe float[] GetSurfaceICPTransformation(MeshHandle pFromMeshHandle, MeshHandle pToMeshHandle, float[] pInitialGuessMatrix,
            float correspondenceDist, int iterations, float pointcloudResolution = 0)
        {
            var m = new float[16];
            fixed (float* pM = m)
            {
                var M = new Array_float(pM, m.Length, 4);
                fixed (float* pInitialGuess = pInitialGuessMatrix)
                {
                    GetSurfaceICPTransformation(
                        pFromMeshHandle,
                        pToMeshHandle,
                        new Array_float(pInitialGuess, pInitialGuessMatrix.Length, 4),
                        correspondenceDist,
                        iterations,
                        pointcloudResolution,
                        &M);
                    pFromMeshHandle.UpdateMemoryPressure();
                    pToMeshHandle.UpdateMemoryPressure();
                }
            }
            return m;
        }

    }
}
