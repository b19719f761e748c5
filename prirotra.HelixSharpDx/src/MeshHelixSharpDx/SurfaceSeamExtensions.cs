/*
 * Snaps a seam onto a surface graph. The seam's positions are flattened to doubles and handed to a
 * native Dijkstra path search. The returned nodes, with their positions and normals, become the
 * samples of a new seam. Failures are traced and leave the input seam as the result.
 */
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using System;
using System.Linq;

namespace prirotra.MeshHelixSharpDx
{
    public static class SurfaceSeamExtensions
    {
        public static SurfaceSeam SampleAndSnap(this SurfaceSeam model, Mesh.Sharp.GraphHandle surface)
        {
            // With fewer than two points there is no path to search, so the same instance is
            // returned unchanged.
            if (model.Points.Count < 2)
            {
                return model;
            }

            var positionsFlattened = model.FlattenPositions().ToDoubleArray();

            try
            {
                Mesh.Sharp.Graph.TriangleGraphFindPathDijkstra(surface, positionsFlattened, out var endNodes, out var outPositions, out var outNormals);
                var result = new SurfaceSeam()
                {
                    Closed = model.Closed
                };

                // Each output array holds three doubles per path node; node 2, for example, reads
                // elements 6, 7 and 8 of both outPositions and outNormals.
                for (int i = 0; i < endNodes.Length; ++i)
                {
                    result.Points.Add(new SurfaceSample
                    {
                        Position = new SharpDX.Vector3(
                            (float)outPositions[i * 3 + 0],
                            (float)outPositions[i * 3 + 1],
                            (float)outPositions[i * 3 + 2]),
                        Normal = new SharpDX.Vector3(
                            (float)outNormals[i * 3 + 0],
                            (float)outNormals[i * 3 + 1],
                            (float)outNormals[i * 3 + 2]),
                        Source = endNodes[i],
                    });
                }

                return result;
            }
            catch (Exception e)
            {
                e.TraceErrorException();
            }

            // Reached only after a caught exception; the caller then gets the unsnapped input
            // seam.
            return model;
        }
    }
}
