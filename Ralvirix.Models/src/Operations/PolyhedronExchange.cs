/*
 * Moves triangle meshes and coloured point clouds between files or zip archive entries and the
 * program's mesh handle and SharpDX point geometry types. Imports go first through an Assimp
 * context in TryImportFileFromStream. When that yields no scene, PLY input is re-read from the
 * rewound stream with the HelixToolkit PlyReader. Formats whose hint contains stl or ply then get
 * the axis rotation (x, y, z) to (x, z, -y), and meshes are cleaned up before they are returned.
 * Obsolete helpers convert HelixToolkit meshes to and from Assimp scenes, applying the inverse
 * rotation on export, and SetupLogging routes Assimp log messages to Trace.
 */
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using Assimp;
using HelixToolkit.SharpDX.Core;
using HelixToolkit.Wpf;
using SharpDX;
using Ralvirix.Environment;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using static HelixToolkit.Wpf.PlyReader;
using Mesh = prirotra.Mesh.Sharp.Mesh;
using MeshGeometry3D = HelixToolkit.SharpDX.Core.MeshGeometry3D;
using Vector3 = SharpDX.Vector3;

namespace Ralvirix.Models.Operations
{
    public static class PolyhedronExchange
    {
        /// <summary>
        /// Export only triangulates, so every face written to the blob has three indices.
        /// </summary>
        const PostProcessSteps _ExporterPostProcessSteps =
            PostProcessSteps.Triangulate;

        /// <summary>
        /// Triangulate keeps every imported face at three indices, which ToPrirotra relies on when
        /// it hands the flat index list to Mesh.CreateTriangleMesh.
        /// </summary>
        const PostProcessSteps _ImporterPostProcessSteps =
        PostProcessSteps.Triangulate |
        PostProcessSteps.ValidateDataStructure | // Overall data integrity. Ensures that all pointers are valid, indices are valid, face indices are valid
        PostProcessSteps.OptimizeMeshes | //reduces mesh count
        PostProcessSteps.OptimizeGraph; //reduce scene tree

