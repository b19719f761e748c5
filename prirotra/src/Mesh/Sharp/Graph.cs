/*
 * Wraps a native triangle graph built from a mesh and runs Dijkstra path searches over it.
 * GraphHandle gives HandleBase the native functions for deletion and memory size. Graph creates
 * the handle from a mesh, rebuilds it from a mesh with UpdateTriangleGraph, and turns found paths
 * into managed arrays. A graph must be created before it is updated or searched.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;


namespace prirotra.Mesh.Sharp
{
	public class GraphHandle : HandleBase
	{
		/// <summary>
		/// HandleBase uses these two members to query the graph's native memory size and to delete
		/// it.
		/// </summary>
		protected override unsafe HandleBase.GetLongFunc UnmanagedRequiredMemoryAction => Graph.GetTriangleGraphRequiredMemory;

		protected override Func<IntPtr, Result> UnmanagedDeleteAction =>
			Graph.DeleteTriangleGraph;

		public unsafe GraphHandle(void* graph) : base(new IntPtr(graph))
		{
		}
	}

	public static class Graph
	{
		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result CreateTriangleGraph(void* in_mesh, int in_subdiv, void** out_graphptr);

		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Result DeleteTriangleGraph(IntPtr in_graphptr);

		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result UpdateTriangleGraph(void* in_graph, int in_subdiv, void* in_mesh);

		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result TriangleGraphFindPathDijkstra(void* in_graph,
			UnmanagedArray_double in_keypoints, UnmanagedArray_int* out_path, UnmanagedArray_double* out_positions,
			UnmanagedArray_double* out_normals);
		
		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result GetTriangleGraphRequiredMemory(IntPtr in_graphptr, long* out_memory);

		/// <summary>
		/// Errors, including a returned error code, are logged and rethrown, so no handle wraps a
		/// null pointer.
		/// </summary>
		public static unsafe GraphHandle CreateTriangleGraph(this MeshHandle mesh, int subdiv = 0)
		{
			void* outGraphPtr = null;
			try
			{
				using (new ScopeTracer("CreateTriangleGraph"))
					CreateTriangleGraph((void*)mesh, subdiv, &outGraphPtr).ThrowIfError();
				mesh.UpdateMemoryPressure();
			}
			catch (Exception e)
			{
				e.TraceErrorException();
				throw;
			}

			return new GraphHandle(outGraphPtr);
		}

		/// <summary>
		/// Unlike creation, a failure here is logged but not rethrown, and memory pressure is then
		/// left as it was for both handles.
		/// </summary>
		public static unsafe void UpdateTriangleGraph(GraphHandle graph, int subdiv, MeshHandle mesh)
		{
			try
			{
				using (new ScopeTracer("UpdateTriangleGraph"))
					UpdateTriangleGraph((void*)graph, subdiv, (void*)mesh).ThrowIfError();
				mesh.UpdateMemoryPressure();
				graph.UpdateMemoryPressure();
			}
			catch (Exception e)
			{
				e.TraceErrorException();
			}
		}

		/// <summary>
		/// The keypoints are passed in groups of 3 values per point. The three native result arrays
		/// are converted only after ThrowIfError passes, so on error the exception leaves the
		/// method before any result is built.
		/// </summary>
		public static unsafe void TriangleGraphFindPathDijkstra(GraphHandle graph, double[] keypoints, out int[] path,
			out double[] positions, out double[] normals)
		{
			path = null;
			positions = normals = null;
			UnmanagedArray_int pathUa;
			UnmanagedArray_double positionsUa, normalsUa;
			using (new ScopeTracer("TriangleGraphFindPathDijkstra"))
				fixed (double* triangleNormalPtr = keypoints)
				{
					TriangleGraphFindPathDijkstra(
						(void*)graph,
						keypoints.ToUnmanaged(triangleNormalPtr, 3),
						&pathUa, &positionsUa, &normalsUa
					).ThrowIfError();
				}
			path = pathUa.ToManaged();
			positions = positionsUa.ToManaged();
			normals = normalsUa.ToManaged();
		}
	}
}
