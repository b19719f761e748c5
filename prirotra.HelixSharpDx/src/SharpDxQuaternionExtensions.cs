/*
 * Converts quaternions to three angles, builds a quaternion from yaw, pitch and roll given in
 * radians, and builds a look-at rotation by inverting a right-handed view rotation.
 */
using System;
using SharpDX;

namespace prirotra.HelixSharpDx
{
	/// <summary>
	/// Don't use this implementation, only for reference
	/// See https://en.wikipedia.org/wiki/Conversion_between_quaternions_and_Euler_angles
	/// </summary>
	[System.Obsolete("use prirotra.DotNet")]
	public static class SharpDxQuaternionExtensions
	{
		private const float Singularity = 0.499f;

		public static Vector3 ToEuler(this Quaternion p)
		{
			var tQW2 = p.W * p.W;
			var tQX2 = p.X * p.X;
			var tQY2 = p.Y * p.Y;
			var tQZ2 = p.Z * p.Z;
			// Dividing by the squared length below lets a non-unit quaternion give the same angles
			// as its normalized form.
			var tUnit = tQX2 + tQY2 + tQZ2 + tQW2;
			var tTest = p.Y * p.W - p.X * p.Z;
			// For a unit quaternion, tTest is half the sine of the middle angle, so the 0.499
			// bound trips near 86.4°, where the asin argument reaches 0.998. At that point the
			// first and third angles blend, so one is taken from Z and W and the other is set to
			// zero.
			var tSingularity = Singularity * tUnit;
			if (tTest > tSingularity) return new Vector3(-2 * MathF.Atan2(p.Z, p.W), MathF.PI / 2, 0);
			if (tTest < -tSingularity) return new Vector3(2 * MathF.Atan2(p.Z, p.W), -MathF.PI / 2, 0);
			var tOut = new Vector3(MathF.Atan2(2 * (p.Y * p.Z + p.X * p.W), 1 - 2 * (tQX2 + tQY2)), MathF.Asin(2 * tTest / tUnit),
			                       MathF.Atan2(2 * (p.X * p.Y + p.Z * p.W), 1 - 2 * (tQY2 + tQZ2)));
			return tOut;
		}

		public static Quaternion LookAtCorrect(Vector3 forward, Vector3 up) => Quaternion.Invert(Quaternion.RotationLookAtRH(forward, up));

		public static Quaternion FromEuler(float yaw, float pitch, float roll)
		{
			var fYawOver2 = MathF.Cos(yaw * .5f);
			var fSinYawOver2 = MathF.Sin(yaw * .5f);
			var fPitchOver2 = MathF.Cos(pitch * .5f);
			var fSinPitchOver2 = MathF.Sin(pitch * .5f);
			var fRollOver2 = MathF.Cos(roll * .5f);
			var fSinRollOver2 = MathF.Sin(roll * .5f);
			Quaternion tOut;
			// Zero angles give W = 1 and X = Y = Z = 0, the identity.
			tOut.W = fRollOver2 * fPitchOver2 * fYawOver2 + fSinRollOver2 * fSinPitchOver2 * fSinYawOver2;
			tOut.X = fSinRollOver2 * fPitchOver2 * fYawOver2 - fRollOver2 * fSinPitchOver2 * fSinYawOver2;
			tOut.Y = fRollOver2 * fSinPitchOver2 * fYawOver2 + fSinRollOver2 * fPitchOver2 * fSinYawOver2;
			tOut.Z = fRollOver2 * fPitchOver2 * fSinYawOver2 - fSinRollOver2 * fSinPitchOver2 * fYawOver2;
			return tOut;
		}
	}
}
