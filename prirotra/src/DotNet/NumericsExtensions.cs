using System.Collections.Generic;

namespace prirotra.DotNet
{
	public static class NumericsExtensions
	{
		public static IEnumerable<float> Flatten(this SharpDX.Vector3 p)
		{
			yield return p.X;
			yield return p.Y;
			yield return p.Z;
		}

		/// <summary>Row by row, so a row-vector matrix keeps its translation at 12 to 14.</summary>
		public static IEnumerable<float> Flatten(this System.Numerics.Matrix4x4 p)
		{
			for (int row = 0; row < 4; row++)
				for (int column = 0; column < 4; column++)
					yield return p[row, column];
		}

		/// <summary>Row by row (M11, M12, … M44), as the native mesh calls take a matrix.</summary>
		public static double[] ToDoubleArray(this SharpDX.Matrix p) => System.Array.ConvertAll(p.ToArray(), t => (double)t);
	}
}
