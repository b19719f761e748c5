/*
 * Widens floats to doubles, either into a new array or into a caller's array starting at index 0.
 */
using System.Collections.Generic;
using System.Linq;

namespace prirotra.DotNet
{
	public static class SpecialEnumerableExtensions
	{
		public static double[] ToDoubleArray(this IEnumerable<float> p) => p.Select(t => (double)t).ToArray();
		/// <summary>
		/// target must be at least as long as p, or an IndexOutOfRangeException is thrown.
		/// </summary>
		public static void ToDoubleArray(this IEnumerable<float> p, double[] target)
		{
			int i = 0;
			foreach (float q in p)
				target[i++] = q;
		}
	}
}
