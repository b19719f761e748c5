/*
 * Exercises the update code against LoopbackServer. A version file holding a name, a zip address
 * and a directory is served next to a zip. The tests check version selection, download,
 * replacement of installed files and the mapping of zip entries to disk paths. Zip builds the
 * archives in memory, and the updater test switches the working directory and restores it
 * afterwards.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using prirotra.DotNet.Hashing;
using prirotra.Update;
using prirotra.Update.Implementations;
using prirotra.Update.ProposedUsage;
using Xunit;

namespace prirotra.Tests
{
	public class UpdateTests
	{
		/// <summary>
		/// Disposing the archive writes its central directory, and leaveOpen true keeps memory
		/// usable so that ToArray returns the complete zip.
		/// </summary>
		private static byte[] Zip(params (string Name, string Content)[] entries)
		{
			var memory = new MemoryStream();
			using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
				foreach (var (name, content) in entries)
					using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
						writer.Write(content);
			return memory.ToArray();
		}

		[Fact]
		public async Task ProposedUpdaterDeterminesTargetVersionAndReplacesInstalledFiles()
		{
			using var server = new LoopbackServer();
			// The version file has three '|'-separated parts, with spaces allowed around them:
			// name, zip address and the directory inside the zip.
			server.Files["stable/active.txt"] = Encoding.UTF8.GetBytes($"v9.9.9 | {server.BaseUri}stable/v9.9.9.zip | app");
			// Only entries under app/ land in the installed folder, without that prefix; app/sub/
			// is a folder entry and other/ is left out.
			server.Files["stable/v9.9.9.zip"] = Zip(("app/tool.txt", "new"), ("app/extra.txt", "added"), ("app/sub/", ""), ("app/sub/new.txt", "in a new folder"), ("other/ignored.txt", "x"));
			string installed = Directory.CreateTempSubdirectory().FullName;
			File.WriteAllText(Path.Combine(installed, "tool.txt"), "old");
			string previous = Environment.CurrentDirectory;
			Environment.CurrentDirectory = installed; // the replacer works on the current directory
			try
			{
				using var http = new HttpClient();
				var updater = ProposedUpdaterCreation00.Create(http, new Uri(server.BaseUri + "stable/active.txt"), new UpdateStrategy_NameDifference<Version_UriAndPath>());
				var progress = new Progress<OperationState>();
				var target = await updater.DetermineTargetVersionAsync(progress);
				Assert.Equal("v9.9.9", target.Name);
				Assert.Equal("app", target.DirectoryInSource);

				await updater.UpdateAsync(target, progress);
				Assert.Equal("new", File.ReadAllText(Path.Combine(installed, "tool.txt")));
				// The replaced file is kept beside the new one, with .old appended to its name.
				Assert.Equal("old", File.ReadAllText(Path.Combine(installed, "tool.txt.old")));
				Assert.Equal("added", File.ReadAllText(Path.Combine(installed, "extra.txt")));
				Assert.Equal("in a new folder", File.ReadAllText(Path.Combine(installed, "sub", "new.txt")));
				Assert.False(File.Exists(Path.Combine(installed, "ignored.txt")));
			}
			finally
			{
				// Restoring the directory keeps later tests, which run one at a time, from working
				// in the temporary folder.
				Environment.CurrentDirectory = previous;
			}
		}

		[Fact]
		public async Task VersionSelectorRefusesAnAnswerWithoutThreeParts()
		{
			using var server = new LoopbackServer();
			// The answer has only two parts, so the selector rejects it.
			server.Files["active.txt"] = Encoding.UTF8.GetBytes("v1|only two");
			using var http = new HttpClient();
			var selector = new VersionSelector_HttpPlain(http, new Uri(server.BaseUri + "active.txt"));
			await Assert.ThrowsAsync<prirotra.DotNet.PreconditionException>(selector.SelectAsync);
		}

		[Fact]
		public async Task SelfUpdateReadsTheVersionFileAndDownloadsItsZip()
		{
			using var server = new LoopbackServer();
			// With no spaces and a trailing newline, the line still parses to the three parts
			// checked below.
			server.Files["beta/active.txt"] = Encoding.UTF8.GetBytes($"v2.0.0|{server.BaseUri}beta/v2.zip|bin\n");
			server.Files["beta/v2.zip"] = Zip(("bin/a.txt", "a"));
			using var http = new HttpClient();
			// The constructor reads the company and product of the main module, which the test
			// host has not: the object is made without it, with the fields it would set.
			var update = (SelfUpdate)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(SelfUpdate));
			// _HttpClient is set by reflection because the skipped constructor would have set it.
			typeof(SelfUpdate).GetField("_HttpClient", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(update, http);
			update.VersionCacheFolder = Directory.CreateTempSubdirectory().FullName;

			await update.UpdateTargetVersionAsync(new Uri(server.BaseUri + "beta/active.txt"));
			Assert.Equal("v2.0.0", update.TargetVersion.Name);
			Assert.Equal(new Uri(server.BaseUri + "beta/v2.zip"), update.TargetVersion.SourceUri);
			Assert.Equal("bin", update.TargetVersion.DirectoryInSource);
			Assert.False(update.TargetVersion.IsCurrent);

			await update.DownloadTargetVersionAsync();
			// The cached file holds exactly the served bytes.
			Assert.Equal(server.Files["beta/v2.zip"], File.ReadAllBytes(update.TargetVersionCachePath));
		}

		[Fact]
		public void SelfUpdateKeepsEntriesInsideTheirDirectoryAndTheTargetFolder()
		{
			using var zip = new ZipArchive(new MemoryStream(Zip(("bin/a.txt", ""), ("other/b.txt", ""), ("bin/../../c.txt", ""), ("Bin/d.txt", ""))));
			string root = Path.Combine(Path.GetTempPath(), "root");
			Assert.Equal(Path.Combine(root, "a.txt"), SelfUpdate.TargetFilePathOnDrive(zip.Entries[0], "bin", root));
			Assert.Null(SelfUpdate.TargetFilePathOnDrive(zip.Entries[1], "bin", root));
			Assert.Null(SelfUpdate.TargetFilePathOnDrive(zip.Entries[2], "bin", root));
			// The directory in the version file is matched ignoring case.
			Assert.Equal(Path.Combine(root, "d.txt"), SelfUpdate.TargetFilePathOnDrive(zip.Entries[3], "bin", root));
		}

		[Fact]
		public void FileCrcMatchesTheZipEntryAsVerificationComparesThem()
		{
			string folder = Directory.CreateTempSubdirectory().FullName;
			string path = Path.Combine(folder, "a.txt");
			File.WriteAllText(path, "some installed content");
			using var zip = new ZipArchive(new MemoryStream(Zip(("a.txt", "some installed content"))));
			// HashFileCrc32 returns the CRC as bytes, which BitConverter reads back as a uint so
			// they compare with the entry's Crc32 for the same text.
			Assert.Equal(zip.Entries[0].Crc32, BitConverter.ToUInt32(prirotra.DotNet.Hashing.Abbreviations.HashFileCrc32(path)));
		}
	}
}
