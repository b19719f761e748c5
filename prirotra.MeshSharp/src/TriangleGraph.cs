/*
 * Builds and queries a native graph over a mesh's triangles to find paths through key points.
 * CreateTriangleGraph returns a GraphHandle that deletes the graph through DeleteTriangleGraph and
 * tracks its reported memory size. UpdateTriangleGraph refreshes the graph from a mesh.
 * TriangleGraphFindPathDijkstra sends the key points and copies the resulting path indices,
 * positions and normals into managed arrays, freeing the native outputs.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp
{
    public static class Graph
    {
        [DllImport(Constants.LIBRARY_NAME, EntryPoint = "?CreateTriangleGraph@at2mdll@@YAXPEAXHPEAPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void CreateTriangleGraph(void* in_mesh, int in_subdiv, void** out_graphptr);

        [DllImport(Constants.LIBRARY_NAME, EntryPoint = "?DeleteTriangleGraph@at2mdll@@YAXPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void DeleteTriangleGraph(void* in_graphptr);

        [DllImport(Constants.LIBRARY_NAME, EntryPoint = "?UpdateTriangleGraph@at2mdll@@YAXPEAXH0@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void UpdateTriangleGraph(void* in_graph, int in_subdiv, void* in_mesh);

        [DllImport(Constants.LIBRARY_NAME, EntryPoint = "?TriangleGraphFindPathDijkstra@at2mdll@@YAXPEAXU?$Array@M@1@PEAU?$OutputArray@H@1@PEAU?$OutputArray@M@1@3@Z", CallingConvention = CallingConvention.Cdecl)]
        public static unsafe extern void TriangleGraphFindPathDijkstra(void* in_graph, Array_float in_keypoints, Array_int* out_path, Array_float* out_positions, Array_float* out_normals);

        [DllImport(Constants.LIBRARY_NAME, EntryPoint = "?GetTriangleGraphRequiredMemory@at2mdll@@YA_JPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
        public static unsafe extern long GetTriangleGraphRequiredMemory(void* in_graphptr);
        
        /// <summary>
        /// Unlike most wrappers in this library, failures are logged and rethrown, so no handle
        /// around a null graph is returned.
        /// </summary>
        public static unsafe GraphHandle CreateTriangleGraph(MeshHandle mesh, int subdiv)
        {
            void* result = null;
            try
            {
                CreateTriangleGraph((void*)mesh, subdiv, &result);
                mesh.UpdateMemoryPressure();
            }
            catch (Exception e)
            {
                ErrorHandling.DealMessageError(e);
                throw;
            }
            return new GraphHandle(result);
        }

        /// <summary>
        /// Serves as the GraphHandle delete action, and logs failures instead of throwing.
        /// </summary>
        public static unsafe void DeleteTriangleGraph(IntPtr graph)
        {
            try
            {
                DeleteTriangleGraph(graph.ToPointer());
            }
            catch (Exception e)
            {
                ErrorHandling.DealMessageError(e);
            }
        }

        /// <summary>
        /// Errors are logged and swallowed, and both handles' memory pressure is refreshed only
        /// when the native call returns.
        /// </summary>
        public static unsafe void UpdateTriangleGraph(GraphHandle graph, int subdiv, MeshHandle mesh)
        {
            try
            {
                UpdateTriangleGraph((void*)graph, subdiv, (void*)mesh);
                mesh.UpdateMemoryPressure();
                graph.UpdateMemoryPressure();
            }
            catch (Exception e)
            {
                ErrorHandling.DealMessageError(e);
            }
        }

        /// <summary>
        /// Key points are read in triples, so 6 floats are 2 points. There is no catch here, so
        /// native exceptions reach the caller. Each output is copied and then its native array is
        /// freed.
        /// </summary>
        public static unsafe void TriangleGraphFindPathDijkstra(GraphHandle graph, float[] keypoints, out int[] path, out float[] positions, out float[] normals)
        {
            path = null;
            positions = normals = null;
            Array_int pathArray;
            Array_float posArray, normArray;
            fixed (float* p = keypoints)
            {
                TriangleGraphFindPathDijkstra((void*)graph, new Array_float(p, keypoints.Length, 3), &pathArray, &posArray, &normArray);
            }

            path = pathArray.ToSafeAndDispose();
            positions = posArray.ToSafeAndDispose();
            normals = normArray.ToSafeAndDispose();
        }

        public static unsafe long GetTriangleGraphRequiredMemory(GraphHandle graph)
        {
            return GetTriangleGraphRequiredMemory((void*)graph);
        }
    }

    public class GraphHandle : HandleBase
    {
        public unsafe GraphHandle(void* graph) 
            : base(graph, Graph.DeleteTriangleGraph)
        {
            // Pressure is set as soon as the handle is created.
            UpdateMemoryPressure();
        }

        /// <summary>
        /// A zero pointer gives zero pressure. If the size query throws, pressure falls back to 128
        /// &lt;&lt; 20 = 134,217,728 bytes.
        /// </summary>
        public void UpdateMemoryPressure()
        {
            if (Value == IntPtr.Zero)
            {
                MemoryPressure = 0;
                return;
            }
            try
            {
                MemoryPressure = Graph.GetTriangleGraphRequiredMemory(this);
            }
            catch (Exception e)
            {
                ErrorHandling.DealMessageError(e);
                MemoryPressure = 128 << 20; // guess 128mb
            }
        }
    }
}
