/*
 * Repair helpers for native mesh handles. Bridging samples one edge loop, links each sample to the
 * nearest vertex of the other loop, then fills the new holes in a g3 copy and returns the patch as
 * a face selection. The Try wrappers log and swallow errors and return the same handle, so they
 * can be chained. ToCleanManifold repeats delete, fill, reduce and check for up to ten rounds. The
 * check also deletes artifacts, so it changes the mesh it tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using prirotra.DotNet;
using prirotra.Mesh.Sharp;
using prirotra.Mesh.Sharp.Editing;
using g3;
using static prirotra.DotNet.EnumerableExtensions;
using static prirotra.DotNet.TraceExtensions;

namespace prirotra.MeshGeometry3Sharp
{
    public static class MeshHandleExtensions
    {
        /// <summary>
        /// Bridges two topological related loops
        /// </summary>
        /// <param name="resultFaces">the result mesh and patch</param>
        /// <param name="strips">how many strips are used for propagation (tradeoff between performance and precision)</param>
        public static DMesh3 BridgeEdgeLoops_StripsFill(this MeshHandle mesh, EdgeLoop from, EdgeLoop to,
            out MeshFaceSelection resultFaces, int strips = 20)
        {
            var fromVertsSearch = from.Vertices.ToHashSet();
            var toVertsSearch = to.Vertices.ToHashSet();

            var toVerts = new HashSet<int>(strips);

            // bridge loops
            for (var i = 0; i < from.VertexCount; i += Math.Max(1, from.VertexCount / strips))
            {
                var fromVert = from.GetVertex(i);
                // Returns an index within the to loop, which is also what keeps the duplicate
                // check below per loop position.
                var toVert = to.FindNearestVertex(fromVert);

                // prevent duplicates
                if (toVerts.Contains(toVert))
                    continue;

                // Each from/to pair is flattened to six coordinates, x, y, z of each point, and
                // passes through single precision on the way.
                mesh.TriangleMeshHalfHoleToFullHole(new Vector3d[]
                {
                    fromVert,
                    to.GetVertex(toVert)
                }.SelectMany(t => t.ToDotNet().Flatten()).ToDoubleArray());

                toVerts.Add(toVert);
            }
            // bridge loops end

            var vertexBorder = prirotra.Mesh.Sharp.Mesh.ReadTriangleMeshVertexBorder(mesh.Value);
            var borderFaces = mesh.TriangleMeshSelectionVertexToFaceStrict(vertexBorder);

            var result = mesh.ToGeometry3Sharp();
            resultFaces = new MeshFaceSelection(result);
            // The patch selection starts from the faces that touch the border vertices and then
            // grows with each hole fill below.
            resultFaces.Select(borderFaces);

            var loopsNewHoles = new MeshBoundaryLoops(result, false)
            {
                EdgeFilterF = edgeId =>
                {
                    var edge = result.GetEdgeV(edgeId);
                    return fromVertsSearch.Contains(edge.a) || fromVertsSearch.Contains(edge.b) ||
                           toVertsSearch.Contains(edge.a) || toVertsSearch.Contains(edge.b);
                },

                SpanBehavior = MeshBoundaryLoops.SpanBehaviors.Ignore
            };
            loopsNewHoles.Compute();

            // fill them

            foreach (var item in loopsNewHoles.Loops)
            {
                var fill = new gs.MinimalHoleFill(result, item)
                {
                    DevelopabilityTolerance = 0.1
                };

                fill.Apply();

                // Adds the new fill triangles so the returned selection covers the whole bridge
                // patch.
                resultFaces.Select(fill.FillTriangles);
            }

            // fill end

            return result;
        }

        public static MeshHandle TryDeleteNonManifold(this MeshHandle mesh, int dilate = 0)
        {
            try
            {
                // An empty exception list means, unlike the biggest-hole variant, no hole is
                // spared.
                mesh.TriangleMeshRemoveNonManifoldWithoutBorder(new int[0], dilate);
            }
            catch (Exception e)
            {
                e.TraceErrorException();
            }

            return mesh;
        }

        public static MeshHandle MergeExactDuplicates(this MeshHandle mesh)
        {
            try
            {
                mesh.DeleteTriangleMeshExactDuplicateVertices();
            }
            catch (Exception e)
            {
                e.TraceErrorException();
            }

            return mesh;
        }

        public static MeshHandle TryDeleteSelfIntersections(this MeshHandle mesh)
        {
            try
            {
                prirotra.Mesh.Sharp.Abbreviations.DeleteSelfIntersections(mesh);
            }
            catch (Exception e)
            {
                e.TraceErrorException();
            }

            return mesh;
        }

        public static bool IsCleanManifold(this MeshHandle mesh, ManifoldDefinition definition)
        {
            try
            {
                // Artifact deletion happens before counting holes, so this check mutates the mesh
                // it inspects.
                mesh.DeleteAllArtifacts();

                // An open mesh with one hole passes when IsWithBoundary is set; two holes fail
                // either way, and a closed mesh must have none.
                var allowedNumberOfHoles = definition.IsWithBoundary ? 1 : 0;

                var holes = mesh.TriangleMeshDetectHoles();
                var intersections = mesh.TriangleMeshGetSelfIntersections();

                Trace.TraceInformation($"Manifold check: {holes.Length} holes, {allowedNumberOfHoles} allowed, {intersections.Length} intersections");

                if (intersections.Length == 0 &&
                    holes.Length <= allowedNumberOfHoles)
                {
                    // Orientation is tested only once holes and intersections pass; any exception
                    // makes the result false.
                    var correctOrientation = definition.IsWithBoundary
                        ? mesh.TriangleMeshIsManifoldWithBorder()
                        : mesh.TriangleMeshIsManifold();

                    Trace.TraceInformation($"Manifold check: orientation ok {correctOrientation}");

                    return correctOrientation;
                }
            }
            catch (Exception e)
            {
                e.TraceErrorException();
            }

            return false;
        }

        /// <summary>
        /// Automatically repairs a mesh.
        /// Do not expect any miracles. This method uses a very simple approach
        /// with only the most used repairing operations.
        /// </summary>
        public static MeshHandle ToCleanManifold(this MeshHandle mesh, ManifoldDefinition definition = null, IProgress<ProgressUpdate> progress = null)
        {
            return mesh.ToCleanManifold(CancellationToken.None, definition, progress);
        }

        /// <summary>
        /// Automatically repairs a mesh.
        /// Do not expect any miracles. This method uses a very simple approach
        /// with only the most used repairing operations.
        /// </summary>
        public static MeshHandle ToCleanManifold(this MeshHandle mesh, CancellationToken cancel, ManifoldDefinition definition = null, IProgress<ProgressUpdate> progress = null)
        {
            float d = 1;
            // Step weight d starts at 1 and halves after each failed round, so later rounds add
            // less progress.
            using (var p = new ProgressReporter(progress, 8))
            {

                Trace.TraceInformation("Starting automatic repair ...");

                // A missing definition gets defaults, and below its boundary threshold is derived
                // from the mesh each round.
                var def = definition ?? new ManifoldDefinition();

                DMesh3 smoothedMesh = null;

                int iterations;

                for (iterations = 0; iterations < 10; iterations++)
                {
                    Trace.TraceInformation($"Automatic repair iteration {iterations}...");

                    try
                    {
                        mesh = mesh
                            .TryDeleteSelfIntersections()
                            .TryDeleteNonManifold()
                            .DeleteAllArtifacts();
                        // Cancellation is rethrown past the filtered catch, so it leaves the
                        // method instead of being logged as a failed round.
                        cancel.ThrowIfCancellationRequested();
                        p.StepDone(d);

                        // fill holes 
                        try
                        {
                            smoothedMesh = mesh.ToGeometry3Sharp();

                            if (definition == null)
                                def.BoundaryMaxDimThreshold = def.IsWithBoundary
                                    ? smoothedMesh.CachedBounds.MaxDim * 0.5
                                    : double.PositiveInfinity;

                            smoothedMesh = smoothedMesh.FillAllHoles(def.BoundaryMaxDimThreshold);

                            // Hole filling replaces the handle with one rebuilt from the filled g3
                            // mesh, so callers must use the returned handle.
                            mesh = smoothedMesh.ToPrirotra();
                        }
                        catch (Exception e)
                        {
                            e.TraceErrorException();
                        }

                        cancel.ThrowIfCancellationRequested();
                        p.StepDone(d);

                        // remove very short edges and duplicates
                        try
                        {
                            // Reduce errors are logged and the round goes on to the check.
                            mesh.Reduce((float)def.MinimumEdgeLength, (float)def.Tolerance);
                        }
                        catch (Exception e)
                        {
                            e.TraceErrorException();
                        }

                        cancel.ThrowIfCancellationRequested();
                        p.StepDone(d);
                    }
                    catch (Exception e) when (!(e is OperationCanceledException))
                    {
                        e.TraceErrorException();
                    }

                    // check
                    var isCleanManifold = false;
                    try
                    {
                        isCleanManifold = mesh.IsCleanManifold(def);
                    }
                    catch (Exception e)
                    {
                        e.TraceErrorException();
                    }

                    p.StepDone(d);

                    if (isCleanManifold)
                        break;

                    d = d / 2;
                    // not good, try again ...
                }

                // Reaching 10 means no round broke out as clean; the last mesh is still returned.
                if (iterations == 10)
                    Trace.TraceError(
                        "The automatic repair could not fix the mesh.");

                Trace.TraceInformation("Automatic repair done.");

                return mesh;
            }
        }
    }
}
