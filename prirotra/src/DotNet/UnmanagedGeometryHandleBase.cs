/*
 * Base for handles to unmanaged geometry; the self-referencing type parameter lets Copy and
 * Transformed return the derived handle type. Positions and normals come as unmanaged views, and
 * the managed copies are built from them.
 */
using System;
using prirotra.Mesh.Sharp;

namespace prirotra.DotNet
{
	public abstract class UnmanagedGeometryHandleBase<CopyT> : HandleBase
		where CopyT : UnmanagedGeometryHandleBase<CopyT>
	{
		public abstract void DeleteVertices(int[] selection, int selectionDimension = 1);

		public abstract UnmanagedArray_double GetPositionsUnsafe();
		public abstract UnmanagedArray_double GetNormalsUnsafe();
		/// <summary>Copies the positions out of handle</summary>
		public double[] GetPositionsCopy() => GetPositionsUnsafe().ToManaged();
		/// <summary>Copies the normals out of handle</summary>
		public double[] GetNormalsCopy() => GetNormalsUnsafe().ToManaged();
		public abstract CopyT Copy();
		public abstract void Transform(double[] matrix);
		/// <summary>
		/// Transforms a copy, leaving this handle unchanged.
		/// </summary>
		public CopyT Transformed(double[] matrix)
		{
			var copy = Copy();
			copy.Transform(matrix);
			return copy;
		}

		public UnmanagedGeometryHandleBase(nint p) : base(p)
		{
		}
	}
}
