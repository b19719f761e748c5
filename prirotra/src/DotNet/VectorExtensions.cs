/*
 * Converts between System.Numerics vectors and flat float sequences in X, Y, Z, W order, lifts a
 * position to a pose and forwards obsolete coordinate-system calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static prirotra.DotNet.Abbreviations;

namespace prirotra.DotNet
{
	public static class VectorExtensions
	{
		[Obsolete] public static void FromManufacturingIndustry(ref float y, ref float z) => ManufacturingIndustryCoordinateSystem.From(ref y, ref z);
		[Obsolete] public static void ToManufacturingIndustry(ref float y, ref float z) => ManufacturingIndustryCoordinateSystem.To(ref y, ref z);
		[Obsolete] public static void FromManufacturingIndustry(ref double y, ref double z) => ManufacturingIndustryCoordinateSystem.From(ref y, ref z);
		[Obsolete] public static void ToManufacturingIndustry(ref double y, ref double z) => ManufacturingIndustryCoordinateSystem.To(ref y, ref z);
		public static IEnumerable<float> Flatten(this IEnumerable<System.Numerics.Vector2> p) => p.SelectMany(t => t.Flatten());
		public static IEnumerable<float> Flatten(this System.Numerics.Vector2 p)
		{
			yield return p.X;
			yield return p.Y;
		}

		/// <summary>
		/// The pose gets no rotation, via Quaternion.Identity.
		/// </summary>
		public static Pose ToPose(this System.Numerics.Vector3 p) => new(p, System.Numerics.Quaternion.Identity);
		public static IEnumerable<float> Flatten(this System.Numerics.Vector3 p)
		{
			yield return p.X;
			yield return p.Y;
			yield return p.Z;
		}
		public static IEnumerable<float> FlattenXYZW(this System.Numerics.Vector4 p)
		{
			yield return p.X;
			yield return p.Y;
			yield return p.Z;
			yield return p.W;
		}
		public static IEnumerable<float> Flatten(this IEnumerable<System.Numerics.Vector3> p) => p.SelectMany(t => t.Flatten());
		/// <summary>
		/// Lazily groups floats in threes, dropping a trailing one or two, so 7 floats yield 2
		/// vectors.
		/// </summary>
		public static IEnumerable<System.Numerics.Vector3> ToVector3 (this IEnumerable<float> floats)
		{
			using var iter = floats.GetEnumerator();
			while (true)
			{
				// Every field is assigned before the yield, as definite assignment of the struct
				// requires.
				System.Numerics.Vector3 result;
				if (!iter.MoveNext())
					yield break;

				result.X = iter.Current;
				if (!iter.MoveNext())
					yield break;

				result.Y = iter.Current;
				if (!iter.MoveNext())
					yield break;
				
				result.Z = iter.Current;
				yield return result;
			}
		}
		/// <summary>
		/// Each double is narrowed to float before grouping.
		/// </summary>
		public static IEnumerable<System.Numerics.Vector3> ToVector3(this IEnumerable<double> p) => p.Select(t => (float)t).ToVector3();
		/// <summary>
		/// Eager counterpart that requires a length that is a multiple of 3; 9 floats give 3
		/// vectors, with v advancing three per vector.
		/// </summary>
		public static System.Numerics.Vector3[] ToVector3Array(this float[] floats)
		{
			Preconditions.Require(floats.Length % 3 == 0, "length of float array is a multiple of 3");
			System.Numerics.Vector3[] result = new System.Numerics.Vector3[floats.Length / 3];
			int v = 0;
			for (int i = 0; i < result.Length; i++)
			{
				result[i].X = floats[v++];
				result[i].Y = floats[v++];
				result[i].Z = floats[v++];
			}
			return result;
		}
	}
}
