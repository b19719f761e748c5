using System.IO;
using System.IO.Compression;

namespace prirotra.DotNet
{
	public static class ZipArchiveExtensions
	{
		/// <summary>
		/// adds each file in directory into the passed archive. entry names are relative to the directory path. so: a file at C:/dir1/dir2/file.txt will be stored as dir2/file.txt relative to /dir1. Files in sub directories are not preserved.
		/// </summary>
		public static void CreateEntriesFromDirectory(
			this ZipArchive zip, 
			string directoryPath,
			string entryPrefix = null, 
			CompressionLevel compressionLevel = CompressionLevel.Fastest)
		{
			// Only top-level files are added; subdirectories are not searched.
			foreach(var srcFilePath in Directory.EnumerateFiles(directoryPath))
			{
				// For files at the top level the relative path is just the file name.
				string entryName = Path.GetRelativePath(directoryPath, srcFilePath);

				// entryPrefix is prepended as given, so it must end with '/' to act as a folder.
				if (entryPrefix != null)
					entryName = entryPrefix + entryName;
				zip.CreateEntryFromFile(srcFilePath, entryName, compressionLevel);
			}
		}
	}
}
