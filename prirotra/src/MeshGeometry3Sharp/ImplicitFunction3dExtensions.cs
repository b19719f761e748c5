using System.Linq;
using prirotra.Mesh.Sharp;
using g3;
using static prirotra.DotNet.TraceExtensions;

namespace prirotra.MeshGeometry3Sharp
{
    public static class ImplicitFunction3dExtensions
    {
        /// <summary>
        /// create mesh from implicit function
        /// </summary>
        /// <param name="cellSize">mesh cell size</param>
        /// <param name="tolerance">simplification threshold</param>
        public static MeshHandle Render(this ImplicitFunction3d function, AxisAlignedBox3d bounds, double cellSize,
            double tolerance, Vector3d? offset = null)
        {
            var mc = new MarchingCubes
            {
                Implicit = function,
                CubeSize = cellSize,
                Bounds = bounds.Expanded(2 * cellSize) // assure open boundaries by expanding slightly
            };

            mc.Generate();

            // The translation is applied before smoothing and reduction, so those steps work in
            // the shifted coordinates.
            if (offset.HasValue)
                MeshTransforms.Translate(mc.Mesh, offset.Value);

            var mesh = mc.Mesh;

            new MeshIterativeSmooth(mesh, mesh.VertexIndices().ToArray())
            {
                Rounds = 1, // it's somewhat expensive
                Alpha = 0.25,
                SmoothType = MeshIterativeSmooth.SmoothTypes.Uniform
            }.Smooth();

            // A failed reduction is only traced, and the unreduced mesh is returned.
            var ret = mesh.ToPrirotra();

            // reduction only makes sense if isosurface is raw
            try
            {
                // The cell size is used as the reduction edge length, so edges shorter than one
                // cell are the ones targeted.
                ret.Reduce((float) cellSize, (float) tolerance);
            }
            catch (System.Exception e)
            {
                e.TraceErrorException();
            }

            return ret;
        }
    }
}
