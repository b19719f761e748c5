/*
 * Binds the native triangle-mesh functions and wraps them in MeshHandle-based helpers. Managed
 * arrays are pinned and passed as Array_float or Array_int views, mostly with dimension 3. Native
 * outputs come back as Array_ structs through ReadTriangleMesh_Floats or ReadTriangleMesh_Ints and
 * are then copied out by ToSafeAndDispose or handed straight to another native call. Several
 * wrappers log native exceptions through ErrorHandling instead of throwing. In that case a create
 * wrapper still returns a MeshHandle around a null pointer.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp
{
	public static class Mesh
	{
		/// <summary>
		/// Writes a new mesh holding both inputs to out_meshptr.
		/// </summary>
		[DllImport(Constants.LIBRARY_NAME, EntryPoint = "?CombineTriangleMeshes@at2mdll@@YAXPEAX0PEAPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void CombineTriangleMeshes(void* in_mesh1, void* in_mesh2, void** out_meshptr);

		/// <summary>
		/// Fills a native Buffer; ExportStl frees it after copying.
		/// </summary>
		[DllImport(Constants.LIBRARY_NAME, EntryPoint = "?StoreTriangleMeshToStlInMemory@at2mdll@@YAXPEAX_NPEAUBuffer@1@@Z", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void StoreTriangleMeshToStlInMemory(void* in_meshptr, bool in_apply_stl_transformation, Buffer* out_buffer);

		[DllImport(Constants.LIBRARY_NAME, EntryPoint = "?CreateTriangleMeshImportFromStlInMemory@at2mdll@@YAXUBuffer@1@_NPEAPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void CreateTriangleMeshImportFromStlInMemory(Buffer in_buffer, bool in_invert_stl_transformation, void** out_meshptr);

		[DllImport(Constants.LIBRARY_NAME, EntryPoint = "?GetTriangleMeshRequiredMemory@at2mdll@@YA_JPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
		public static unsafe extern long GetTriangleMeshRequiredMemory(void* in_meshptr);

		/// <summary>
		/// Create a triangle mesh from vertex and triangle data
		/// </summary>
		/// <param name="pVertices">Vertex positions</param>
		/// <param name="pTriangles">Triangle indices</param>
		/// <param name="pMeshHandlePointer">receives the handle to the created mesh</param>
		[DllImport(Constants.LIBRARY_NAME, EntryPoint = "?CreateTriangleMesh@at2mdll@@YAXU?$Array@M@1@U?$Array@H@1@PEAPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void CreateTriangleMesh(Array_float pVertices, Array_int pTriangles, void** pMeshHandlePointer);

		[DllImport(Constants.LIBRARY_NAME, EntryPoint = "?CreateTriangleMeshFromPlanarArea@at2mdll@@YAXU?$Array@M@1@0PEAPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void CreateTriangleMeshFromPlanarArea(Array_float pOutline, Array_float pNormal, void** pMeshHandlePointer);

		[DllImport(Constants.LIBRARY_NAME, EntryPoint = "?CreateTriangleMeshFromOutline@at2mdll@@YAXU?$Array@M@1@0PEAPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void CreateTriangleMeshFromOutline(Array_float pOutline, Array_float pNormal, void** pMeshHandlePointer);

		/// <summary>
		/// Delete a triangle mesh.
		/// </summary>
		/// <param name="pMeshHandle">A mesh handle created by one of the Create() functions</param>
		[DllImport(Constants.LIBRARY_NAME, EntryPoint = "?DeleteTriangleMesh@at2mdll@@YAXPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
		internal static extern unsafe void DeleteTriangleMesh(void* pMeshHandle);

		/// <summary>
		/// Update a triangle mesh with new vertex and triangle data
		/// </summary>
		/// <param name="pMeshHandle">Triangle mesh handle</param>
		/// <param name="pVertices">Vertex positions</param>
		/// <param name="pTriangles">Triangle indices</param>
		[DllImport(Constants.LIBRARY_NAME, EntryPoint = "?UpdateTriangleMesh@at2mdll@@YAXPEAXU?$Array@M@1@U?$Array@H@1@@Z", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void UpdateTriangleMesh(void* pMeshHandle, Array_float pVertices, Array_int pTriangles);

		/// <summary>
		/// Read vertex positions from a mesh handle.
		/// </summary>
		/// <param name="pMeshHandle">Triangle mesh handle</param>
		/// <param name="pOutPositions">Array of vertex positions</param>
		[DllImport(Constants.LIBRARY_NAME, EntryPoint = "?ReadTriangleMeshVertexPosition@at2mdll@@YAXPEAXPEAU?$Array@M@1@@Z", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void ReadTriangleMeshVertexPosition(void* pMeshHandle, Array_float* pOutPositions);

		/// <summary>
		/// Read vertex normals from a mesh handle by value.
		/// </summary>
		/// <param name="pMeshHandle">Triangle mesh handle</param>
		/// <param name="pOutNormals">Array of vertex normals</param>
		[DllImport(Constants.LIBRARY_NAME, EntryPoint = "?ReadTriangleMeshVertexNormals@at2mdll@@YAXPEAXPEAU?$Array@M@1@@Z", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void ReadTriangleMeshVertexNormals(void* pMeshHandle, Array_float* pOutNormals);

		/// <summary>
		/// Read triangle data from a mesh handle by value
		/// </summary>
		/// <param name="pMeshHandle">Triangle mesh handle</param>
		/// <param name="pOutIndices">Array of triangle indices</param>
		[DllImport(Constants.LIBRARY_NAME, EntryPoint = "?ReadTriangleMeshTriangleIndices@at2mdll@@YAXPEAXPEAU?$Array@H@1@@Z", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void ReadTriangleMeshTriangleIndices(void* pMeshHandle, Array_int* pOutIndices);

		/// <summary>
		/// Fills an Array_int that ReadTriangleMeshVertexBorder(IntPtr) copies out and frees.
		/// </summary>
		[DllImport(Constants.LIBRARY_NAME, EntryPoint = "?ReadTriangleMeshVertexBorder@at2mdll@@YAXPEAXPEAU?$OutputArray@H@1@@Z", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void ReadTriangleMeshVertexBorder(void* pMeshHandle, Array_int* pOutIndices);
		
		/// <summary>
		/// Produces a new mesh and neither wraps nor frees the inputs, so both stay owned by the
		/// caller.
		/// </summary>
		public static unsafe MeshHandle CombineTriangleMeshes(MeshHandle a, MeshHandle b)
		{
			void* result;
			CombineTriangleMeshes((void*)a, (void*)b, &result);
			return new MeshHandle(result);
		}

		/// <summary>
		/// Folds from the left: the first mesh is returned as the same handle, and each further
		/// mesh is combined with the running result. For [m1, m2, m3] the result is
		/// Combine(Combine(m1, m2), m3). An empty sequence gives null.
		/// </summary>
		public static MeshHandle CombineTriangleMeshes(this System.Collections.Generic.IEnumerable<MeshHandle> meshes)
		{
			MeshHandle result = null;
			foreach (var mesh in meshes)
			{
				if (result == null)
				{
					result = mesh;
				}
				else
				{
					result = CombineTriangleMeshes(result, mesh);
				}
			}
			return result;
		}

		/// <summary>
		/// The native side writes into a stack Buffer, and ToSafeAndDispose copies it to a managed
		/// array and then frees the native block.
		/// </summary>
		public static unsafe byte[] ExportStl(this MeshHandle mesh, bool applyStlTransformation = true)
		{
			Buffer result;
			StoreTriangleMeshToStlInMemory((void*)mesh, applyStlTransformation, &result);
			return result.ToSafeAndDispose();
		}
		
		/// <summary>
		/// This Buffer only points into the pinned managed array, so it must not be disposed,
		/// because that would hand managed memory to DeleteBuffer. The handle written belongs to
		/// the new native mesh, so using it after the fixed block ends is fine.
		/// </summary>
		public static unsafe MeshHandle ImportStl(byte[] bytes, bool revertStlTransformation = true)
		{
			void* handle;
			fixed (byte* p = bytes)
			{
				CreateTriangleMeshImportFromStlInMemory(new Buffer(p, bytes.Length), revertStlTransformation, &handle);
			}
			return new MeshHandle(handle);
		}

		public static unsafe long GetTriangleMeshRequiredMemory(MeshHandle mesh)
		{
			return GetTriangleMeshRequiredMemory((void*)mesh);
		}

		/// <summary>
		/// Copies newValue's positions and indices into target by passing the read native arrays
		/// straight to UpdateTriangleMesh. newValue stays a separate mesh.
		/// </summary>
		public static unsafe void SetMesh(MeshHandle target, MeshHandle newValue)
		{
			var targetPtr = target.Value;
			UpdateTriangleMesh(targetPtr.ToPointer(), ReadTriangleMeshVertexPosition(newValue.Value), ReadTriangleMeshTriangleIndices(newValue.Value));
			target.UpdateMemoryPressure();
		}

		/// <summary>
		/// Returns a native-allocated array that the caller must Dispose, or read with
		/// ToSafeAndDispose.
		/// </summary>
		public static unsafe Array_float ReadTriangleMeshVertexNormals(IntPtr pMeshHandle)
		{
			return ReadTriangleMesh_Floats(pMeshHandle, ReadTriangleMeshVertexNormals);
		}
    
		public static unsafe Array_float ReadTriangleMeshVertexPosition(IntPtr pMeshHandle)
		{
			return ReadTriangleMesh_Floats(pMeshHandle, ReadTriangleMeshVertexPosition);
		}
    
		public static unsafe Array_int ReadTriangleMeshTriangleIndices(IntPtr pMeshHandle)
		{
			return ReadTriangleMesh_Ints(pMeshHandle, ReadTriangleMeshTriangleIndices);
		}

		/// <summary>
		/// Copies the border indices into a managed array and frees the native one.
		/// </summary>
		public static unsafe int[] ReadTriangleMeshVertexBorder(IntPtr pMeshHandle)
		{
			return ReadTriangleMesh_Ints(pMeshHandle, ReadTriangleMeshVertexBorder).ToSafeAndDispose();
		}

		/// <summary>
		/// Logs errors instead of throwing, so a failed delete does not propagate.
		/// </summary>
		internal static unsafe void DeleteTriangleMesh(IntPtr pMeshHandle)
		{
			try
			{
				DeleteTriangleMesh(pMeshHandle.ToPointer());
			}
			catch (Exception exception)
			{
				ErrorHandling.DealMessageError(exception);
			}
		}

		/// <summary>
		/// Data is read in groups of 3, so item_count = length / 3: 9 floats give 3 vertices and 6
		/// ints give 2 triangles, and a trailing partial group is dropped. Null arrays throw at
		/// .Length inside the try and are logged, so the returned handle wraps null.
		/// </summary>
		public static unsafe MeshHandle CreateTriangleMesh(float[] pVertices, int[] pTriangles)
		{
			void* pMeshHandle = null;
			fixed (float* pverts = pVertices)
			fixed (int* ptris = pTriangles)
			{
				try
				{
					CreateTriangleMesh(new Array_float(pverts, pVertices.Length, 3), new Array_int(ptris, pTriangles.Length, 3), &pMeshHandle);
				}
				catch (Exception e)
				{
					ErrorHandling.DealMessageError(e);
				}
			}
			return new MeshHandle(pMeshHandle);
		}

		/// <summary>
		/// Pinning an empty array yields a null pointer, so the native side receives null data with
		/// count 0.
		/// </summary>
		public static MeshHandle CreateTriangleMesh()
		{
			return CreateTriangleMesh(Array.Empty<float>(), Array.Empty<int>());
		}

		/// <summary>
		/// The normal is also split into triples, so a 3-float normal becomes one item.
		/// </summary>
		public static unsafe MeshHandle CreateTriangleMeshFromPlanarArea(float[] pVertices, float[] pNormal)
		{
			void* pMeshHandle = null;
			fixed (float* pverts = pVertices)
			fixed (float* pnorm = pNormal)
			{
				try
				{
					CreateTriangleMeshFromPlanarArea(new Array_float(pverts, pVertices.Length, 3), new Array_float(pnorm, pNormal.Length, 3), &pMeshHandle);
				}
				catch (Exception e)
				{
					ErrorHandling.DealMessageError(e);
				}
			}
			return new MeshHandle(pMeshHandle);
		}

		public static unsafe MeshHandle CreateTriangleMeshFromOutline(float[] pVertices, float[] pNormal)
		{
			void* pMeshHandle = null;
			fixed (float* pverts = pVertices)
			fixed (float* pnorm = pNormal)
			{
				try
				{
					CreateTriangleMeshFromOutline(new Array_float(pverts, pVertices.Length, 3), new Array_float(pnorm, pNormal.Length, 3), &pMeshHandle);
				}
				catch (Exception e)
				{
					ErrorHandling.DealMessageError(e);
				}
			}
			return new MeshHandle(pMeshHandle);
		}

		/// <summary>
		/// The memory pressure is refreshed only when the native update returns without throwing.
		/// </summary>
		public static unsafe void UpdateTriangleMesh(MeshHandle pMeshHandle, float[] pVertices, int[] pTriangles)
		{
			fixed (float* pverts = pVertices)
			fixed (int* ptris = pTriangles)
			{
				try
				{
					UpdateTriangleMesh((void*)pMeshHandle, new Array_float(pverts, pVertices.Length, 3), new Array_int(ptris, pTriangles.Length, 3));
					pMeshHandle.UpdateMemoryPressure();
				}
				catch (Exception e)
				{
					ErrorHandling.DealMessageError(e);
				}
			}
		}
		
		/// <summary>
		/// These match the native read signatures, so the extern overloads can be passed as method
		/// groups.
		/// </summary>
		internal unsafe delegate void ReadFloatsDelegate(void* pMeshHandle, Array_float* pOutVectors);

		internal unsafe delegate void ReadIntsDelegate(void* pMeshHandle, Array_int* pOutVectors);

		/// <summary>
		/// Starts from a zeroed Array_float with null data and count 0. If the native call throws,
		/// the caller gets that empty view, and disposing it would hit the Require check on a null
		/// pointer.
		/// </summary>
		internal static unsafe Array_float ReadTriangleMesh_Floats(IntPtr pMeshHandle, ReadFloatsDelegate pFunctionCall)
		{
			Array_float result = new Array_float();
			try
			{
				pFunctionCall(pMeshHandle.ToPointer(), &result);
			}
			catch (Exception exception)
			{
				ErrorHandling.DealMessageError(exception);
			}
			return result;
		}

		internal static unsafe Array_int ReadTriangleMesh_Ints(IntPtr pMeshHandle, ReadIntsDelegate pFunctionCall)
		{
			Array_int result = new Array_int();
			try
			{
				pFunctionCall(pMeshHandle.ToPointer(), &result);
			}
			catch (Exception exception)
			{
				ErrorHandling.DealMessageError(exception);
			}
			return result;
		}
		
		/// <summary>
		/// Casts each value bit for bit; in an unchecked context -1 becomes 4294967295.
		/// </summary>
		public static uint[] ToUnsigned(this int[] p)
		{
			var result = new uint[p.Length];
			for (int i = 0; i < p.Length; i++)
			{
				result[i] = (uint)p[i];
			}

			return result;
		}
	}
}
