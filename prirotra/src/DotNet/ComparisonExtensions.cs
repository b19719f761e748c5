using System;

namespace prirotra.DotNet
{
	public static class ComparisonExtensions
	{
		/// <summary>True when the two values differ by no more than epsilon.</summary>
		public static bool AlmostEqual(this double value, double other, double epsilon = 1e-9) => Math.Abs(value - other) <= epsilon;
	}
}