        /// <summary>
        /// Rotates every point in place from (x, y, z) to (x, z, -y); for example, (1, 2, 3)
        /// becomes (1, 3, -2). AssimpVectorsToHelixVectors applies the same mapping, and
        /// HelixVectorsToAssimpVectors undoes it.
        /// </summary>
        public static void FixFromManufacturingIndustry(PointGeometry3D scene)
        {
            for (int i = 0; i < scene.Positions.Count; i++)
            {

                var p = scene.Positions[i];
                scene.Positions[i] = new Vector3(p.X, p.Z, -p.Y);
            }
        }
        [Obsolete]
        public static void FixFromManufacturingIndustry(Scene scene)
        {
            //"Change the y vertex order to xzy" https://forum.unity.com/threads/import-stl-file.556477/
            foreach (var m in scene.Meshes)
            {

                // Same (x, y, z) to (x, z, -y) rotation as the point overload, applied to every
                // vertex of every mesh in the Assimp scene.
                for (int i = 0; i < m.Vertices.Count; i++)
                {

                    var p = m.Vertices[i];
                    m.Vertices[i] = new System.Numerics.Vector3(p.X, p.Z, -p.Y);
                }
            }
        }
        /// <summary>
        /// uses side effects
        /// </summary>
        /// <param name="scene"></param>
        public static void FixFromManufacturingIndustry(MeshHandle scene)
        {
            //"Change the y vertex order to xzy" https://forum.unity.com/threads/import-stl-file.556477/

            var positions = scene.GetPositionsCopy();
            // Positions arrive as a flat array x0, y0, z0, x1, and so on, so the length must split
            // into whole triplets before the loop indexes i * 3 + 2.
            ErrorHandling.Require(positions.Length % 3 == 0, "positions are 3D vectors");

            for (int i = 0; i < positions.Length / 3; i++)
            {
                var yIndex = i * 3 + 1;
                var zIndex = i * 3 + 2;

                // y is saved before slot y is overwritten with z; without the temporary, the new z
                // would be -z instead of -y. Triplet (1, 2, 3) becomes (1, 3, -2).
                var y = positions[yIndex];

                positions[yIndex] = positions[zIndex];
                positions[zIndex] = -y;
            }

            // Works on copies, so the rotation only reaches the mesh when the positions are
            // written back together with the unchanged indices.
            Mesh.UpdateTriangleMesh(scene, positions, scene.GetIndicesCopy());
        }
        public static bool FormatIsFromManufacturingIndustry(string formatHint)
        {
            // Substring match, case-insensitive, so hints such as "stlb", ".PLY" or "stl" all
            // select the axis rotation; a null hint throws.
            return formatHint.Contains("stl", StringComparison.InvariantCultureIgnoreCase) || formatHint.Contains("ply", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Yields the coordinates in X, Y, Z order, which is the flat layout
        /// Mesh.CreateTriangleMesh receives from ToPrirotra.
        /// </summary>
        public static IEnumerable<double> Flatten(this Point3D p)
        {
            yield return p.X;
            yield return p.Y;
            yield return p.Z;
        }
        public static MeshHandle ToPrirotra(this System.Windows.Media.Media3D.MeshGeometry3D mesh)
        {
            // Each WPF position becomes three doubles, so vertex k occupies slots 3k to 3k + 2,
            // matching the indices copied on the next line.
            var vertices = mesh.Positions.SelectMany(t => t.Flatten()).ToArray();
            var indices = mesh.TriangleIndices.ToArray();
            return Mesh.CreateTriangleMesh(vertices, indices);
        }
        public static MeshHandle ToPrirotra(this Scene p)
        {
            // Each Assimp mesh becomes its own handle, and the handles are merged into one; an
            // empty scene is rejected first.
            ErrorHandling.Require(p.MeshCount > 0, "Assimp scene has at least 1 mesh");

            return Mesh.CombineTriangleMeshes(p.Meshes.Select(t => t.ToPrirotra()));
        }

        public static MeshHandle ToPrirotra(this Assimp.Mesh p)
        {
            ErrorHandling.Require(p.HasVertices, "Assimp mesh has vertices");
            ErrorHandling.Require(p.HasFaces, "Assimp mesh has faces");
            // GetIndices flattens the faces into one list, which is triangles only because the
            // importer steps include Triangulate.
            return Mesh.CreateTriangleMesh(p.Vertices.Flatten().ToDoubleArray(), p.GetIndices().ToArray());
        }
        /// <summary>
        /// Concatenates X, Y, Z of each vector in list order, giving 3 × Count floats.
        /// </summary>
        public static IEnumerable<float> Flatten(this List<System.Numerics.Vector3> p)
        {
            foreach (var v in p)
            {
                yield return v.X;
                yield return v.Y;
                yield return v.Z;
            }
        }

        /// <summary>
        /// Returns the factor that turns a PLY colour value into a 0 to 1 channel. Float types pass
        /// through unchanged. The listed integer types, Unknown and any other type are divided by
        /// 255, so a Uint8 value of 255 becomes 1.0 and 128 becomes about 0.502.
        /// </summary>
        public static float Scale(this PlyDataTypes type)
        {
            switch (type)
            {
                case PlyDataTypes.Float32:
                case PlyDataTypes.Double64:
                case PlyDataTypes.Float64:
                    return 1f;
                case PlyDataTypes.Int8:
                case PlyDataTypes.Int16:
                case PlyDataTypes.Int32:
                case PlyDataTypes.Uint8:
                case PlyDataTypes.Uint16:
                    return 1.0f / byte.MaxValue;
                case PlyDataTypes.Unknown:
                    break;
                default:
                    break;
            }

            return 1.0f / byte.MaxValue;
        }

        /// <summary>
        /// Fallback mesh import through HelixToolkit's PlyReader. Cancellation is checked only
        /// between load, mesh creation and conversion, not inside them.
        /// </summary>
        public static MeshHandle ImportPlyAlternative(Stream stream, CancellationToken cancel)
        {
            PlyReader p = new PlyReader();
            // Clears the reader's default material before loading.
            p.DefaultMaterial = null;
            p.Load(stream);
            cancel.ThrowIfCancellationRequested();
            var mesh = p.CreateMeshGeometry3D();
            cancel.ThrowIfCancellationRequested();

            return mesh.ToPrirotra();
        }
        public static PointGeometry3D ImportColoredPointsPlyAlternative(Stream stream, CancellationToken cancel)
        {
            var g = new PointGeometry3D()
            {
                Positions = new Vector3Collection(),
                Colors = new Color4Collection()
            };
            PlyReader p = new PlyReader();
            p.DefaultMaterial = null;
            p.Load(stream);
            // Reads the raw "vertex" element directly, because this path needs per-vertex colour
            // properties as well as positions.
            var vertexs = p.Body.Find(item => item.Name == "vertex");
            ErrorHandling.Require(vertexs, "vertex element exists");
            ErrorHandling.Require(vertexs.Count > 0, "vertex element has data");
            foreach (var verStrconver in vertexs.Instances)
            {
                var ver = verStrconver.ToList();
                var x = ver.Find(item => !item.IsList && item.Name == "x");
                var y = ver.Find(item => !item.IsList && item.Name == "y");
                var z = ver.Find(item => !item.IsList && item.Name == "z");
                // A vertex missing any of x, y or z is skipped entirely: no position and no colour
                // are added, so Positions and Colors stay the same length.
                if (x != null && y != null && z != null)
                {
                    // A property with a null value is read as 0.
                    var X = float.Parse(x.Value?.ToString() ?? "0");
                    var Y = float.Parse(y.Value?.ToString() ?? "0");
                    var Z = float.Parse(z.Value?.ToString() ?? "0");
                    g.Positions.Add(new Vector3(X, Y, Z));
                    // The colour starts as white and stays white unless all three channels are
                    // found and parse; any exception while reading them is swallowed.
                    var color = Color4.White;
                    try
                    {
                        // Matches the first non-list property whose name starts with r, g or b, so
                        // names such as "red" or "r" both qualify.
                        var r = ver.Find(item => !item.IsList && item.Name.StartsWith('r'));
                        var gre = ver.Find(item => !item.IsList && item.Name.StartsWith('g'));
                        var b = ver.Find(item => !item.IsList && item.Name.StartsWith('b'));
                        if (r != null && gre != null && b != null)
                        {
                            // Each parsed value is multiplied by its type's Scale; a Uint8 value
                            // of 200 gives about 0.784.
                            color.Red = float.Parse(r.Value.ToString()) * r.Type.Scale();
                            color.Green = float.Parse(gre.Value.ToString()) * gre.Type.Scale();
                            color.Blue = float.Parse(b.Value.ToString()) * b.Type.Scale();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    g.Colors.Add(color);
                }
            }
            return g;
        }


        /// <summary>
        /// Returns true only if the decrypted archive opens and contains the entry at the exact
        /// given path. Any exception is traced and reported as false instead of thrown.
        /// </summary>
        public static bool CanLoadArchiveMesh(string archivePath, string entryPath)
        {
            try
            {
                using (ZipArchive archive = ArchiveAccess.Decrypted(archivePath))

                {
                    return archive.GetEntry(entryPath) != null;
                }
            }
            catch (Exception e)
            {
                e.TraceError();
            }
            return false;
        }

        public static MeshHandle LoadArchiveMesh(string archivePath, string entryPath)
        {
            using (ZipArchive archive = ArchiveAccess.Decrypted(archivePath))
            {
                // FileMeta splits the entry path, so the lookup uses file.Path and the format hint
                // passed to Import comes from file.Extension.
                FileMeta file = new FileMeta(entryPath);
                ZipArchiveEntry entry = archive.GetEntry(file.Path);
                if (entry == null)
                    throw new ArgumentException($"entry \"{entryPath}\" not found in mesh archive \"{archivePath}\"");

                // The entry is copied into a MemoryStream because the import fallback rewinds with
                // stream.Position = 0, which needs a seekable stream.
                using (Stream entryStream = entry.Open())
                using (var buffer = new MemoryStream())
                {
                    entryStream.CopyTo(buffer);
                    buffer.Position = 0;
                    return Import(buffer, file.Extension);
                }

            }
        }

        [Obsolete]
        public static byte[] Export(this MeshGeometry3D pGeometry, string exportFormatId = "stlb")
        {
            using (var vExporter = CreateContext())
            {

                var vScene = HelixMeshToAssimpScene(pGeometry);
                var vExport = vExporter.ExportToBlob(vScene, exportFormatId, _ExporterPostProcessSteps);
                ErrorHandling.Require(vExport.HasData, "export successful");
                return vExport.Data;
            }
        }

        [Obsolete]
        public static void Export(this MeshGeometry3D pGeometry, FileMeta pTarget, string exportFormatId =
                  "stlb")
        {
            try
            {
                var vData = Export(pGeometry, exportFormatId);
                // FileMode.Create overwrites an existing target file. Failures from export or
                // writing are passed to DealMessageError rather than thrown, so callers get no
                // exception.
                using (FileStream vStream = new FileStream(pTarget.PathAbsolute, FileMode.Create))
                {
                    vStream.Write(vData, 0, vData.Length);
                }
            }
            catch (Exception ex)
            {
                ex.DealMessageError(1);
            }


        }
        /// <summary>
        /// Returns null instead of throwing when Assimp cannot read the stream, after reporting the
        /// exception through DealMessageInfo. The callers use that null as the signal to try the
        /// PLY fallback.
        /// </summary>
        static Scene TryImportFileFromStream(Stream stream, string formatHint)
        {
            Scene vResult = null;
            try
            {
                using (var vCtx = CreateContext())
                {

                    vResult = vCtx.ImportFileFromStream(stream, _ImporterPostProcessSteps, formatHint);

                    // Only an exact "stl" hint, compared case-insensitively, has its vertex colour
                    // channels cleared, so HasColors reports false for such files; "stlb" does not
                    // match here.
                    if (formatHint.Equals("stl", StringComparison.InvariantCultureIgnoreCase))
                    {
                        foreach (var mesh in vResult.Meshes)
                        {
                            foreach (var channel in mesh.VertexColorChannels)
                            {
                                channel.Clear();
                            }
                        }
                    }
                }


            }
            catch (Exception e)
            {
                e.DealMessageInfo();
            }

            return vResult;
        }

        public static MeshHandle Import(Stream fromStream,
            string formatHint)
        {
            // Synchronous entry point; it cannot be cancelled and discards the colour flag.
            return ImportNotWeird(fromStream, formatHint, CancellationToken.None, out var _);
        }
        public static MeshHandle Import(FileMeta scan)
        {
            using (FileStream stream = File.OpenRead(scan.PathAbsolute))
            {
                return Import(stream, scan.Extension);
            }
        }
        public static PointGeometry3D ImportColoredPoints(FileMeta scan)
        {
            using (FileStream stream = File.OpenRead(scan.PathAbsolute))
            {
                return ImportColoredPoints(stream, scan.Extension, CancellationToken.None);
            }
        }
        public static async Task<(MeshHandle Geometry, bool HasColors)> ImportAsync(FileMeta scan, CancellationToken cancel)
        {
            // hasColors is captured by the lambda and written by the out parameter on the worker
            // thread; it is read only after the await, when the assignment has completed.
            bool hasColors = false;
            var neu = await Task.Run(() =>
            {
                using (FileStream stream = File.OpenRead(scan.PathAbsolute))
                {
                    var g = ImportNotWeird(stream, scan.Extension, cancel, out hasColors);
                    return g;
                }
            }, cancel);
            return (neu, hasColors);
        }
        public static async Task<PointGeometry3D> ImportColoredPointsAsync(FileMeta scan, CancellationToken cancel)
        {
            return await Task.Run(() =>
            {
                using (FileStream stream = File.OpenRead(scan.PathAbsolute))
                {
                    var g = ImportColoredPoints(stream, scan.Extension, cancel);
                    return g;
                }
            }, cancel);
        }
        /// <summary>
        /// Runs the full mesh import pipeline: Assimp, then the PLY fallback, then the axis
        /// rotation for stl or ply hints, then cleanup. hasColors is true when any Assimp mesh has
        /// a colour channel.
        /// </summary>
        public static MeshHandle ImportNotWeird(Stream stream, string formatHint, CancellationToken cancel, out bool hasColors)
        {
            MeshHandle meshGeometry = null;
            hasColors = false;
            var vScene = TryImportFileFromStream(stream, formatHint);
            cancel.ThrowIfCancellationRequested();

            if (vScene != null)
            {
                hasColors = vScene.HasColors();
                meshGeometry = vScene.ToPrirotra();
            }
            else //failed to import with ASSIMP
            {
                ErrorHandling.MessageInfo("assimp import failed. trying alternative");
                // Only PLY has a second reader, so any other format that Assimp rejected ends the
                // import here.
                ErrorHandling.Require(formatHint.Contains("ply", StringComparison.InvariantCultureIgnoreCase), "Failed import must be a ply file. There is no alternative import for " + formatHint);
                // Set without inspecting the file, because the fallback reader does not report
                // whether colours were present.
                hasColors = true; //there are valid ply files with colors
                // Rewinds the stream after Assimp consumed it; this throws on a stream that cannot
                // seek.
                stream.Position = 0;
                meshGeometry = ImportPlyAlternative(stream, cancel);
            }
            cancel.ThrowIfCancellationRequested();
            if (FormatIsFromManufacturingIndustry(formatHint))
            {
                try
                {
                    // Rotation and cleanup failures are reported but not rethrown, so the caller
                    // still gets a mesh, possibly unrotated or uncleaned.
                    FixFromManufacturingIndustry(meshGeometry);
                }
                catch (Exception e)
                {
                    e.DealMessageError();
                }

            }
            cancel.ThrowIfCancellationRequested();
            try
            {
                meshGeometry.CleanupAfterImport();
            }
            catch (Exception e)
            {
                e.DealMessageError();
            }

            return meshGeometry;
        }
        public static PointGeometry3D ImportColoredPoints(Stream stream, string formatHint, CancellationToken cancel)
        {
            PointGeometry3D result = null;
            var vScene = TryImportFileFromStream(stream, formatHint);
            cancel.ThrowIfCancellationRequested();
            if (vScene != null)
            {
                // Assimp path: meshes without colour channels contribute white points.
                result = vScene.ToSharpDxColoredPoints();
            }
            else //failed to import with ASSIMP
            {
                ErrorHandling.MessageInfo("assimp import failed. trying alternative");
                ErrorHandling.Require(formatHint.Contains("ply", StringComparison.InvariantCultureIgnoreCase), "Failed import must be a ply file. There is no alternative import for " + formatHint);
                stream.Position = 0;
                result = ImportColoredPointsPlyAlternative(stream, cancel);
            }
            cancel.ThrowIfCancellationRequested();
            if (FormatIsFromManufacturingIndustry(formatHint))
            {
                try
                {
                    FixFromManufacturingIndustry(result);
                }
                catch (Exception e)
                {
                    e.DealMessageError();
                }

            }

            cancel.ThrowIfCancellationRequested();
            // Fails unless fewer than 90% of the points are near-white, with every channel above
            // 0.9. With 100 points, 89 white passes and 90 white fails. An empty result fails too,
            // since 0 < 0 is false, and a colourless Assimp file is rejected because its points
            // are all white.
            ErrorHandling.Require(result.Colors.Count(t => t.Red > 0.9f && t.Green > 0.9f && t.Blue > 0.9f) < result.Colors.Count * 0.9f, "most colours are not white");
            return result;
        }

        [Obsolete]
        static Scene HelixMeshToAssimpScene(MeshGeometry3D p)
        {
            // Builds a minimal scene: one root node that points at mesh 0, and one default
            // material that the mesh references as index 0.
            var vRes = new Scene();
            vRes.RootNode = new Node();
            vRes.RootNode.MeshIndices.Add(0);

            var vMesh = new Assimp.Mesh();
            ErrorHandling.Require(vMesh.Vertices, "Assimp mesh has Vertices list");
            // Positions and normals go through the inverse rotation (x, y, z) to (x, -z, y); for
            // example, (1, 3, -2) goes back to (1, 2, 3).
            HelixVectorsToAssimpVectors(vMesh.Vertices, p.Positions);
            // Groups the flat Helix index list into faces of three indices each.
            ErrorHandling.Require(vMesh.SetIndices(p.Indices.ToArray(), 3), "can set mesh indices");
            ErrorHandling.Require(vMesh.Normals, "Assimp mesh has Normals list");
            HelixVectorsToAssimpVectors(vMesh.Normals, p.Normals);
            ErrorHandling.Require(vRes.Materials, "Assimp scene has Materials list");
            vRes.Materials.Add(new Assimp.Material());
            vMesh.MaterialIndex = 0;

            ErrorHandling.Require(vRes.Meshes, "Assimp scene has Meshes list");
            vRes.Meshes.Add(vMesh);
            return vRes;
        }

        static void HelixVectorsToAssimpVectors(List<System.Numerics.Vector3> pOut, Vector3Collection p)
        {
            // Reuses one struct value; Add stores a copy, so overwriting its fields on the next
            // iteration does not change earlier entries.
            System.Numerics.Vector3 item = default;
            for (int i = 0; i < p.Count; i++)
            {
                item.X = p[i].X;
                item.Y = -p[i].Z;
                item.Z = p[i].Y;
                pOut.Add(item);
            }
        }

        static AssimpContext CreateContext()
        {
            return new AssimpContext();
        }

        [Obsolete]
        public static MeshGeometry3D ToHelix(this Scene p)
        {
            // Accepts only single-mesh scenes, unlike ToPrirotra, which merges several meshes.
            ErrorHandling.Require(p.MeshCount == 1, "Assimp scene has exactly 1 mesh");

            var vMesh = p.Meshes[0];
            ErrorHandling.Require(vMesh.HasVertices, "Assimp mesh has vertices");

            var vMeshHelix = new MeshGeometry3D();

            vMeshHelix.Positions = AssimpVectorsToHelixVectors(vMesh.Vertices);
            var vIntIndices = vMesh.GetIndices();
            vMeshHelix.TriangleIndices = new IntCollection(vIntIndices);
            if (vMesh.HasNormals)
            {
                vMeshHelix.Normals = AssimpVectorsToHelixVectors(vMesh.Normals);
            }
            else
            {
                // When the file carries no normals, they are computed from the converted positions
                // and indices, so those must be assigned first.
                vMeshHelix.Normals = HelixToolkit.SharpDX.Core.MeshGeometryHelper.CalculateNormals(vMeshHelix);
            }

            // Every vertex is painted white.
            vMeshHelix.Paint(Color4.White);

            return vMeshHelix;
        }
        public static PointGeometry3D ToSharpDxColoredPoints(this Scene p)
        {
            ErrorHandling.Require(p.MeshCount > 0, "Assimp scene has at least 1 mesh");

            var positions = new Vector3Collection();
            // Positions of all meshes are concatenated in mesh order, with no axis rotation.
            positions.AddRange(p.Meshes.SelectMany(m => m.Vertices.Select(t => new Vector3(t.X, t.Y, t.Z))));
            var colors = new Color4Collection();
            // Colours are appended in the same mesh order, either VertexCount whites or the values
            // from channel 0. This lines colour i up with position i as long as each channel holds
            // one entry per vertex.
            foreach (var m in p.Meshes)
            {
                if (m.VertexColorChannelCount <= 0)
                {
                    colors.AddRange(Enumerable.Repeat(Color4.White, m.VertexCount));
                }
                else
                {
                    // Each colour component is clamped into 0 to 1.
                    colors.AddRange(m.VertexColorChannels[0].Select(t => Color4.Clamp(new Color4(t.X, t.Y, t.Z, t.W), Color4.Black, Color4.White)));
                }
            }

            var res = new PointGeometry3D();
            res.Positions = positions;
            res.Colors = colors;
            return res;
        }

        /// <summary>
        /// True as soon as any mesh has at least one vertex colour channel; a scene with no meshes
        /// gives false.
        /// </summary>
        public static bool HasColors(this Scene scene)
        {
            foreach (var m in scene.Meshes)
            {
                if (m.VertexColorChannelCount > 0)
                {
                    return true;
                }
            }
            return false;
        }

        [Obsolete]
        static Vector3Collection AssimpVectorsToHelixVectors(List<System.Numerics.Vector3> p)
        {
            // Resize sets Count so the loop can write by index instead of appending.
            var res = new Vector3Collection(p.Count);
            res.Resize(p.Count);
            Vector3 item;
            for (int i = 0; i < p.Count; i++)
            {
                item.X = p[i].X;
                item.Y = p[i].Z;
                item.Z = -p[i].Y;
                res[i] = item;
            }

            return res;
        }
        /// <summary>
        /// Forwards every Assimp log message to Trace with an "ASSETS: " prefix once the stream is
        /// attached.
        /// </summary>
        public static void SetupLogging()
        {
            // disable Assimp verbose logging.
            var vStream = new LogStream(callback: delegate (string pMessage, string pUserData)
            {
                Trace.TraceInformation($"ASSETS: {pMessage}");
            });
            LogStream.IsVerboseLoggingEnabled = false;
            vStream.Attach();
        }
    }
}
