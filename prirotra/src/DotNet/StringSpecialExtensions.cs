/*
 * Text helpers for finding the first number, building bordered report sections, reversible
 * character scrambling, splitting key=value text, endless random character streams and lazy
 * filters for umlauts, XML-special and filesystem-invalid characters. The umlaut and XML tables
 * live in static fields that PrepareReplacements fills under a lock, and each replace or remove
 * method calls it before reading them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using static prirotra.DotNet.Abbreviations;

namespace prirotra.DotNet
{
	public static class StringSpecialExtensions
	{
		/// <summary>
		/// Returns the index of the first current-culture native digit, moved back one when the
		/// culture's negative sign directly precedes it: "ab-3" gives 2, "a-b3" gives 3 because 'b'
		/// resets the sign, and text with no digit gives -1.
		/// </summary>
		public static int IndexOfNumber(this string p)
		{
			var culture = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
			char negativeSign = culture.NegativeSign[0];
			int sign = 0;
			for (int i = 0; i < p.Length; i++)
				if (p[i] == negativeSign)
					sign = 1;
				else if (culture.NativeDigits.Any(t => t[0] == p[i]))
					return i - sign;
				else
					sign = 0;
			return -1;
		}

		/// <summary>
		/// Builds each table only while it is still null and under _ReplacementsLock, so concurrent
		/// first calls build it once and later calls change nothing.
		/// </summary>
		static void PrepareReplacements()
		{
			lock (_ReplacementsLock)
			{
				if (_UmlautsReplacements == null)
				{
					_UmlautsReplacements = new();
					_UmlautsReplacements['ü'] = "ue";
					_UmlautsReplacements['ö'] = "oe";
					_UmlautsReplacements['ä'] = "ae";
					_UmlautsReplacements['Ü'] = "Ue";
					_UmlautsReplacements['Ö'] = "Oe";
					_UmlautsReplacements['Ä'] = "Ae";
					_UmlautsReplacements['ß'] = "ss";
				}

				if (_XmlReplacements == null)
				{
					_XmlReplacements = new();
					_XmlReplacements['<'] = "&lt;";
					_XmlReplacements['>'] = "&gt;";
					_XmlReplacements['&'] = "&amp;";
					_XmlReplacements['\''] = "&apos;";
					_XmlReplacements['\"'] = "&quot;";
				}
			}
		}

		/// <summary>
		/// Calling op inside the try also catches exceptions thrown before its task is returned;
		/// any failure comes back as text instead of being thrown.
		/// </summary>
		public static async Task<string> TryGetStringAsync(Func<Task<string>> op)
		{
			try
			{
				return await op();
			}
			catch (Exception ex)
			{
				return $"exception thrown while reading string\n{ex}";
			}
		}

		/// <summary>
		/// Name "disk" gives the headline "==== DISK ====" of 14 characters and a closing line of
		/// 14 '='. A failing action keeps its partial output, followed by the exception text, and
		/// the result has no trailing newline.
		/// </summary>
		public static string InfoSheet(string name, Action<StringBuilder> contentBuildAction)
		{
			string headline = $"==== {name.ToUpper()} ====";
			StringBuilder sb = new();
			sb.AppendLine();
			sb.AppendLine(headline);
			try
			{
				contentBuildAction(sb);
			}
			catch (Exception ex)
			{
				sb.AppendLine("Exception thrown");
				sb.AppendLine(ex.ToString());
			}
			sb.Append(new string('=', headline.Length));
			return sb.ToString();
		}

		static int SCRAMBLE_SEED = -682987968;
		/// <summary>
		/// Encrypt a string and then decrypt it again with <see cref="Unscramble"/>
		/// </summary>
		[Obsolete("Better way is to encrypt per user. Might be in this library.")]
		public static IEnumerable<char> Scramble(this IEnumerable<char> str)
		{
			// The fixed seed gives Scramble and Unscramble the same offset per position, so
			// Unscramble undoes Scramble only on the whole sequence from its start. Offsets are
			// drawn during enumeration, so enumerating the result twice gives different
			// characters.
			Random rand = new(SCRAMBLE_SEED);
			return str.Select(t => (char)((t + rand.Next(char.MaxValue)).Wrap(char.MinValue, char.MaxValue)));
		}
		public static IEnumerable<char> Unscramble(this IEnumerable<char> str)
		{
			Random rand = new(SCRAMBLE_SEED);
			return str.Select(t => (char)((t - rand.Next(char.MaxValue)).Wrap(char.MinValue, char.MaxValue)));
		}

		/// <remarks>Not thoroughly tested</remarks>
		public static (string, string?) ParseAssignment(this string assignment, char equalSign = '=')
		{
			// Splits at the first sign only: "a = \"b=c\"" gives ("a", "b=c"); without a sign the
			// value is null.
			int indexEqualSign = assignment.IndexOf(equalSign);
			if (indexEqualSign == -1)
				return (assignment.Trim(), null);
			string variable = assignment.Substring(0, indexEqualSign).Trim();
			string value = assignment.Substring(indexEqualSign + 1).Trim().Trim('\"');
			return (variable, value);
		}
		[Obsolete("use ParseAssignment")]
		public static string AssignmentVariable(this string assignment) => assignment.ParseAssignment().Item1;
		[Obsolete("use ParseAssignment")]
		public static string AssignmentValue(this string assignment) => assignment.ParseAssignment().Item2 ?? throw new ArgumentOutOfRangeException(nameof(assignment), "must contain an equal sign");

		public static IEnumerable<char> RandomNoWords(char[] fullSet, char[] noWordSet)
		{
			// Endless: positions 2, 5, 8 and so on come from noWordSet, all others from fullSet,
			// so callers must limit it, for example with Take.
			for (int position = 0; ; position++)
				yield return position % 3 == 2 ? noWordSet[RandomExtensions.Instance.Next(noWordSet.Length)] : fullSet[RandomExtensions.Instance.Next(fullSet.Length)];
		}

		/// <seealso cref="RemoveUmlauts(IEnumerable{char})"/>
		public static IEnumerable<char> ReplaceUmlauts(this IEnumerable<char> str)
		{
			PrepareReplacements();
			return str.ReplaceDictionary(_UmlautsReplacements!);
		}
		/// <seealso cref="ReplaceUmlauts(IEnumerable{char})"/>
		public static IEnumerable<char> RemoveUmlauts(this IEnumerable<char> str)
		{
			PrepareReplacements();
			return str.RemoveDictionaryKeys(_UmlautsReplacements!);
		}

		/// <summary>
		/// Built once at type initialization from the platform's invalid path and file-name
		/// characters plus newline.
		/// </summary>
		static HashSet<char> _InvalidForFilesystem = new(Path.GetInvalidPathChars().Concat(Path.GetInvalidFileNameChars()).Concat(new[] { '\n' }));
		static Func<char, bool> conditionKeepForFilesystem = p => !_InvalidForFilesystem.Contains(p);
		public static IEnumerable<char> RemoveForFilesystem(this IEnumerable<char> str) => str.Where(conditionKeepForFilesystem);
		public static IEnumerable<char> ReplaceForFilesystem(this IEnumerable<char> str, char replacement) => str.ReplaceNotToKeep(conditionKeepForFilesystem, replacement);

		static Dictionary<char, string>? _XmlReplacements = null;
		static Dictionary<char, string>? _UmlautsReplacements = null;
		static readonly object _ReplacementsLock = new();
		public static IEnumerable<char> ReplaceXmlCharacters(this IEnumerable<char> str)
		{
			PrepareReplacements();
			return str.ReplaceDictionary(_XmlReplacements!);
		}
		public static IEnumerable<char> RemoveXmlCharacters(this IEnumerable<char> str)
		{
			PrepareReplacements();
			return str.RemoveDictionaryKeys(_XmlReplacements!);
		}
	}
}
