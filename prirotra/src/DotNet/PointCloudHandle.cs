using prirotra.Mesh.Sharp;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace prirotra.DotNet
{
    public class PointCloudHandle : UnmanagedGeometryHandleBase<PointCloudHandle>
    {
        /// <summary>
        /// writes point cloud into pcd format in memory
        /// </summary>
        /// <param name="in_cloudptr">cloud</param>
        /// <param name="in_apply_pcd_transformation">if false data is ros->pcd coords, if true data is pcd->ros</param>
        /// <param name="out_buffer">buffer holding the file content</param>
        /// <returns>status</returns>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe Result StorePointCloudToPcdInMemory(
            IntPtr in_cloudptr,
            bool in_apply_pcd_transformation,
            UnmanagedBuffer* out_buffer);

        /// <summary>
        /// deletes all points of point cloud which are epsilon near other points
        /// </summary>
        /// <param name="in_cloud"></param>
        /// <param name="in_epsilon"></param>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Result DeletePointCloudEpsilonDuplicatePoints(
            IntPtr in_cloud,
            double in_epsilon);

        /// <summary>
        /// Set point colors if available. May create colors.
        /// colors must be a pointer to an array with same number of items as points
        /// </summary>
        /// <param name="cloud">cloud</param>
        /// <param name="colors">colors</param>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Result WritePointCloudPointColors(
            IntPtr cloud,
            UnmanagedArray_double colors);

        /// <summary>
        /// writes array to point cloud point group id
        /// </summary>
        /// <param name="in_cloud">cloud</param>
        /// <param name="in_ids">ptr to array with length distance available point count</param>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Result WritePointCloudPointGroupId(
          IntPtr in_cloud,
          UnmanagedArray_int in_ids);

        /// <summary>
        /// get point colors, pointer to linear array with [r,g,b] per point, can be null.
        /// </summary>
        /// <param name="in_cloud"></param>
        /// <param name="out_col"></param>
        /// <returns></returns>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static unsafe extern Result ReadPointCloudPointColors(
            IntPtr in_cloud,
            UnmanagedArray_double* out_col);

        /// <summary>
        /// computes point cloud point normals with a scan path. creates point normals if needed.
        /// the path is in the same coordinate system as the cloud and describes the movement taken
        /// by the camera when scanning
        /// </summary>
        /// <param name="in_cloud"></param>
        /// <param name="in_path">path points</param>
        /// <param name="in_radius">normal estimation radius</param>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Result ComputePointCloudNormalsWithPath(
            IntPtr in_cloud,
            UnmanagedArray_double in_path,
            double in_radius);

        /// <summary>
        /// computes point cloud normals
        /// </summary>
        /// <param name="in_cloud">cloud</param>
        /// <param name="in_cam_pos">camera position array of 3 doubles</param>
        /// <param name="in_radius">normal estimation radius</param>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Result ComputePointCloudNormals(
            IntPtr in_cloud,
            UnmanagedArray_double in_cam_pos,
            double in_radius);

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result MergePointsAndComputeNormals(
            IntPtr* in_clouds,
            int in_num_clouds,
            UnmanagedArray_double in_transforms,
            double in_radius,
            IntPtr* out_cloudptr);

        /// <summary>
        /// clips all vertices that are not inside box [ [min_x, max_x] [min_y, max_y] [min_z, max_z] ]
        /// </summary>
        /// <param name="in_cloud"></param>
        /// <param name="in_box"></param>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Result PointCloudClipToBoundingBox(
            IntPtr in_cloud,
            UnmanagedArray_double in_box);

        /// <summary>
        /// creates mesh from point cloud
        /// </summary>
        /// <param name="in_cloud">pointcloud</param>
        /// <param name="in_cellsize">mesh cell size</param>
        /// <param name="out_mesh">pointer to mesh</param>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result PointCloudToMesh(
            IntPtr in_cloud,
            double in_cellsize,
            IntPtr* out_mesh);

        /// <summary>
        /// Appends clouds, in_cloud is modified
        /// </summary>
        /// <param name="in_cloud"></param>
        /// <param name="in_appendix"></param>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Result AppendPointCloud(
            IntPtr in_cloud,
            IntPtr in_appendix);

        /// <summary>
        /// transforms a point cloud vertices AND normals as if transformed with column vector and 
        /// matrix position accordingly
        /// </summary>
        /// <param name="in_cloud"></param>
        /// <param name="in_matrix"></param>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Result TransformPointCloud(
            IntPtr in_cloud,
            UnmanagedArray_double in_matrix);

        /// <summary>
        /// get point cloud points. memory is allocated inside the dll. Make sure the out_pos pointer
        /// is valid and locked while the memory is needed and unlock it afterwards.
        /// </summary>
        /// <param name="in_cloud"></param>
        /// <param name="out_pos"></param>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result ReadPointCloudPointPosition(
            IntPtr in_cloud,
            UnmanagedArray_double* out_pos);

        /// <summary>
        /// get point cloud point normals
        /// </summary>
        /// <param name="in_cloud"></param>
        /// <param name="out_pos"></param>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result ReadPointCloudPointNormals(
            IntPtr in_cloud,
            UnmanagedArray_double* out_pos);

        /// <summary>
        /// creates a copy of <paramref name="in_cloud"></paramref>
        /// </summary>
        /// <param name="in_cloud"></param>
        /// <param name="out_cloudptr"></param>
        /// <returns></returns>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result CopyPointCloud(
            IntPtr in_cloud,
            IntPtr* out_cloudptr);

        /// <summary>
        /// imports point cloud from pcd file in memory (not file path)
        /// out_cloudptr must be deleted by caller using delete
        /// </summary>
        /// <param name="in_buffer">buffer holding the pcd file content</param>
        /// <param name="in_invert_pcd_transformation">if false, data is assumed to be in ros coords, if true the opposite</param>
        /// <param name="out_cloudptr">pointer to point cloud</param>
        /// <returns>status</returns>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result CreatePointCloudImportFromPcdInMemory(
            UnmanagedBuffer in_buffer,
            bool in_invert_pcd_transformation,
            IntPtr* out_cloudptr);

        /// <summary>
        /// deletes an imported or procedural created point cloud
        /// </summary>
        /// <param name="in_cloud">point cloud accuired with an import</param>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Result DeletePointCloud(IntPtr in_cloud);

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static unsafe extern Result GetPointCloudRequiredMemory(IntPtr in_cloud, long* out_memory);


        protected override Func<IntPtr, Result> UnmanagedDeleteAction => DeletePointCloud;

        protected override unsafe GetLongFunc UnmanagedRequiredMemoryAction => GetPointCloudRequiredMemory;

        /// <remarks>The native kernel has no entry point that deletes points of a cloud.</remarks>
        public override void DeleteVertices(int[] selection, int selectionDimension = 1)
            => throw new NotSupportedException("deleting points of a point cloud");

        /// <summary>
        /// writes point cloud into pcd format in memory
        /// </summary>
        /// <param name="applyPcdTransformation">if false data is ros->pcd coords, if true data is pcd->ros</param>
        /// <returns>byte buffer holding pcd format data</returns>
        public unsafe byte[] StoreToPcdInMemory(bool applyPcdTransformation)
        {
            var result = new UnmanagedBuffer();
            var presult = &result;
            CommonCall(() =>
            {
                return StorePointCloudToPcdInMemory(Value, applyPcdTransformation, presult);
            }, nameof(StorePointCloudToPcdInMemory));
            return result.ToManaged(dispose: true);
        }

        public unsafe int PointCount
        {
            get
            {
                UnmanagedArray_double pos;
                ReadPointCloudPointPosition(Value, &pos).ThrowIfError();
                return pos.itemCount;
            }
        }

        public void DeleteEpsilonDuplicatePoints(double epsilon)
        {
            CommonCall(() => DeletePointCloudEpsilonDuplicatePoints(Value, epsilon), nameof(DeletePointCloudEpsilonDuplicatePoints));
        }

        public void SetColors(double[] colors)
        {
            Call(WritePointCloudPointColors, nameof(WritePointCloudPointColors), colors, 1);
        }

        public void SetGroupIds(int[] ids)
        {
            Call(WritePointCloudPointGroupId, nameof(WritePointCloudPointGroupId), ids, 1);
        }

        public unsafe void SetGroupId(int id)
        {
            var count = PointCount;
            using var arr = new PooledArray<int>(count);
            Array.Fill(arr.Value, id, 0, count);
            fixed (int* intPtr = arr.Value)
            {
                Call(WritePointCloudPointGroupId, nameof(WritePointCloudPointGroupId), new UnmanagedArray_int(intPtr, count, 1));
            }
        }

        public unsafe UnmanagedArray_double GetColorsUnsafe()
        {
            return Call(ReadPointCloudPointColors, nameof(ReadPointCloudPointColors));
        }

        public unsafe void ComputeNormalsWithPath(double[] path, double radius)
        {
            CommonCall(() =>
            {
                fixed (double* pathPtr = path)
                {
                    return ComputePointCloudNormalsWithPath(Value, path.ToUnmanaged(pathPtr, 3), radius);
                }
            }, nameof(ComputePointCloudNormalsWithPath));
        }

        public unsafe void ComputeNormals(double radius, double[] camPos = null)
        {
            camPos ??= new double[3];
            CommonCall(() =>
            {
                fixed (double* camPosPtr = camPos)
                {
                    return ComputePointCloudNormals(Value, camPos.ToUnmanaged(camPosPtr, 3), radius);
                }
            }, nameof(ComputePointCloudNormals));
        }

        [Obsolete]
        public static unsafe PointCloudHandle CombineTransformedAndComputeNormals(IntPtr[] points, double[] transforms, double normalEstimationRadius)
        {
            IntPtr result;
            var presult = &result;
            StaticCommonCall(() =>
            {
                fixed (IntPtr* pointsPtr = points)
                fixed (double* transformsPtr = transforms)
                {
                    return MergePointsAndComputeNormals(pointsPtr, points.Length, transforms.ToUnmanaged(transformsPtr, 16), normalEstimationRadius, presult);
                }
            }, nameof(MergePointsAndComputeNormals));
            return new PointCloudHandle(result);
        }

        public static PointCloudHandle CombineTransformed(
            IEnumerable<(PointCloudHandle cloud, double[] transformMatrix)> pcs)
        {
            PointCloudHandle result = null;
            foreach (var (cloud, transformMatrix) in pcs)
            {
                var transformed = cloud.Transformed(transformMatrix);
                if (result == null)
                    result = transformed;
                else
                    using (transformed) result.Append(transformed);
            }
            return result;
        }

        public PointCloudHandle(IntPtr p) : base(p) { }

        public unsafe void ClipToBoundingBox(double[] boundingBox)
        {
            fixed (double* boxPtr = boundingBox)
            {
                Call(PointCloudClipToBoundingBox, nameof(PointCloudClipToBoundingBox), boundingBox.ToUnmanaged(boxPtr, 3));
            }
        }

        public PointCloudHandle ClippedToBoundingBox(double[] boundingBox)
        {
            var cp = Copy();
            cp.ClipToBoundingBox(boundingBox);
            return cp;
        }

        public unsafe MeshHandle ToMesh(double cellSize)
        {
            IntPtr mptr;
            using var a = new ScopeTracer(nameof(PointCloudToMesh));
            PointCloudToMesh(Value, cellSize, &mptr).ThrowIfError();
            return new MeshHandle(mptr);
        }

        public void Append(PointCloudHandle other)
        {
            using var a = new ScopeTracer(nameof(AppendPointCloud));
            AppendPointCloud(Value, other.Value).ThrowIfError();
            UpdateMemoryPressure();
        }

        public override unsafe void Transform(double[] matrix)
        {
            if (PointCount <= 0)
            {
                Trace.TraceWarning("Tried to transform empty point cloud");
                return;
            }
            fixed (double* matrixPtr = matrix)
            {
                Call(TransformPointCloud, nameof(TransformPointCloud), matrix.ToUnmanaged(matrixPtr, 4));
            }
        }

        public override unsafe UnmanagedArray_double GetPositionsUnsafe()
        {
            return Call(ReadPointCloudPointPosition, nameof(ReadPointCloudPointPosition));
        }

        public override unsafe UnmanagedArray_double GetNormalsUnsafe()
        {
            return Call(ReadPointCloudPointNormals, nameof(ReadPointCloudPointNormals));
        }

        public override unsafe PointCloudHandle Copy()
        {
            return new PointCloudHandle(Call(CopyPointCloud, nameof(CopyPointCloud)));
        }

        public static unsafe PointCloudHandle CreateFromPcd(byte[] bytes, bool invertTransformation = true)
        {
            IntPtr result;
            using var t = new ScopeTracer(nameof(CreatePointCloudImportFromPcdInMemory));
            fixed (byte* ptr = bytes)
            {
                CreatePointCloudImportFromPcdInMemory(
                    new UnmanagedBuffer(ptr, bytes.Length), invertTransformation, &result).ThrowIfError();
                return new PointCloudHandle(result);
            }
        }
    }
}
