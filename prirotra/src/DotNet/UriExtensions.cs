/*
 * Splits a URI's query after its '?' at '&', dropping empty items without decoding: "?a=1&&b=2"
 * gives "a=1" and "b=2".
 */
using System;

namespace prirotra.DotNet
{
	public static class UriExtensions
	{
		/// <seealso cref="System.Web.HttpUtility.ParseQueryString(string)"/>
		[Obsolete("use System.Web.HttpUtility.ParseQueryString()")]
		public static string[] QueryItems(this Uri p) => string.IsNullOrEmpty(p.Query) ? Array.Empty<string>() : p.Query[1..].Split('&', StringSplitOptions.RemoveEmptyEntries);
	}
}
