/*
 * Moves a hit result into another space: the hit point gets the matrix's full transform, including
 * translation, while the normal gets only its linear part and is not renormalized.
 */
using HelixToolkit.SharpDX.Core;
using SharpDX;

namespace prirotra.HelixSharpDx
{
    public static class HitTestResultExtensions
    {
        public static void Transform(this HitTestResult hitTestResult, Matrix matrix)
        {
            hitTestResult.PointHit = Vector3.TransformCoordinate(hitTestResult.PointHit , matrix);
            hitTestResult.NormalAtHit = Vector3.TransformNormal(hitTestResult.NormalAtHit, matrix);
        }
    }
}
