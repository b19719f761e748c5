/*
 * Declares the native triangle-mesh functions and wraps them in managed helpers that pin arrays,
 * call the library and wrap returned pointers in MeshHandle. The create and update helpers log
 * failures without rethrowing, while combine and STL import and export throw through ThrowIfError.
 * Positions and normals travel as flat double arrays in groups of 3, and triangles as flat int
 * arrays of 3 indices each. Read-outs go through the delegate-based helpers, which return a
 * default array after logging a failed call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using prirotra.DotNet;
using Newtonsoft.Json;

namespace prirotra.Mesh.Sharp
{
	public static class Mesh
	{
		#region mesh combine
		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result
			CombineTriangleMeshes(
				void* in_mesh1,
				void* in_mesh2, 
				void** out_meshptr);
		#endregion
		
		#region mesh store & load
		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result
			StoreTriangleMeshToStlInMemory(
				void* in_meshptr,
				bool in_apply_stl_transformation,
				UnmanagedBuffer* out_buffer);

		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result
			CreateTriangleMeshImportFromStlInMemory(
				UnmanagedBuffer in_buffer,
				bool in_invert_stl_transformation,
				void** out_meshptr);
		#endregion
		#region mesh properties
		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result
			GetTriangleMeshRequiredMemory(
				IntPtr in_meshptr,
				long* out_memory);
		#endregion
		#region mesh creation etc
		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result
			CreateTriangleMesh(
				UnmanagedArray_double pVertices,
				UnmanagedArray_int pTriangles,
				void** pMeshHandlePointer);
		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result
			CreateTriangleMeshFromPlanarArea(
				UnmanagedArray_double pOutline,
				UnmanagedArray_double pNormal,
				void** pMeshHandlePointer);
		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result
			CreateTriangleMeshFromOutline(
				UnmanagedArray_double pOutline,
				UnmanagedArray_double pNormal,
				void** pMeshHandlePointer);

		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern Result
			DeleteTriangleMesh(nint pMeshHandle);
		
		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result
			UpdateTriangleMesh(
				void* pMeshHandle,
				UnmanagedArray_double pVertices,
				UnmanagedArray_int pTriangles);

		#region delegated mesh arrays read-outs
		/// <summary>
		/// These delegates let one helper run any pointer-taking read function with shared tracing
		/// and error handling.
		/// </summary>
		internal unsafe delegate Result
			ReadFloatsDelegate(void* pMeshHandle, UnmanagedArray_double* pOutVectors);
		internal unsafe delegate Result
			ReadIntsDelegate(void* pMeshHandle, UnmanagedArray_int* pOutVectors);
		#endregion
		#region mesh arrays read-outs
		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result
			ReadTriangleMeshVertexPosition(
				IntPtr pMeshHandle,
				UnmanagedArray_double* pOutPositions);
		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result
			ReadTriangleMeshVertexNormals(
				IntPtr pMeshHandle,
				UnmanagedArray_double* pOutNormals);
		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result
			ReadTriangleMeshTriangleIndices(
				void* pMeshHandle,
				UnmanagedArray_int* pOutIndices);

		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result
			ReadTriangleMeshVertexBorder(
				void* pMeshHandle,
				UnmanagedArray_int* pOutIndices);
		#endregion delegated mesh arrays read-outs
		/// <summary>
		/// Throws on a nonzero code, so a failed combine never produces a handle.
		/// </summary>
		public static unsafe MeshHandle CombineTriangleMeshes(MeshHandle a, MeshHandle b)
		{
			void *pOutTriMeshHandle;
			using (new ScopeTracer("CombineTriangleMeshes"))
				CombineTriangleMeshes((void*)a, (void*)b, &pOutTriMeshHandle)
					.ThrowIfError();
			return new MeshHandle(pOutTriMeshHandle);
		}
		/// <summary>
		/// Works as a left fold. An empty sequence returns null, a single mesh is returned as the
		/// same handle, and [a, b, c] becomes Combine(Combine(a, b), c), with each step creating a
		/// new handle.
		/// </summary>
		public static MeshHandle CombineTriangleMeshes(this IEnumerable<MeshHandle> meshes)
		{
			MeshHandle result = null;
			foreach (var mesh in meshes)
			{
				if (result == null)
					result = mesh;
				else
				{
					result = CombineTriangleMeshes(result, mesh);
				}
			}
			return result;
		}
		/// <summary>
		/// The flag goes straight to the native exporter, and the native buffer is turned into a
		/// byte array only after the call succeeds.
		/// </summary>
		public static unsafe byte[] ExportStl(this MeshHandle mesh, bool applyStlTransformation = true)
		{
			UnmanagedBuffer buf;
			using (new ScopeTracer("StoreTriangleMeshToStlInMemory"))
				StoreTriangleMeshToStlInMemory((void*)mesh, applyStlTransformation, &buf)
					.ThrowIfError();
			return buf.ToManaged();
		}

		/// <summary>
		/// The bytes are pinned only during the call; an empty array pins to a null pointer with
		/// length 0.
		/// </summary>
		public static unsafe MeshHandle
			ImportStl(byte[] bytes, bool revertStlTransformation = true)
		{
			void *mh;
			using (new ScopeTracer("CreateTriangleMeshImportFromStlInMemory"))
			fixed (byte* bptr = bytes)
			{
				CreateTriangleMeshImportFromStlInMemory(
					new UnmanagedBuffer(bptr, bytes.Length), 
					revertStlTransformation,
					&mh).ThrowIfError();
			}
			return new MeshHandle(mh);
		}
		
		
		/// <summary>
		/// Sends newValue's positions and indices into target's native mesh. KeepAlive keeps
		/// newValue reachable until the native call has returned, so it cannot be collected while
		/// its data is being read.
		/// </summary>
		public static unsafe void
		 SetMesh(MeshHandle target, MeshHandle newValue)
		{
			using(new ScopeTracer("UpdateTriangleMesh"))
				UpdateTriangleMesh(target.Value.ToPointer(), newValue.GetPositionsUnsafe(), newValue.GetIndicesUnsafe()).ThrowIfError();
			GC.KeepAlive(newValue);
			target.UpdateMemoryPressure();
		}

		public static unsafe UnmanagedArray_int
			ReadTriangleMeshTriangleIndices(IntPtr pMeshHandle)
		{
			return ReadTriangleMesh_Ints(pMeshHandle,
				ReadTriangleMeshTriangleIndices,
				nameof(ReadTriangleMeshTriangleIndices));
		}

		/// <summary>
		/// The triangle-index read-out above returns the native array as is; this border read-out
		/// converts it to int[] at once.
		/// </summary>
		public static unsafe int[]
			ReadTriangleMeshVertexBorder(IntPtr pMeshHandle)
		{
			return ReadTriangleMesh_Ints(pMeshHandle, 
				ReadTriangleMeshVertexBorder,
				nameof(ReadTriangleMeshVertexBorder)).ToManaged(false);
		}
		/// <summary>
		/// Both arrays are read in groups of 3: three coordinates per vertex and three vertex
		/// indices per triangle. On failure the error is logged and a handle around a null pointer
		/// is returned.
		/// </summary>
		public static unsafe MeshHandle
			CreateTriangleMesh(double[] pVertices, int[] pTriangles)
		{
			void* p = null;
			try
			{
				using(new ScopeTracer("CreateTriangleMesh"))
				fixed (int* indicesPtr = pTriangles)
				fixed (double* vectorsPtr = pVertices)
					CreateTriangleMesh(
						pVertices.ToUnmanaged(vectorsPtr, 3),
						pTriangles.ToUnmanaged(indicesPtr, 3),
						&p
					).ThrowIfError();
			}
			catch (Exception e)
			{
				e.TraceErrorException();
			}

			return new MeshHandle(p);
		}

		/// <summary>
		/// Builds the mesh from empty arrays, which fixed pins to null pointers of length 0.
		/// </summary>
		public static MeshHandle CreateTriangleMesh()
		{
			return CreateTriangleMesh(
				new double[] { },
				new int[] { });
		}

		/// <summary>
		/// Both the outline points and pNormal are passed in groups of 3. Errors are logged, and a
		/// handle around a null pointer is returned.
		/// </summary>
		public static unsafe MeshHandle CreateTriangleMeshFromPlanarArea(double[] pVertices, double[] pNormal)
		{
			void *p = null;
			try
			{
				using(new ScopeTracer("CreateTriangleMeshFromPlanarArea"))
				fixed (double* pVectorsPtr = pVertices, pNormalPtr = pNormal)
					CreateTriangleMeshFromPlanarArea(
						pVertices.ToUnmanaged(pVectorsPtr, 3),
						pNormal.ToUnmanaged(pNormalPtr, 3),
						&p).ThrowIfError();
			}
			catch (Exception e)
			{
				e.TraceErrorException();
			}

			return new MeshHandle(p);
		}

		/// <summary>
		/// Follows the same pattern as the planar-area variant, but calls the outline function
		/// instead.
		/// </summary>
		public static unsafe MeshHandle CreateTriangleMeshFromOutline(double[] pVertices, double[] pNormal)
		{
			void *p = null;
			try
			{
				using(new ScopeTracer("CreateTriangleMeshFromOutline"))
				fixed (double* pVectorsPtr = pVertices, pFloatsOut = pNormal)
					CreateTriangleMeshFromOutline(
						pVertices.ToUnmanaged(pVectorsPtr, 3),
						pNormal.ToUnmanaged(pFloatsOut, 3), &p)
						.ThrowIfError();
			}
			catch (Exception e)
			{
				e.TraceErrorException();
			}

			return new MeshHandle(p);
		}
		/// <summary>
		/// Memory pressure is refreshed only when the update succeeds. A failure is logged and the
		/// method returns normally.
		/// </summary>
		public static unsafe void
			UpdateTriangleMesh(MeshHandle pMeshHandle, double[] pVertices, int[] pTriangles)
		{
			try
			{
				using(new ScopeTracer("UpdateTriangleMesh"))
				fixed (int* trianglesPtr = pTriangles)
				fixed (double* verticesPtr = pVertices)
					UpdateTriangleMesh(
						(void*)pMeshHandle,
						pVertices.ToUnmanaged(verticesPtr, 3),
						pTriangles.ToUnmanaged(trianglesPtr, 3))
						.ThrowIfError();
				pMeshHandle.UpdateMemoryPressure();
			}
			catch (Exception e)
			{
				e.TraceErrorException();
			}
		}

		/// <summary>
		/// Since ua starts as default, a failed call returns that default array after logging
		/// instead of throwing.
		/// </summary>
		internal static unsafe UnmanagedArray_double
			ReadTriangleMesh_Floats(IntPtr pMeshHandle, ReadFloatsDelegate pFunctionCall, string functionName)
		{
			UnmanagedArray_double ua = default;
			try
			{
				using(new ScopeTracer(functionName))
					pFunctionCall(pMeshHandle.ToPointer(), &ua).ThrowIfError();
			}
			catch (Exception e)
			{
				e.TraceErrorException();
			}

			return ua;
		}

		/// <summary>
		/// Integer counterpart of ReadTriangleMesh_Floats, with the same default-on-failure result.
		/// </summary>
		internal static unsafe UnmanagedArray_int
			ReadTriangleMesh_Ints(IntPtr pMeshHandle, ReadIntsDelegate pFunctionCall, string functionName)
		{
			UnmanagedArray_int ua = default;
			try
			{
				using (new ScopeTracer(functionName))
					pFunctionCall(pMeshHandle.ToPointer(), &ua).ThrowIfError();
			}
			catch(Exception e)
			{
				e.TraceErrorException();
			}
			return ua;
		}

		/// <summary>
		/// Each element is cast, so in an unchecked context a negative value such as -1 becomes
		/// 4294967295.
		/// </summary>
		public static uint[] ToUnsigned(this int[] p)
		{
			var u = new uint[p.Length];
			for (int i = 0; i < p.Length; i++)
			{
				u[i] = (uint) p[i];
			}
			return u;
		}
	}
	#endregion
}
