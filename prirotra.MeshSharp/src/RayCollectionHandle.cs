/*
 * Owns a native ray collection and creates one as a grid of rays. CreateAsGrid flattens origin and
 * two edge vectors into one float array, and the ray direction into another. It pins both arrays
 * and lets the native call write the new collection pointer. The constructor registers
 * DeleteRayCollection with HandleBase, which releases the collection through that callback.
 */
using System;
using System.Numerics;
using System.Drawing;
using System.Runtime.InteropServices;
using prirotra.DotNet;
using static prirotra.DotNet.VectorExtensions;
using System.Linq;

namespace prirotra.Mesh.Sharp
{
    public class RayCollectionHandle : HandleBase
    {
        [DllImport("at2meshdll.dll", EntryPoint = "?CreateRayCollectionAsGrid@at2mdll@@YAXU?$Array@M@1@0HHPEAPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void CreateRayCollectionAsGrid(
            Array_float in_grid_params,
            Array_float in_ray_dir,
            int in_u_resolution,
            int in_v_resolution,
            void* out_rays);

        [DllImport("at2meshdll.dll", EntryPoint = "?DeleteRayCollection@at2mdll@@YAXPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void DeleteRayCollection(void* handle);

        /// <summary>
        /// Create ray collection around a parallelogram.
        /// </summary>
        public static unsafe RayCollectionHandle CreateAsGrid(
            Vector3 origin,
            Vector3 dirU, Vector3 dirV,
            Vector3 rayDir,
            Size resolution)
        {
            // The order is fixed as origin, dirU, dirV, giving three vectors of three components
            // each, which matches the width 3 passed to the native call.
            var grid_params = new Vector3[] { origin, dirU, dirV }.Flatten().ToArray();
            var ray_dir = rayDir.Flatten().ToArray();

            void* p;
            fixed (float
                *pGridParams = grid_params,
                pRayDir = ray_dir)
            {
                // The pointers inside both Array_float values are valid only until this fixed
                // block ends, so the native call must use them right away.
                CreateRayCollectionAsGrid(
                    new(pGridParams, grid_params.Length, 3),
                    new(pRayDir, ray_dir.Length, 3),
                    resolution.Width, resolution.Height,
                    &p);
            }
            return new(p);
        }

        public unsafe RayCollectionHandle(void* p)
            : base(p, t => DeleteRayCollection(((IntPtr)t).ToPointer()))
        {
        }
    }
}
