using HelixToolkit.SharpDX.Core;
using SharpDX;
using System;

using System.Linq;

using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.HelixSharpDx.Tools;

using prirotra.Mesh.Sharp;

namespace prirotra.MeshHelixSharpDx
{
    public static class SurfaceSeamExtensions
    {
        /// <summary>
        /// Projects a seam onto a graph embedding (e.g. a mesh surface).
        /// Implemented via <see cref="Graph.TriangleGraphFindPathDijkstra(GraphHandle, float[], out int[], out float[], out float[])"/>.
        /// </summary>
        /// <param name="model">A seam that needs projection</param>
        /// <param name="surface">The graph the seam is snapped onto</param>
        /// <returns>A seam where all points are on graph</returns>
        public static SurfaceSeam SampleAndSnap(this SurfaceSeam model, GraphHandle surface)
        {
            if (model.Points.Count < 2)
            {
                return model;
            }
            
            var _seamPositions = model.FlattenPositions().ToArray();

            try
            {
                Graph.TriangleGraphFindPathDijkstra(surface,
                                                    _seamPositions,
                                                    out var _surfaceIndices,
                                                    out var _surfacePositions,
                                                    out var _surfaceNormals);
                var _snappedSeam = new SurfaceSeam();
                _snappedSeam.Closed = model.Closed;
                for (int i = 0; i < _surfaceIndices.Length; i++)
                {
                    _snappedSeam.Points.Add(
                        new SurfaceSample()
                        {
                            Position = new Vector3(_surfacePositions[i * 3],
                                                   _surfacePositions[i * 3 + 1],
                                                   _surfacePositions[i * 3 + 2]),
                            Normal = new Vector3(_surfaceNormals[i * 3],
                                                 _surfaceNormals[i * 3 + 1],
                                                 _surfaceNormals[i * 3 + 2]),
                            Source = _surfaceIndices[i],
                        });
                }

                return _snappedSeam;
            }
            catch (Exception e)
            {
                ErrorHandling.DealMessageError(e);
            }

            return model;
        }

    }
}
