/*
 * Wraps a native triangle mesh pointer in a handle whose base class releases it with
 * Mesh.DeleteTriangleMesh, and exposes native mesh operations of at2meshdll.dll as managed
 * methods. Each wrapper pins any managed input with fixed for the duration of the native call,
 * passes the handle where the native side takes a mesh pointer, then refreshes MemoryPressure on
 * every handle the call touched and turns native output arrays into managed arrays with
 * ToSafeAndDispose. UpdateMemoryPressure is the shared step: it reads the native size, or falls
 * back to a fixed value when that read fails.
 */
using prirotra.DotNet;
using prirotra.Mesh.Sharp.Editing;
using System;
using System.Runtime.InteropServices;
using ItemType = System.Single;
using static prirotra.Mesh.Sharp.MeshExtensions;

namespace prirotra.Mesh.Sharp
{
    public class MeshHandle : HandleBase
    {
        [DllImport("at2meshdll.dll", EntryPoint = "?TriangleMeshFindSurfacePathDijkstra@at2mdll@@YAXPEAXU?$Array@M@1@HPEAPEAXPEAU?$OutputArray@H@1@PEAU?$OutputArray@M@1@@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void TriangleMeshFindSurfacePathDijkstra(void* in_mesh, Array_float in_keypoints, int in_subdivision, void** out_graph, Array_int* out_path, Array_float* out_positions);

        /// <summary>
        /// Perform triangle mesh collision test with a mesh.
        /// </summary>
        [DllImport("at2meshdll.dll", EntryPoint = "?TriangleMeshCollisionTestMesh@at2mdll@@YAXPEAX0PEA_N@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void TriangleMeshCollisionTestMesh(void* in_meshptr, void* in_other_meshptr, bool* out_collision);

        /// <summary>
        /// Perform triangle mesh collision test with rays.
        /// </summary>
        [DllImport("at2meshdll.dll", EntryPoint = "?TriangleMeshCollisionTestRays@at2mdll@@YAXPEAX0PEAU?$OutputArray@M@1@@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void TriangleMeshCollisionTestRays(void* in_meshptr, void* in_rays, Array_float* out_hit_points);

        [DllImport("at2meshdll.dll", EntryPoint = "?TriangleMeshSelectNegativeOrientedSubmeshes@at2mdll@@YAXPEAXPEAU?$OutputArray@H@1@@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void TriangleMeshSelectNegativeOrientedSubmeshes(void* in_mesh, Array_int* out_selection);
        [DllImport("at2meshdll.dll", EntryPoint = "?TriangleMeshSelectContainedVertices@at2mdll@@YAXPEAX0PEAU?$OutputArray@H@1@@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void TriangleMeshSelectContainedVertices(void* in_mesh, void* in_container, Array_int* out_selection);
        [DllImport("at2meshdll.dll", EntryPoint = "?TriangleMeshSelectContainedSubmeshes@at2mdll@@YAXPEAXPEAU?$OutputArray@H@1@@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void TriangleMeshSelectContainedSubmeshes(void* in_mesh, Array_int* out_selection);
        /// <summary>
        /// The reduce and Phong-break imports are protected; callers go through Reduce and
        /// ApplyPhongBreak, which also refresh MemoryPressure.
        /// </summary>
        [DllImport("at2meshdll.dll", EntryPoint = "?TriangleMeshReduce@at2mdll@@YAXPEAXU?$Array@M@1@@Z", CallingConvention = CallingConvention.Cdecl)]
        protected unsafe static extern void TriangleMeshReduce(void* in_meshptr, Array_float in_params);
        [DllImport("at2meshdll.dll", EntryPoint = "?ApplyTriangleMeshPhongBreak@at2mdll@@YAXPEAXM@Z", CallingConvention = CallingConvention.Cdecl)]
        protected unsafe static extern void ApplyTriangleMeshPhongBreak(void* in_meshptr, ItemType in_dot_limit);

        /// <returns>
        /// graph of the path, path indices, path positions.
        /// </returns>
        public unsafe (GraphHandle, int[], float[]) FindSurfacePathDijkstra(float[] keypoints, int subdivision)
        {
            // All three outputs are filled by the native call; the graph pointer then belongs to
            // the new GraphHandle.
            void* graphP;
            Array_int path;
            Array_float positions;
            // Pinning keeps keypoints in place while native code reads it; the array goes over
            // with width 3, as the point arrays in Registration do, so two points take 6 floats.
            fixed (ItemType* pKeypoints = keypoints)
            {
                TriangleMeshFindSurfacePathDijkstra(
                    this,
                    new(pKeypoints, keypoints.Length, 3),
                    subdivision,
                    &graphP,
                    &path,
                    &positions);
                // The native search can change the mesh's required memory, so its pressure is read
                // again.
                UpdateMemoryPressure();
            }
            // Each native output array is turned into an int[] or float[] and disposed, so the
            // caller holds only managed arrays and the graph handle.
            return (new GraphHandle(graphP), path.ToSafeAndDispose(), positions.ToSafeAndDispose());
        }

        /// <summary>
        /// The native test reads both meshes, so both handles refresh their pressure afterwards.
        /// </summary>
        public unsafe bool TestCollisionMesh(MeshHandle other)
        {
            bool collision;
            TriangleMeshCollisionTestMesh(this, other, &collision);
            UpdateMemoryPressure();
            other.UpdateMemoryPressure();
            return collision;
        }

        public unsafe float[] TestCollisionRays(RayCollectionHandle rays)
        {
            Array_float hitTs;
            TriangleMeshCollisionTestRays(this, rays, &hitTs);
            UpdateMemoryPressure();
            return hitTs.ToSafeAndDispose();
        }

        /// <summary>
        /// With surfaceOnly false any intersection vertex gives true; with surfaceOnly true an
        /// intersection whose vertex count equals either mesh's gives false, e.g. with 100 and 80
        /// vertices an intersection of 80 gives false and one of 30 gives true.
        /// </summary>
        [System.Obsolete("use TestCollisionMesh()")]
        public bool IsOverlapping(float[] thisMatrix, MeshHandle other, float[] otherMatrix, float tolerance, bool surfaceOnly = false)
        {
            try
            {
                // The using declaration disposes the intersection mesh on every return below.
                using var boolResultMesh = BooleanOperations.Compute(
                BooleanOperations.OPERATION_INTERSECTION,
                new BooleanOperations.Parameters(this, thisMatrix, other, otherMatrix, tolerance));
                int intersectionVcount = boolResultMesh.GetPositionsUnsafe().item_count;
                if (intersectionVcount > 0)
                {
                    if (!surfaceOnly) return true;
                    int thisVcount = GetPositionsUnsafe(this).item_count;
                    int otherVcount = GetPositionsUnsafe(other).item_count;
                    if (intersectionVcount == thisVcount || intersectionVcount == otherVcount)
                        return false;
                    return true;
                }
            }
            catch (Exception e)
            {
                // Any failure is reported and the method falls through to false.
                ErrorHandling.DealMessageError(e);
            }
            return false;
        }

        /// <summary>
        /// Each selection method returns the native selection as an int[] and refreshes the
        /// pressure of every mesh it passed.
        /// </summary>
        public unsafe int[] SelectNegativeOrientedSubmeshes()
        {
            Array_int selection;
            TriangleMeshSelectNegativeOrientedSubmeshes(this, &selection);
            UpdateMemoryPressure();
            return selection.ToSafeAndDispose();
        }
        public unsafe int[] SelectContainedVertices(MeshHandle container)
        {
            Array_int selection;
            TriangleMeshSelectContainedVertices(this, container, &selection);
            UpdateMemoryPressure();
            container.UpdateMemoryPressure();
            return selection.ToSafeAndDispose();
        }
        public unsafe int[] SelectContainedSubmeshes()
        {
            Array_int selection;
            TriangleMeshSelectContainedSubmeshes(this, &selection);
            UpdateMemoryPressure();
            return selection.ToSafeAndDispose();
        }

        public unsafe void Reduce(ItemType minEdgeLength, ItemType tolerance)
        {
            // The two values travel as one array of width 1, in the order minEdgeLength then
            // tolerance, so that order must stay as it is.
            var @params = new ItemType[] { minEdgeLength, tolerance };
            fixed (ItemType* p = @params)
            {
                TriangleMeshReduce(this, new Array_float(p, @params.Length, 1));
                UpdateMemoryPressure();
            }
        }
        /// <summary>
        /// The three clean-ups run on this mesh itself, in this order.
        /// </summary>
        public void CleanupAfterImport()
        {
            this.DeleteExactDuplicateVertices();
            this.DeleteDegenerateTriangles();
            this.DeleteDuplicateTriangles();
        }

        /// <summary>
        /// Changes this mesh itself; TryApplyPhongBreakOnCopy is the variant that leaves it
        /// untouched.
        /// </summary>
        public unsafe void ApplyPhongBreak(ItemType dotLimit)
        {
            ApplyTriangleMeshPhongBreak(this, dotLimit);
            UpdateMemoryPressure();
        }
        /// <returns>
        /// new mesh instance which can be thrown away
        /// </returns>
        public MeshHandle TryApplyPhongBreakOnCopy(ItemType dotLimit)
        {
            // Declared outside the try so the catch can dispose a copy that was already made.
            MeshHandle c = null;
            try
            {
                c = this.Copy();
                c.ApplyPhongBreak(dotLimit);
                return c;
            }
            catch (Exception e)
            {
                c?.Dispose();
                ErrorHandling.DealMessageError(e);
            }
            // After a failure the original handle itself is returned, so a caller can compare the
            // result with this to tell whether it got a copy.
            return this;
        }

        /// <summary>
        /// The handle takes over the pointer, and the base class later frees it with
        /// Mesh.DeleteTriangleMesh; pressure is read at once so a new mesh starts with its real
        /// size.
        /// </summary>
        public unsafe MeshHandle(void* mesh)
            : base(mesh, Mesh.DeleteTriangleMesh)
        {
            UpdateMemoryPressure();
        }
        public void UpdateMemoryPressure()
        {
            // A zero pointer has no native mesh to measure, so the pressure drops to 0.
            if (Value == IntPtr.Zero)
            {
                MemoryPressure = 0;
                return;
            }
            try
            {
                MemoryPressure = Mesh.GetTriangleMeshRequiredMemory(this);
            }
            catch (Exception e)
            {
                ErrorHandling.DealMessageError(e);
                // The fallback 1 << 27 is 134217728 bytes, 128 MiB, used whenever the native size
                // cannot be read.
                MemoryPressure = 1 << 27;
            }
        }
    }
}
