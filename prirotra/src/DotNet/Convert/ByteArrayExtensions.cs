/*
 * Converts bytes to lowercase hex text and back, two hex digits per byte, so ToHex output parses
 * back with ParseHex.
 */
using prirotra.DotNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace prirotra.DotNet.Convert
{
	public static class ByteArrayExtensions
	{
		public static string ToHex(IEnumerable<byte> bytes)
		{
			StringBuilder sb = new();
			foreach (byte b in bytes)
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}

		/// <summary>
		/// Lazy: "0aFF" yields 10 then 255; an odd-length string throws at the last byte, during
		/// enumeration rather than at the call.
		/// </summary>
		public static IEnumerable<byte> ParseHex(string hex)
		{
			for (int i = 0; i < hex.Length; i += Values.HEX_BYTE_STRING_LENGTH)
				yield return byte.Parse(hex.AsSpan(i, Values.HEX_BYTE_STRING_LENGTH), System.Globalization.NumberStyles.HexNumber);
		}
	}
}
