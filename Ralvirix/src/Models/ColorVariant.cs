/*
 * Holds one numbered shade of a color and its hex code.
 */
using System.Drawing;


namespace Ralvirix.Models
{
    public class ColorVariant
	{
		public int Variant { get; set; }
		public Color Color { get; set; }
		/// <summary>
		/// Alpha is left out: R=255, G=128, B=0 gives "#FF8000".
		/// </summary>
		public string ColorCode => $"#{Color.R:X2}{Color.G:X2}{Color.B:X2}";

        public ColorVariant(int variant, Color color)
        {
			Variant = variant;
			Color = color;
        }

		public ColorVariant(string variantText, Color color)
		{
			// If the text is not an integer, both properties keep their defaults: 0 and an empty
			// Color.
			if (int.TryParse(variantText, out int var))
			{
				Variant = var;
				Color = color;
			}
		}
	}
}
