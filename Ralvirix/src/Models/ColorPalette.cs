/*
 * Groups the color variants that share a palette name under that name.
 */
using System.Collections.Generic;

namespace Ralvirix.Models
{
	public class ColorPalette
    {
		public string Name { get; set; }
		public List<ColorVariant> Variants { get; set; }
    }
}
