using prirotra.MeshGeometry3Sharp;

namespace Ralvirix.Models.Data
{
    /// <summary>
    /// Provides manifold definitions which are used in several items.
    /// </summary>
    public static class ManifoldDefinitions
    {
        /// <summary>
        /// The manifold definition of closed surfaces.
        /// </summary>
        public static readonly ManifoldDefinition Closed = new ManifoldDefinition
        {
            IsWithBoundary = false,
            BoundaryMaxDimThreshold = double.PositiveInfinity
        };
    }
}
