/*
 * Common data for user interactions. WindowTitle falls back to Headline until a non-empty title
 * has been set.
 */
using prirotra.DotNet;

namespace Ralvirix.Models
{
	public class InteractionBase
	{
		public string WindowTitle
		{
			get
			{
				if (string.IsNullOrEmpty(_WindowTitle))
					return Headline;
				return _WindowTitle;
			}
			set
			{
				_WindowTitle = value;
			}
		}
		private string? _WindowTitle;
		
		public string Headline { get; set; } = "";

		public object Description { get; set; } = "";

		public double MaxWidth { get; set; } = 1280;
	}
}
