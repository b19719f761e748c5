/*
 * Thresholds and the boundary flag read by the manifold check and automatic repair.
 */
namespace prirotra.MeshGeometry3Sharp
{
    public class ManifoldDefinition
    {
        public double MinimumEdgeLength = 0.02;
        public double Tolerance = (1 / 128.0);
        public bool IsWithBoundary = true;
        public double BoundaryMaxDimThreshold;
    }
}
