using System;
using System.Numerics;

namespace prirotra.DotNet
{
	/// <summary>
	/// Manufacturing files (STL, exocad) are Z-up; this program is Y-up. From maps a manufacturing
	/// point (x, y, z) to (x, z, -y), a turn of -90° about X; To is the inverse.
	/// </summary>
	public static class ManufacturingIndustryCoordinateSystem
	{
		public static void From(ref float y, ref float z) => (y, z) = (z, -y);
		public static void To(ref float y, ref float z) => (y, z) = (-z, y);
		public static void From(ref double y, ref double z) => (y, z) = (z, -y);
		public static void To(ref double y, ref double z) => (y, z) = (-z, y);

		public static Matrix4x4 FromMatrix => Matrix4x4.CreateRotationX(-MathF.PI / 2);
		public static Matrix4x4 ToMatrix => Matrix4x4.CreateRotationX(MathF.PI / 2);
		public static Pose FromPose => new(FromMatrix);
		public static Pose ToPose => new(ToMatrix);
	}
}
