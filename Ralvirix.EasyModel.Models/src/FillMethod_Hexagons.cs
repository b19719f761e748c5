/*
 * Declares the hexagon fill method, a hollow fill variant with its own name and address, together
 * with a shared, lazily built honeycomb mesh.
 */
using System;
using System.Linq;
using SharpDX;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using prirotra.MeshGeometry3Sharp;
using prirotra.MeshHelixSharpDx;
using HelixToolkit.SharpDX.Core;
using Ralvirix.EasyModel.Models.Operations;
using Ralvirix.Models.Data;
using Ralvirix.Models.Operations;

namespace Ralvirix.EasyModel.Models
{
    public class FillMethod_Hexagons : FillMethod_Hollow
    {
        /// <summary>
        /// Built once on first use: loads the honeycomb mesh from the polyhedron archive,
        /// subdivides it linearly twice, shifts its origin, merges exactly duplicated vertices and
        /// then tries to repair it into a closed manifold. If only the repair fails, the error is
        /// reported and the unrepaired mesh is still returned. If loading or conversion fails, the
        /// cache yields null.
        /// </summary>
        public static readonly LazyCache<MeshHandle> HexagonPotentialCache = new LazyCache<MeshHandle>(cancel =>
        {
            try
            {
                var at2MeshHandle = PolyhedronExchange.LoadArchiveMesh(@"Assets/PolyhedronDb", "Honeycombs.stl");
                var positions = at2MeshHandle.GetPositionsCopy();
                var indices = at2MeshHandle.GetIndicesCopy();
                var normals = at2MeshHandle.GetNormalsCopy();
                var sharpDxMeshBuilder = new MeshBuilder(false, false, false);
                sharpDxMeshBuilder.Append(positions.Select(t => (float)t).ToSharpDxVectors().ToArray(), indices, normals.Select(t => (float)t).ToSharpDxVectors().ToArray(), null);
                for (var i = 0; i < 2; i++)
                {
                    sharpDxMeshBuilder.SubdivideLinear();
                }
                var mesh = sharpDxMeshBuilder.ToMesh();
                var xyDelta = 2f;
                var zDelta = 0.125f;
                mesh.MoveOrigin(new Vector3(xyDelta, zDelta, -xyDelta));
                var result = mesh.ToPrirotra();
                result.DeleteExactDuplicateVertices();
                try
                {
                    result = result.ToCleanManifold(ManifoldDefinitions.Closed);
                    DebugExport.Do(new MeshOutputEventArgs(result, "HexagonPotentialRepaired"));
                }
                catch (Exception e)
                {
                    e.DealMessageError(true);
                }
                return result;
            }
            catch (Exception e)
            {
                e.DealMessageError(true);
            }

            return null;
        });

        public FillMethod_Hexagons() : base(CatalogueTexts.FillMethod_Hexagons, "hexagons")
        {
        }
    }
}
