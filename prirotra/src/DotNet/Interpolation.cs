using System;
using System.Numerics;

namespace prirotra.DotNet
{
	/// <summary>
	/// Curves through points, with the knots at the integer parameters: t = 1.5 lies halfway
	/// between points 1 and 2. Closed curves wrap around; open ones stay at the end points.
	/// </summary>
	public static class Interpolation
	{
		public static double Linear(double a, double b, double f) => a + (b - a) * f;

		/// <summary>The grid cells around (x, y) and the position inside them: 2.25 gives 2, 3 and 0.25.</summary>
		public static void BilinearHelper(double x, double y, out int xLower, out int yLower, out int xUpper, out int yUpper, out double xFactor, out double yFactor)
		{
			xLower = (int)Math.Floor(x);
			yLower = (int)Math.Floor(y);
			xUpper = xLower + 1;
			yUpper = yLower + 1;
			xFactor = x - xLower;
			yFactor = y - yLower;
		}

		private static Vector3 At(Vector3[] p, int i, bool closed) => p[closed ? i.Wrap(0, p.Length - 1) : Math.Clamp(i, 0, p.Length - 1)];

		/// <summary>
		/// Cubic Hermite spline whose tangent at each point is the central finite difference of its
		/// neighbours, (p[i+1] - p[i-1]) / 2, so the curve passes through every point.
		/// </summary>
		public static void HermiteCubicSpline_TangentsByFiniteDifference(Vector3[] p, float t, bool closed, out Vector3 position)
		{
			var i = (int)MathF.Floor(t);
			var u = t - i;
			Vector3 p0 = At(p, i, closed), p1 = At(p, i + 1, closed);
			var m0 = (p1 - At(p, i - 1, closed)) * 0.5f;
			var m1 = (At(p, i + 2, closed) - p0) * 0.5f;
			float u2 = u * u, u3 = u2 * u;
			position = (2 * u3 - 3 * u2 + 1) * p0 + (u3 - 2 * u2 + u) * m0 + (-2 * u3 + 3 * u2) * p1 + (u3 - u2) * m1;
		}

		/// <summary>
		/// The parameter step that moves about the distance step along the curve at t, measured by
		/// the chord of its span; a span of length zero is stepped over to the next point.
		/// </summary>
		public static float StepDistance(float step, Vector3[] p, float t, bool closed)
		{
			var i = (int)MathF.Floor(t);
			var length = Vector3.Distance(At(p, i, closed), At(p, i + 1, closed));
			return length > 1e-6f ? step / length : 1 - (t - i);
		}
	}
}
