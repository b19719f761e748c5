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
			Force.Crc32.Crc32Algorithm d = new();
			using (FileStream fs = File.OpenRead(path))
				d.ComputeHash(fs);
			var computedCrcBytes = d.Hash;
			// Reversed so the CRC bytes come out in the opposite order to Hash. The array is
			// reversed in place.
			Array.Reverse(computedCrcBytes);
			return computedCrcBytes;
		}
	}
}
