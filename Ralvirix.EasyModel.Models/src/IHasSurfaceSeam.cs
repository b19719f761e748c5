/*
 * Exposes a surface seam together with a proposed thickness for it.
 */
using prirotra.HelixSharpDx;

namespace Ralvirix.EasyModel.Models {
	public interface IHasSurfaceSeam {

		public SurfaceSeam TheSurfaceSeam { get; }
		
		float ProposedSurfaceSeamThickness { get; }
	}
}
