/*
 * Converts vectors, quaternions and matrices between SharpDX and System.Numerics by copying
 * components with matching names. It also flattens SharpDX vectors lazily into floats, X, Y and Z
 * in that order, so n vectors give 3n values.
 */
using System.Collections.Generic;
using System.Linq;
using SharpDX;

namespace prirotra.HelixSharpDx
{
	public static class NumericsExtensions
	{
		public static IEnumerable<float> Flatten(this Vector3 p)
		{
			yield return p.X;
			yield return p.Y;
			yield return p.Z;
		}

		/// <summary>
		/// SelectMany keeps the vector order, so (1,2,3),(4,5,6) flattens to 1,2,3,4,5,6.
		/// </summary>
		public static IEnumerable<float> Flatten(this IEnumerable<Vector3> p) => p.SelectMany(t => t.Flatten());

		/*========================================================================================================*/
		/* Converts */

		/* To Numerics */
		public static System.Numerics.Vector3 ToDotNet(this SharpDX.Vector3 p) => new System.Numerics.Vector3(p.X, p.Y, p.Z);
		/// <summary>
		/// Both quaternion types hold the vector part in X, Y, Z and the scalar in W, so no
		/// reordering is needed.
		/// </summary>
		public static System.Numerics.Quaternion ToDotNet(this SharpDX.Quaternion p) => new System.Numerics.Quaternion(p.X, p.Y, p.Z, p.W);
		/// <summary>
		/// Both matrix types use row vectors with translation in M41–M43, so copying element by
		/// element keeps the transform's meaning.
		/// </summary>
		public static System.Numerics.Matrix4x4 ToDotNet(this SharpDX.Matrix p) => new System.Numerics.Matrix4x4(p.M11, p.M12, p.M13, p.M14, p.M21, p.M22, p.M23, p.M24, p.M31, p.M32, p.M33, p.M34, p.M41, p.M42, p.M43, p.M44);

		/* To SharpDX */
		public static SharpDX.Vector2 ToSharpDX(this System.Numerics.Vector2 p) => new SharpDX.Vector2(p.X, p.Y);
		public static SharpDX.Vector3 ToSharpDX(this System.Numerics.Vector3 p) => new SharpDX.Vector3(p.X, p.Y, p.Z);
		public static SharpDX.Quaternion ToSharpDX(this System.Numerics.Quaternion p) => new SharpDX.Quaternion(p.X, p.Y, p.Z, p.W);
		public static SharpDX.Matrix ToSharpDX(this System.Numerics.Matrix4x4 p) => new SharpDX.Matrix(p.M11, p.M12, p.M13, p.M14, p.M21, p.M22, p.M23, p.M24, p.M31, p.M32, p.M33, p.M34, p.M41, p.M42, p.M43, p.M44);
		public static System.Tuple<SharpDX.Vector3, SharpDX.Vector3, SharpDX.Vector3> ToSharpDX(this System.Tuple<System.Numerics.Vector3, System.Numerics.Vector3, System.Numerics.Vector3> p)
			=> new System.Tuple<SharpDX.Vector3, SharpDX.Vector3, SharpDX.Vector3>(p.Item1.ToSharpDX(), p.Item2.ToSharpDX(), p.Item3.ToSharpDX());
	}
}
