/*
 * Each method swaps Y and Z in its own copy of the vector and returns that copy; X is unchanged.
 */
namespace prirotra.DotNet
{
	/// <summary>
	/// The conversions of ManufacturingIndustryCoordinateSystem for SharpDX vectors.
	/// </summary>
	public static class ManufacturingIndustryExtensions
	{
		public static SharpDX.Vector3 FromManufacturingIndustry(this SharpDX.Vector3 p)
		{
			// (1, 2, 3) becomes (1, 3, -2).
			ManufacturingIndustryCoordinateSystem.From(ref p.Y, ref p.Z);
			return p;
		}

		public static SharpDX.Vector3 ToManufacturingIndustry(this SharpDX.Vector3 p)
		{
			ManufacturingIndustryCoordinateSystem.To(ref p.Y, ref p.Z);
			return p;
		}
	}
}
