using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp
{
    /// <summary>
    /// This is a UnmanagedHandle class for prirotra/core/math/geometry.
    /// Most important member: <see cref="HandleBase.Value"/>.
    /// </summary>
    public class MeshHandle : UnmanagedGeometryHandleBase<MeshHandle>
    {
        #region dll imports
        // ReSharper disable ArrangeTypeMemberModifiers InconsistentNaming
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern Result TransformMesh(IntPtr in_mesh, UnmanagedArray_double in_matrix);
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result CopyTriangleMesh(IntPtr in_meshptr, void** out_meshptr);
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result ReadTriangleMeshBoundingBox(void* in_meshptr, UnmanagedArray_double* out_aabb);
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result StoreTriangleMeshToMemory(void* in_meshptr, UnmanagedBuffer* out_buffer);
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result TriangleMeshFindPathDijkstra(void* in_mesh, UnmanagedArray_double in_keypoints,  UnmanagedArray_int* out_path, UnmanagedArray_double* out_positions);
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result TriangleMeshFindSurfacePathDijkstra(void* in_mesh, UnmanagedArray_double in_keypoints, int in_subdivision, void** out_graph, UnmanagedArray_int* out_path, UnmanagedArray_double* out_positions);
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result TriangleMeshCollisionTestMesh(void* in_meshptr, void* in_other_meshptr, bool* out_collision);
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result TriangleMeshSelectNegativeOrientedSubmeshes(void*in_mesh, UnmanagedArray_int* out_selection);
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result TriangleMeshSelectContainedVertices(void* in_mesh, void* in_container, UnmanagedArray_int* out_selection);
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] public static extern unsafe Result TriangleMeshSelectContainedSubmeshes(void* in_mesh, UnmanagedArray_int* out_selection);
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] protected static extern unsafe Result TriangleMeshReduce(void* in_meshptr, UnmanagedArray_double in_params);
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)] protected static extern unsafe Result ApplyTriangleMeshPhongBreak(void* in_meshptr, double in_dot_limit);
        // ReSharper restore ArrangeTypeMemberModifiers InconsistentNaming
        #endregion
        
        /// <inheritdoc />
        protected override Func<IntPtr, Result> UnmanagedDeleteAction => Mesh.DeleteTriangleMesh;
        /// <inheritdoc />
        protected override unsafe GetLongFunc UnmanagedRequiredMemoryAction => Mesh.GetTriangleMeshRequiredMemory;

        /// <inheritdoc />
        public override void DeleteVertices(int[] selection, int selectionDimension = 1)
        {
            Call(Editing.Delete.DeleteTriangleMeshVertices, nameof(Editing.Delete.DeleteTriangleMeshVertices), selection, selectionDimension);
        }
        /// <inheritdoc />
        public override unsafe UnmanagedArray_double GetPositionsUnsafe()
        {
            return Call(Mesh.ReadTriangleMeshVertexPosition, nameof(Mesh.ReadTriangleMeshVertexPosition));
        }

        /// <inheritdoc />
        public override unsafe UnmanagedArray_double GetNormalsUnsafe()
        {
            return Call(Mesh.ReadTriangleMeshVertexNormals, nameof(Mesh.ReadTriangleMeshVertexNormals));
        }

        /// <inheritdoc />
        public override unsafe void Transform(double[] matrix)
        {
            fixed (double* ptr = matrix)
            {
                // Pinning keeps the managed matrix from moving while native code reads it; the
                // matrix is passed as rows of 4, so 16 values describe a 4x4 matrix.
                Call(TransformMesh, nameof(TransformMesh), ArrayExtensions.ToUnmanaged(matrix, ptr, 4));
            }
        }

        /// <inheritdoc />
        public override unsafe MeshHandle Copy()
        {
            // The native call allocates a new mesh; the returned handle owns it and frees it
            // through DeleteTriangleMesh, independent of this handle.
            var copiedPtr = Call(CopyTriangleMesh, nameof(CopyTriangleMesh));
            return new MeshHandle(copiedPtr);
        }

        /// <summary>
        /// Read AABB (axially aligned bounding box) of this mesh.
        /// Will transform local vertex positions to a meaningful value.
        /// If [mesh] is not yet positioned, the AABB min/max vertex positions are returned..
        /// If [mesh] is positioned (not in world origin), the result is an axially aligned bounding box in world coordinates.
        /// </summary>
        /// <returns>axially aligned bounding box with [minX, minY, minZ, maxX, maxY, maxZ]</returns>
        public unsafe double[] ReadBoundingBox()
        {
            UnmanagedArray_double deassembled_box;
            using (var __1 = new ScopeTracer(nameof(ReadTriangleMeshBoundingBox)))
            {
                // The cast hands native code the raw mesh pointer, so this handle must stay alive
                // for the whole call.
                ReadTriangleMeshBoundingBox((void*)this, &deassembled_box).ThrowIfError();
            }
            // The box is allocated natively; dispose: true frees it after copying, so the result
            // holds six values: min xyz then max xyz.
            return deassembled_box.ToManaged(dispose: true);
        }

        /// <summary><see cref="ReadBoundingBox"/> as a box.</summary>
        public SharpDX.BoundingBox GetBoundingBox()
        {
            var box = ReadBoundingBox();
            return new SharpDX.BoundingBox(new SharpDX.Vector3((float)box[0], (float)box[1], (float)box[2]), new SharpDX.Vector3((float)box[3], (float)box[4], (float)box[5]));
        }

        /// <summary>
        /// serializes the mesh to drc format and writes it to the file [filePath]
        /// </summary>
        /// <param name="filePath">
        /// path and filename for the drc 3d mesh file
        /// </param>
        /// <param name="transformMatrix">
        /// matrix to be applied to each vertex position when writing the file, defaults to identity
        /// </param>
        public void StoreToFile(string filePath, double[]transformMatrix = null)
        {
            // With a matrix, a transformed copy is written and this mesh stays unchanged; without
            // one, positions are written as they are.
            using var transformedCopy = transformMatrix == null ? null : Transformed(transformMatrix);
            var mesh = transformedCopy ?? this;
            // File.Create truncates an existing file, so a failure in StoreToMemory leaves an
            // empty file behind.
            using var stream = System.IO.File.Create(filePath);
            var memory = mesh.StoreToMemory();
            stream.Write(memory, 0, memory.Length);
        }

        /// <summary>
        /// Store Triangle Mesh to byte array (drc file format)
        /// </summary>
        public unsafe byte[] StoreToMemory()
        {
            UnmanagedBuffer result;
            using (var __1 = new ScopeTracer(nameof(StoreTriangleMeshToMemory)))
            {
                // The native buffer is copied to a managed byte array and then freed, so callers
                // never hold unmanaged memory.
                StoreTriangleMeshToMemory((void*)this, &result).ThrowIfError();
            }
            return result.ToManaged(dispose: true);
        }

        /// <summary>
        /// Find shortest path from position A to B using Dijkstra algorithm
        /// </summary>
        /// <param name="keypoints"> interleaved [key1x, key1y, key1z, key2x, key2y, key2z, ...]</param>
        /// <returns>found shortest path vertex IDs, detailed positions of path</returns>
        public unsafe (int[], double[]) FindPathDijkstra(double[] keypoints)
        {
            UnmanagedArray_int path;
            UnmanagedArray_double positions;
            using (var __1 = new ScopeTracer(nameof(TriangleMeshFindPathDijkstra)))
            fixed (double* keypointsPtr = keypoints)
            {
                // Keypoints are read as rows of 3, so the array length should be a multiple of 3;
                // for example 6 values give two keypoints.
                TriangleMeshFindPathDijkstra((void*)this, ArrayExtensions.ToUnmanaged(keypoints, keypointsPtr, 3), &path, &positions).ThrowIfError();
            }
            // Path search can change how much native memory the mesh holds, so the GC estimate is
            // refreshed.
            UpdateMemoryPressure();
            return (path.ToManaged(dispose: true), positions.ToManaged(dispose: true));
        }

        /// <summary>
        /// Translates mesh into a graph, then finds shortest path from position A to B using Dijkstra algorithm.
        /// Make sure to delete non-manifold vertices and reduce the mesh to a surface before calling this function.
        /// The graph will have tri-valent vertices, all edges have the same length.  
        /// </summary>
        /// <param name="keypoints"> interleaved [key1x, key1y, key1z, key2x, key2y, key2z, ...]</param>
        /// <param name="subdivision"># of segments along each graph path</param>
        /// <returns>graph, found shortest path IDs, detailed positions of path</returns>
        public unsafe (GraphHandle, int[], double[]) FindSurfacePathDijkstra(double[] keypoints, int subdivision)
        {
            UnmanagedArray_int path;
            UnmanagedArray_double positions;
            void* graph;
            using (var __1 = new ScopeTracer(nameof(TriangleMeshFindSurfacePathDijkstra)))
            fixed (double* keypointsPtr = keypoints)
            {
                // The graph is created natively and returned as its own GraphHandle, which then
                // owns and frees it.
                TriangleMeshFindSurfacePathDijkstra((void*)this, ArrayExtensions.ToUnmanaged(keypoints, keypointsPtr, 3), subdivision, &graph, &path, &positions).ThrowIfError();
            }
            UpdateMemoryPressure();
            // Path and positions are copied and their native arrays freed, while the graph remains
            // unmanaged.
            return (new GraphHandle(graph), path.ToManaged(dispose: true), positions.ToManaged(dispose: true));
        }
        
        /// <summary>
        /// Test if one triangle mesh collides with another
        /// </summary>
        /// <param name="other"></param>
        /// <returns>true if collision, false if no collision</returns>
        public unsafe bool TestCollisionMesh(MeshHandle other)
        {
            bool res;
            using (var __1 = new ScopeTracer(nameof(TriangleMeshCollisionTestMesh)))
            {
                // Both meshes are read by native code, so both must be live handles for the
                // duration of the call.
                TriangleMeshCollisionTestMesh((void*)this, (void*)other, &res).ThrowIfError();
            }
            UpdateMemoryPressure();
            // The other mesh may have built internal data during the test, so its memory estimate
            // is refreshed as well.
            other.UpdateMemoryPressure();
            return res;
        }

        /// <summary>
        /// Create index selection of submeshes with negative vertex orientation
        /// </summary>
        /// <returns>index selection of submeshes with negative vertex orientation</returns>
        public unsafe int[] SelectNegativeOrientedSubmeshes()
        {
            UnmanagedArray_int selection;
            using (var __1 = new ScopeTracer(nameof(TriangleMeshSelectNegativeOrientedSubmeshes)))
            {
                TriangleMeshSelectNegativeOrientedSubmeshes((void*)this, &selection).ThrowIfError();
            }
            UpdateMemoryPressure();
            return selection.ToManaged(dispose: true);
        }
        
        /// <summary>
        /// Find all vertices of [mesh] contained by [container]
        /// </summary>
        /// <param name="container">eg. an in3mf triangle mesh</param>
        /// <returns>index selection of contained vertices</returns>
        public unsafe int[] SelectContainedVertices(MeshHandle container)
        {
            UnmanagedArray_int selection;
            using (var __1 = new ScopeTracer(nameof(TriangleMeshSelectContainedVertices)))
            {
                TriangleMeshSelectContainedVertices((void*)this, (void*)container, &selection).ThrowIfError();
            }
            UpdateMemoryPressure();
            // The container is read as a second mesh, and its memory estimate is refreshed like
            // this mesh's.
            container.UpdateMemoryPressure();
            return selection.ToManaged(dispose: true);
        }
        
        /// <summary>
        /// Find all submeshes of [mesh] completely contained by the [mesh] itself, save their vertex index selection and merge that back into the [mesh].
        /// </summary>
        /// <returns>index selection of contained submeshes</returns>
        public unsafe int[] SelectContainedSubmeshes()
        {
            UnmanagedArray_int selection;
            using (var __1 = new ScopeTracer(nameof(TriangleMeshSelectContainedSubmeshes)))
            {
                TriangleMeshSelectContainedSubmeshes((void*)this, &selection).ThrowIfError();
            }
            UpdateMemoryPressure();
            return selection.ToManaged(dispose: true);
        }
        
        /// <summary>
        /// Reduce polygons of mesh, delete vertices with small polygon connections. changes id order of vertices!
        /// </summary>
        /// <param name="minEdgeLength">as low as possible when using tolerance</param>
        /// <param name="tolerance">as high as possible when using minEdgeLength</param>
        public unsafe void Reduce(
            double minEdgeLength, 
            double tolerance
        )
        {
            var reduceParams = new[]
            {
                minEdgeLength,
                tolerance
            };
            using (var __1 = new ScopeTracer(nameof(TriangleMeshReduce)))
            fixed (double* reduceParamsPtr = reduceParams)
            {
                // The parameters are passed flat with dimension 1 and in a fixed order:
                // minEdgeLength first, tolerance second.
                TriangleMeshReduce((void*)this, ArrayExtensions.ToUnmanaged(reduceParams, reduceParamsPtr, 1)).ThrowIfError();
            }
            UpdateMemoryPressure();
        }
        
        /// <summary>
        /// Common cleanup sequence for meshes after import.
        /// </summary>
        public void CleanupAfterImport()
        {
            // The order matters: merging exact duplicate vertices first can collapse triangles,
            // which the next two steps then remove.
            this.DeleteExactDuplicateVertices();
            this.DeleteDegenerateTriangles();
            this.DeleteDuplicateTriangles();
        }

        /// <summary>
        /// Triangle mesh normal vectors may be hard in some angles (eg rectangles like bricks) and soft in others (eg. spheres). This function will split triangles in a way that internal per-vertex-normal directions that differ too much are duplicated and positioned at the same vertex.
        /// </summary>
        /// <param name="dotLimit">
        /// 0: split all triangles, 1: no split performed
        /// </param>
        public unsafe void ApplyPhongBreak(
            double dotLimit = 0.8
        )
        {
            using (var __1 = new ScopeTracer(nameof(ApplyTriangleMeshPhongBreak)))
            {
                ApplyTriangleMeshPhongBreak((void*)this, dotLimit).ThrowIfError();
            }
            UpdateMemoryPressure();
        }
        
        /// <summary>
        /// This is a crossOver method for python and dotnet to promote prirotra higher-level paradigm of transparent error handling using no-exception constructs throug ststic methods.
        /// Create a copy of this and then calls <see cref="ApplyPhongBreak"/>. Returns the copy. If <see cref="ApplyPhongBreak"/> fails the exception is traced and this instance is returned.
        /// </summary>
        /// <param name="dotLimit">see <see cref="ApplyPhongBreak"/></param>
        /// <returns>copy with <see cref="ApplyPhongBreak"/> applied or this instance</returns>
        public MeshHandle TryApplyPhongBreakOnCopy(double dotLimit)
        {
            MeshHandle copy = null;
            try
            {
                // Copy sits inside the try, so a failed copy also falls back to returning this
                // instance.
                copy = Copy();
                copy.ApplyPhongBreak(dotLimit);
                return copy;
            }
            catch (Exception e) { e.TraceErrorException(); copy?.Dispose(); }
            // On failure the caller receives the unmodified original rather than a copy, and
            // should not dispose it assuming it is a copy.
            return this;
        }
        
        /// <summary>
        /// This is an IntPtr wrapper constructor with better handling for unsafe pointers.
        /// Use this to allow dotnet to automatically calculate remaining memory estimation.
        /// As an alternative you can use <see cref="HandleBase.UpdateMemoryPressure"/> to set remaining unmanaged
        /// memory size manually.
        /// </summary>
        /// <param name="mesh">pointer</param>
        [Obsolete("try to use IntPtr, marshalling is supported")]
        public unsafe MeshHandle(void* mesh) : base(new IntPtr(mesh))
        {
        }
        
        /// <summary>
        /// Wraps the given unmanaged mesh pointer.
        /// </summary>
        public MeshHandle(IntPtr mesh) : base(mesh)
        {
        }
    }
    
    /// <summary>
    /// Members marked Obsolete forward to instance methods and are kept only for callers who still
    /// use the static form.
    /// </summary>
    public static class MeshExtensions
    {
        /// <summary>
        /// create AssImp scene from mesh
        /// </summary>
        public static Assimp.Scene ToScene(this Assimp.Mesh p, System.Numerics.Matrix4x4? transform = null)
        {
            var scene = new Assimp.Scene();
            scene.Initialize();
            scene.Add(p);
            if (transform.HasValue)
                scene.RootNode.Transform = transform.Value;
            return scene;
        }
        
        /// <summary>
        /// create AssImp mesh from mesh handle
        /// </summary>
        public static Assimp.Mesh ToAssimp(this MeshHandle p)
        {
            // Positions, normals and indices are read separately and then put together into one
            // Assimp triangle mesh.
            var res = new Assimp.Mesh("at2mesh", Assimp.PrimitiveType.Triangle);
            p.GetPositionsUnsafe().ToAssimp(res.Vertices);
            p.GetNormalsUnsafe().ToAssimp(res.Normals);
            // Indices are grouped three per face; SetIndices returns false when they cannot form
            // triangles.
            if (!res.SetIndices(p.GetIndicesCopy(), 3))
                throw new System.IO.InvalidDataException("could not construct faces from indices");
            return res;
        }

        /// <summary>
        /// Export triangle mesh via assimp.
        /// </summary>
        public static Assimp.ExportDataBlob ExportUsingAssimp(this MeshHandle p, string exportFormatId, System.Numerics.Matrix4x4? transform = null)
        {
            using var context = new Assimp.AssimpContext();
            var scene = p.ToAssimp().ToScene(transform);
            var result = context.ExportToBlob(scene, exportFormatId);
            // A null blob from ExportToBlob becomes an exception here, so callers never get a null
            // result.
            if (result == null)
                throw new System.Exception("Result blob data null. Maybe format ID not supported?");
            return result;
        }
        
        [Obsolete("use member method")]
        public static void DeleteVertices(MeshHandle p, int[] vertices) => p.DeleteVertices(vertices);
        [Obsolete("use member method")]
        public static MeshHandle Copy(MeshHandle p) => p.Copy();
        [Obsolete("use member method")]
        public static MeshHandle Transformed(MeshHandle p, double[] matrix) => p.Transformed(matrix);
        [Obsolete("use member method")]
        public static void Transform(MeshHandle p, double[] matrix) => p.Transform(matrix);
        [Obsolete("use member method")]
        public static UnmanagedArray_double GetPositionsUnsafe(MeshHandle p) => p.GetPositionsUnsafe();
        [Obsolete("use member method")]
        public static double[] GetPositionsCopy(MeshHandle p) => p.GetPositionsCopy();
        [Obsolete("use member method")]
        public static UnmanagedArray_double GetNormalsUnsafe(MeshHandle p) => p.GetNormalsUnsafe();
        [Obsolete("use member method")]
        public static double[] GetNormalsCopy(MeshHandle p) => p.GetNormalsCopy();
        
        /// <summary>
        /// Delete degenerate triangles in triangle mesh, eg. triangles with two equal points, singular points or edges
        /// </summary>
        public static void DeleteDegenerateTriangles(this MeshHandle p)
            => Editing.Merge.DeleteTriangleMeshDegenerateTriangles(p);

        /// <summary>
        /// Get mesh indices as managed int array
        /// </summary>
        /// <returns>restructured indices as managed array</returns>
        public static int[] GetIndicesCopy(this MeshHandle p)
        {
            // dispose: false leaves the native index array in place; KeepAlive keeps the handle
            // from being finalized while it is still being read.
            var res = GetIndicesUnsafe(p).ToManaged(dispose: false);
            GC.KeepAlive(p);
            return res;
        }
        
        /// <summary>
        /// Get mesh indices as unmanaged array
        /// </summary>
        /// <returns>restructured indices as unmanaged array</returns>
        public static UnmanagedArray_int GetIndicesUnsafe(this MeshHandle p) => Mesh.ReadTriangleMeshTriangleIndices(p.Value);

        /// <summary>
        /// Copies only the supporting vertices of the given faces and creates a new mesh.
        /// </summary>
        /// <param name="faces">faces to copy and construct new mesh with</param>
        /// <returns>new mesh with only supporting vertices, indices recalculated in order of face indices</returns>
        public static MeshHandle CopyFaces(this MeshHandle p, int[] faces)
            => Editing.Copy.CreateTriangleMeshFromFaceSelection(p, faces);
        
        /// <summary>
        /// Delete all unconnected parts of the mesh, falls back to <see cref="DeleteArtifactsRelative"/> if that fails.
        /// </summary>
        public static MeshHandle DeleteAllArtifacts(this MeshHandle mesh)
        {
            try
            {
                // An argument of 0 is passed as the minimum vertex count per kept component.
                mesh.DeleteArtifacts(0);
                return mesh;
            } catch (Exception e) { e.TraceErrorException(); }

            // This fallback runs only if the first attempt threw, and its own exceptions are not
            // caught.
            mesh.DeleteArtifactsRelative();
            return mesh;
        }
        
        /// <summary>
        /// Delete unconnected parts with fewer vertices than <paramref name="artifactFactor"/> times the vertex count
        /// </summary>
        /// <param name="artifactFactor">factor of vertices to delete relative to the vertex count</param>
        public static MeshHandle DeleteArtifactsRelative(this MeshHandle mesh, double artifactFactor = 1.0 / 3)
        {
            var positions = mesh.GetPositionsUnsafe();
            // The threshold comes from the position count; for example 900 vertices at the default
            // factor 1/3 give 300, and the cast truncates toward zero.
            mesh.DeleteArtifacts((int)(positions.itemCount*artifactFactor));
            return mesh;
        }
        
        /// <summary>
        /// Delete faces from triangle mesh
        /// </summary>
        /// <param name="faces">faces to delete from mesh</param>
        public static void DeleteFaces(this MeshHandle p, int[] faces)
            => Editing.Delete.DeleteTriangleMeshTriangles(p, faces);

        /// <summary>
        /// Delete unconnected parts of triangle mesh
        /// </summary>
        /// <param name="artifactDefinition">minimum amount of vertices per component that gets not deleted</param>
        public static void DeleteArtifacts(this MeshHandle p, int artifactDefinition)
            => Editing.Delete.DeleteTriangleMeshArtifacts(p, artifactDefinition);
        
        /// <summary>
        /// Find shortest indices for closed face border from a nearby position
        /// </summary>
        public static int[] HalfHoleToFullHole(this MeshHandle p, double[] positions)
            => Editing.Holes.TriangleMeshHalfHoleToFullHole(p, positions);
        
        /// <summary>
        /// Detect Holes in triangle mesh
        /// </summary>
        /// <returns>detected holes as components</returns>
        public static Component[] GetHoles(this MeshHandle p)
            => Editing.Holes.TriangleMeshDetectHoles(p);

        /// <summary>
        /// Fill any detected holes on triangle mesh surface
        /// </summary>
        /// <param name="hole">{vertex, vertex, ..., face, face, ...} as returned by <see cref="GetHoles"/> </param>
        public static void FillHole(this MeshHandle p, Component hole)
            => Editing.Holes.RepairTriangleMeshFillHole(p, hole);

        /// <summary>
        /// Calculates indices of triangles in triangle mesh which faces another triangle.
        /// </summary>
        /// <returns>index selection of connected triangles</returns>
        public static int[] GetSelfIntersections(this MeshHandle p)
            => Editing.Intersections.TriangleMeshGetSelfIntersections(p);
        
        /// <summary>
        /// Delete exact duplicate vertices from triangle mesh
        /// </summary>
        public static void DeleteExactDuplicateVertices(this MeshHandle p)
            => Editing.Merge.DeleteTriangleMeshExactDuplicateVertices(p);
        
        /// <summary>
        /// Delete duplicate vertices from triangle mesh within epsilon
        /// </summary>
        public static void DeleteEpsilonDuplicateVertices(this MeshHandle p, double epsilon = 0.00001)
            => Editing.Merge.DeleteTriangleMeshEpsilonDuplicateVertices(p, epsilon);
        
        /// <summary>
        /// Delete duplicate triangles (same vertex id)
        /// </summary>
        public static void DeleteDuplicateTriangles(this MeshHandle p)
            => Editing.Merge.DeleteTriangleMeshDuplicateTriangles(p);
        
        /// <summary>
        /// Make mesh border-delimited manifold by only keeping /the/ biggestHole/component. Dilate to include more vertices after after manifold cleanup
        /// </summary>
        /// <param name="p"></param>
        /// <param name="dilate"></param>
        public static void DeleteNonManifoldExceptBiggestHole(this MeshHandle p, int dilate = 0) => Abbreviations.DeleteNonManifoldExceptBiggestHole(p, dilate);
        
        /// <summary>
        /// Delete all self-intersected triangles (caution: could also delete triangles that are only a little cross-intersected)
        /// </summary>
        /// <param name="p"></param>
        public static void DeleteSelfIntersections(this MeshHandle p) => Abbreviations.DeleteSelfIntersections(p);
    }
}
