/*
 * Computes the CRC-32 of a file's full contents by streaming it into System.IO.Hashing.Crc32 and
 * returns the four checksum bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using prirotra.DotNet;

namespace prirotra.DotNet.Hashing
{
	public static class Abbreviations
	{
		public static byte[] HashFileCrc32(string path)
		{
			System.IO.Hashing.Crc32 d = new();
			// The stream is closed once all bytes are appended, before the hash is read.
			using (FileStream fs = File.OpenRead(path))
				d.Append(fs);
			// Big-endian, as the reversal below expects.
			var computedCrcBytes = d.GetCurrentHash().Reverse().ToArray();
			Array.Reverse(computedCrcBytes);
			return computedCrcBytes;
		}
	}
}
