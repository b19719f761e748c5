/*
 * Cuts a mesh along a path and returns the resulting path indices as a managed int array. The path
 * is given either as indices into a graph or as key points with normals. Both overloads follow the
 * same steps: pin the inputs, pass them as native array views, and receive an output array from
 * the native side. They then report the mesh's memory use again and convert the output while still
 * inside the pinned block.
 */
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp.Editing
{
    public static class Cut
    {
        [DllImport("at2meshdll.dll", EntryPoint = "?TriangleMeshCutAlongPath@at2mdll@@YAXPEAX0U?$Array@H@1@PEAU?$OutputArray@H@1@@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void TriangleMeshCutAlongPath(
            void* in_mesh, void* in_graph,
            Array_int in_path,
            Array_int* out_path);
        [DllImport("at2meshdll.dll", EntryPoint = "?TriangleMeshCutAlongPath@at2mdll@@YAXPEAXU?$Array@M@1@1PEAU?$OutputArray@H@1@@Z", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void TriangleMeshCutAlongPath(
            void* in_mesh, Array_float in_keypoints,
            Array_float in_normals,
            Array_int* out_path);

        public static unsafe int[] TriangleMeshCutAlongPath(MeshHandle mesh, GraphHandle graph, int[] pathInGraph)
        {
            fixed (int* p = pathInGraph)
            {
                Array_int path;
                TriangleMeshCutAlongPath(
                    mesh,
                    graph,
                    new Array_int(p, pathInGraph.Length, 1),
                    &path);
                // Memory pressure is refreshed before the output is converted, once the native cut
                // has returned.
                mesh.UpdateMemoryPressure();
                return path.ToSafeAndDispose();
            }
        }

        public static unsafe int[] TriangleMeshCutAlongPath(MeshHandle mesh, float[] pVertices, float[] pNormal)
        {
            fixed (float* pV = pVertices)
            fixed (float* pN = pNormal)
            {
                Array_int path;
                // Both flat float arrays are passed with their full float count and a component
                // width of 3, so each point and each normal takes three consecutive floats.
                TriangleMeshCutAlongPath(
                    mesh,
                    new Array_float(pV, pVertices.Length, 3),
                    new Array_float(pN, pNormal.Length, 3),
                    &path);
                mesh.UpdateMemoryPressure();
                return path.ToSafeAndDispose();
            }
        }
    }
}
