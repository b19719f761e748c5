/*
 * Copies an unmanaged double array into lists of System.Numerics vectors, reading each item's
 * components consecutively and narrowing them to float.
 */
using prirotra.Mesh.Sharp;
using System.Collections.Generic;
using static prirotra.DotNet.Abbreviations;

namespace prirotra.DotNet
{
	public static class UnmanagedArrayExtensions
	{
		public static unsafe void ToAssimp(this UnmanagedArray_double p, List<System.Numerics.Vector3> target)
		{
			Preconditions.Require(p.itemDimension == 3, "item dimension must be 3");
			// Setting Capacity below target's current Count throws, so target must hold no more
			// than itemCount items beforehand.
			target.Capacity = p.itemCount;
			var data = p.data;
			for (int i = 0; i < p.itemCount; i++)
				target.Add(new((float)*data++, (float)*data++, (float)*data++));
		}
		public static unsafe void ToAssimp(this UnmanagedArray_double p, List<System.Numerics.Vector4> target)
		{
			Preconditions.Require(p.itemDimension == 3 || p.itemDimension == 4, "item dimension must be 3 or 4");
			target.Capacity = p.itemCount;
			var data = p.data;
			// Three-component items are given W = 1.
			if (p.itemDimension == 4)
				for (int i = 0; i < p.itemCount; i++)
					target.Add(new((float)*data++, (float)*data++, (float)*data++, (float)*data++));
			else
				for (int i = 0; i < p.itemCount; i++)
					target.Add(new(new System.Numerics.Vector3((float)*data++, (float)*data++, (float)*data++), 1));
		}
	}
}
