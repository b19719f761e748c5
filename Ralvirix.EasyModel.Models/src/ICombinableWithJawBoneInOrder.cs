/*
 * Contract for types that fold themselves into a running mesh result, given a jaw bone and an
 * order.
 */
using HelixToolkit.SharpDX.Core;

namespace Ralvirix.EasyModel.Models {
	public interface ICombinableWithJawBoneInOrder   {

		/// <summary>
		/// The result is passed by ref, so an implementation may replace the handle itself rather
		/// than only change its content.
		/// </summary>
		public void CombineWith(ref prirotra.Mesh.Sharp.MeshHandle currentResult,JawBone p,OrderPrintCreatable order);
	}
}
