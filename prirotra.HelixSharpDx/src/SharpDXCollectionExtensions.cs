/*
 * Converts vector and index collections to and from flat arrays and sequences, storing each
 * Vector3 as three consecutive floats X, Y, Z.
 */
using System.Collections.Generic;
using HelixToolkit.SharpDX.Core;
using SharpDX;

namespace prirotra.HelixSharpDx
{
    public static class SharpDXCollectionExtensions
    {
	    public static float[] ToFloatArray(this Vector3Collection p)
	    {
		    var tOut = new float[p.Count * 3];
		    for (var i = 0; i < p.Count; i++)
		    {
			    tOut[i * 3 + 0] = p[i].X;
			    tOut[i * 3 + 1] = p[i].Y;
			    tOut[i * 3 + 2] = p[i].Z;
		    }

		    return tOut;
	    }
		public static IEnumerable<Vector3> ToSharpDxVectors(this IEnumerable<float> floats)
		{
			// Reads floats lazily three at a time, so 1,2,3,4,5,6 gives (1,2,3) and (4,5,6); the
			// input length should be a multiple of three.
			var enu = floats.GetEnumerator();
			while (enu.MoveNext())
			{
				var x = enu.Current;
				enu.MoveNext();
				var y = enu.Current;
				enu.MoveNext();
				var z = enu.Current;
				yield return new Vector3(x, y, z);
			}
		}
		public static void SetFromFloats(this Vector3Collection p, IEnumerable<float> floats)
		{
			// Clearing first makes the collection hold only the new values.
			p.Clear();
			p.AddRange(floats.ToSharpDxVectors());
		}

		public static int[] ToIntArray(this IntCollection p) => p.ToArray();
		public static void SetFromInts(this IntCollection p, IEnumerable<int> ints)
		{
			p.Clear();
			p.AddRange(ints);
		}
    }
}
