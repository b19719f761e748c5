namespace prirotra.DotNet
{
	public static class StringTokenExtensions
	{
		/// <summary>
		/// The text between the first start token and the end token after it, without the tokens;
		/// null when either is missing.
		/// </summary>
		public static string SubstringBetweenTokens(this string text, string startToken, string endToken)
		{
			var start = text.IndexOf(startToken, System.StringComparison.Ordinal);
			if (start < 0)
				return null;
			start += startToken.Length;
			var end = text.IndexOf(endToken, start, System.StringComparison.Ordinal);
			return end < 0 ? null : text.Substring(start, end - start);
		}
	}
}
