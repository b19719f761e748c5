/*
 * Opens zip archives stored as encrypted embedded resources. One AES instance is built lazily from
 * key and IV resources. Each call wraps a resource stream in a decrypting CryptoStream and reads
 * it as a ZipArchive.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Security.Cryptography;
using System.Windows;
using prirotra.DotNet;

namespace Ralvirix.Models.Operations
{
	public static class ArchiveAccess
	{
		private const string WRENCH_ASSEMBLY = "Ralvirix.EasyModel.Services";
		private const string ARCHIVES_ASSEMBLY = "Ralvirix.EasyModel.Print.Services";
		
		private static Lazy<SymmetricAlgorithm> StaticDecryption = new Lazy<SymmetricAlgorithm>(() =>
		{
			var result = Aes.Create();
			using (var stream = Application.GetResourceStream(Abbreviations.PackUri(WRENCH_ASSEMBLY, "Assets/Wrench")).Stream)
				result.Key = stream.ReadAllBytes();
			using (var stream = Application.GetResourceStream(Abbreviations.PackUri(WRENCH_ASSEMBLY, "Assets/Vector")).Stream)
				result.IV = stream.ReadAllBytes();
			return result;
		});

		public static ZipArchive Decrypted(string archivePath)
		{
			// Disposing the returned archive also disposes the crypto stream. The shared algorithm
			// object only creates a new decryptor for each call.
			return new ZipArchive(new CryptoStream(Application.GetResourceStream(Abbreviations.PackUri(ARCHIVES_ASSEMBLY, archivePath)).Stream, StaticDecryption.Value.CreateDecryptor(), CryptoStreamMode.Read));
		}
	}
}
