/*
 * Scales System.Drawing colour bytes 0–255 into a SharpDX float colour 0–1.
 */
using SharpDX;

namespace prirotra.HelixSharpDx
{
	public static class ColorExtensions
	{
		public static SharpDX.Color4 ToSharpDX(this System.Drawing.Color p) => new SharpDX.Color4(p.R, p.G, p.B, p.A) * (1.0f / 255.0f);
	}
}
