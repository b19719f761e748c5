using System.Numerics;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using Ralvirix.EasyModel.Models.Data;
using Ralvirix.EasyModel.Models.Operations;

namespace Ralvirix.EasyModel.Models.Operations {
	public static class OrthodontiaBase {

		/// <summary>
		/// proportions corrected for "perspective" of the inner socket
		/// </summary>
		public const double SOCKET_SHAPE_INNER_BACK_FACTOR = 0.849024157728726;
	}
	
}
