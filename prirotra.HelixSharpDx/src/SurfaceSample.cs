/*
 * A surface point with its normal. Source holds an untyped reference and is not serialized, since
 * it has no DataMember. The operators let samples be scaled, transformed, summed and averaged.
 */
using System.Runtime.Serialization;
using SharpDX;

namespace prirotra.HelixSharpDx
{
    [DataContract]
    [System.Obsolete("I recommend to use geometry3Sharp instead")]
    public struct SurfaceSample
    {
	    [DataMember(Name = "position")]
	    public Vector3 Position { get; set; }

	    [DataMember(Name = "normal")]
	    public Vector3 Normal { get; set; }

	    public object Source { get; set; }

	    public static SurfaceSample operator *(SurfaceSample p, float v)
			=> new SurfaceSample()
		       {
			       Position = p.Position * v,
			       Normal = p.Normal * v,
			       Source = p.Source
		       };

	    /// <summary>
	    /// The position gets the full transform, including translation; the normal uses only the
	    /// 3x3 part, so translation leaves it unchanged.
	    /// </summary>
	    public static SurfaceSample operator *(SurfaceSample p, SharpDX.Matrix mat)
			=> new SurfaceSample()
		       {
			       Position = Vector3.TransformCoordinate(p.Position, mat),
			       Normal = Vector3.TransformNormal(p.Normal, mat),
			       Source = p.Source
		       };

	    public static SurfaceSample operator /(SurfaceSample p, float v)
			=> new SurfaceSample()
	    {
		    Position = p.Position / v,
		    Normal = p.Normal / v,
		    Source = p.Source
	    };

	    /// <summary>
	    /// Source is left null in the sum; an average can be taken as (a + b) / 2.
	    /// </summary>
	    public static SurfaceSample operator +(SurfaceSample left, SurfaceSample right)
		    => new SurfaceSample()
	       {
		       Position = left.Position + right.Position,
		       Normal = left.Normal + right.Normal
	       };
	}
}
