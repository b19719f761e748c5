using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace prirotra.DotNet
{
	public static class EnumerableExtensions
	{
		public static IEnumerable<T> Create<T>(params T[] items) => items;

		/// <summary>The item with the highest key; default for an empty sequence.</summary>
		public static T Highest<T, TKey>(this IEnumerable<T> source, Func<T, TKey> selector) => source.MaxBy(selector);
		/// <summary>The item with the lowest key; default for an empty sequence.</summary>
		public static T Lowest<T, TKey>(this IEnumerable<T> source, Func<T, TKey> selector) => source.MinBy(selector);

		public static string BuildString(this IEnumerable<char> chars) => chars is string s ? s : new StringBuilder().Append(chars.ToArray()).ToString();

		public static IEnumerable<char> ReplaceDictionary(this IEnumerable<char> chars, IDictionary<char, string> replacements)
			=> chars.SelectMany(t => replacements.TryGetValue(t, out var replacement) ? replacement : t.ToString());

		public static IEnumerable<char> RemoveDictionaryKeys(this IEnumerable<char> chars, IDictionary<char, string> keys)
			=> chars.Where(t => !keys.ContainsKey(t));

		/// <summary>Drops control and format characters (zero-width, direction marks) but keeps tabs and line breaks.</summary>
		public static IEnumerable<char> RemoveInvisible(this IEnumerable<char> chars)
			=> chars.Where(t => t == '\t' || t == '\n' || t == '\r' || (!char.IsControl(t) && System.Globalization.CharUnicodeInfo.GetUnicodeCategory(t) != System.Globalization.UnicodeCategory.Format));

		public static IEnumerable<char> RemoveSurrogatesAndPrivateUse(this IEnumerable<char> chars)
			=> chars.Where(t => !char.IsSurrogate(t) && System.Globalization.CharUnicodeInfo.GetUnicodeCategory(t) != System.Globalization.UnicodeCategory.PrivateUse);

		/// <summary>The replacement for a null string.</summary>
		public static string ReplaceNull(this string text, string replacement) => text ?? replacement;

		/// <summary>Breaks lines longer than maxLength at the last space before it, else hard at maxLength.</summary>
		public static string LimitLineLengthBreak(this string text, int maxLength)
		{
			var result = new StringBuilder();
			foreach (var line in (text ?? "").Split('\n'))
			{
				var rest = line;
				while (rest.Length > maxLength)
				{
					int cut = rest.LastIndexOf(' ', maxLength);
					if (cut <= 0)
						cut = maxLength;
					result.Append(rest, 0, cut).Append('\n');
					rest = rest.Substring(cut).TrimStart(' ');
				}
				result.Append(rest).Append('\n');
			}
			return result.ToString(0, result.Length - 1);
		}

		public static IEnumerable<char> ReplaceNotToKeep(this IEnumerable<char> chars, Func<char, bool> keep, char replacement)
			=> chars.Select(t => keep(t) ? t : replacement);

		/// <summary>Each item mapped through the function, in order.</summary>
		public static IEnumerable<TResult> Transform<T, TResult>(this IEnumerable<T> items, Func<T, TResult> map) => items.Select(map);

		/// <summary>The items that are a T, as T; the others are skipped.</summary>
		public static IEnumerable<T> CastSelect<T>(this System.Collections.IEnumerable items) => items.OfType<T>();
	}

	public static class MathExtensions
	{
		/// <summary>Cyclic: a value past max comes in again at min, so Wrap(5, 0, 4) is 0 and Wrap(-1, 0, 4) is 4.</summary>
		public static int Wrap(this int value, int min, int max)
		{
			int range = max - min + 1;
			return min + ((value - min) % range + range) % range;
		}

		/// <summary>Wraps into [min, max): Wrap(1.25f, 0, 1) is 0.25.</summary>
		public static float Wrap(this float value, float min, float max)
		{
			float range = max - min;
			return min + (value - min - range * MathF.Floor((value - min) / range));
		}

		/// <summary>The multiple of step nearest to the value.</summary>
		public static double RoundStep(this double value, double step) => Math.Round(value / step) * step;
	}
}
