/*
 * Downloads a zip archive from a version's SourceUri into a cache file, then extracts its entries
 * over the files under ExtractTargetDirectory. Progress runs from 0 to 0.5 while downloading and
 * from 0.6 to 1 while extracting. Before extracting, every file under the working directory ending
 * in PreviousVersionSuffix is deleted, and each existing file that an entry would overwrite is
 * first renamed with that suffix. Deletes and renames go through the blocking helpers. They set
 * _AwaitingFileChange and poll until the watcher's Deleted or Renamed handler sees the matching
 * path and clears it under _AwaitingFileChangeLock, so the watcher must be raising events before
 * any of them run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using prirotra.DotNet;
using prirotra.Update.Interfaces;

namespace prirotra.Update.Implementations {
    public class Replacer_HttpComplete : IReplacer< Version_UriAndPath > {

        #region Properties

        protected HttpClient HttpClientToUse { get; }

        /// <summary>
        /// With the defaults this is update-cache combined with buffer.zip, using the platform
        /// separator.
        /// </summary>
        internal string CacheFilePath {
            get {
                return Path.Combine( CacheFolderPath, CacheFileName );
            }
        }

        public string CacheFolderPath { get; set; } = "update-cache";

        public string CacheFileName { get; set; } = "buffer.zip";

        /// <summary>
        /// Size of the buffer for each read from the response stream; each chunk read is written
        /// out and then triggers a progress report.
        /// </summary>
        public int DownloadChunkSizeBytes { get; set; } = 65536;

        /// <summary>
        /// Appended to files that are replaced. Leftovers matching "*" plus this suffix are deleted
        /// at the start of the next replacement, so the old copies survive until then.
        /// </summary>
        public string PreviousVersionSuffix { get; set; } = ".old";

        /// <summary>
        /// file.ext -> <see cref="ExtractTargetDirectory"/>/file.ext
        /// </summary>
        /// <remarks>Use '.' or '/' instead of '\' for web environments.</remarks>
        public string ExtractTargetDirectory { get; set; } = ".";

        #endregion

        #region Constructors

        public Replacer_HttpComplete(HttpClient httpClientToUse) {
            HttpClientToUse = httpClientToUse;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Order matters: download first, then enable the watcher, clear old suffixed files, then
        /// extract entry by entry.
        /// </summary>
        public async Task ReplaceCurrentWithAsync( Version_UriAndPath p, IProgress< OperationState > progress ) {
            await DownloadVersionAsync( p, progress );

            // Watches "." with subdirectories. It must be enabled before DeleteAll and
            // FileMoveBlocking, since their waits end only when a handler below clears the awaited
            // path.
            using ( var tFileWatcher = new FileSystemWatcher( "." ) ) {
                tFileWatcher.IncludeSubdirectories = true;
                // The FileName filter is what makes file deletions and renames raise Deleted and
                // Renamed.
                tFileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastAccess;
                tFileWatcher.Deleted += OnFileDeleted;
                tFileWatcher.Renamed += OnFileRenamed;
                tFileWatcher.EnableRaisingEvents = true;
                progress.Report( new OperationState( Strings.OperationName_ReplaceCurrent_DeletingPrevious, 0.5f ) );
                await Task.Delay( 50 );
                DeleteAll( "*" + PreviousVersionSuffix );
                // DirectoryInSource "foo" gives "foo/", so entry "foo/bar.txt" passes and later
                // maps to "bar.txt". An empty value gives "", and every entry is taken.
                string tDirPrefix = string.IsNullOrEmpty( p.DirectoryInSource ) ? "" : p.DirectoryInSource + "/";
                // The trailing separator keeps the check below exact. With base "/app/", a sibling
                // "/app-other/x" does not pass StartsWith, though it would against "/app".
                string tExtractBaseFullPath = GetDirectoryFullPathWithSeparator( ExtractTargetDirectory );
                using ( ZipArchive tArchive = ZipFile.OpenRead( CacheFilePath ) ) {
                    int tEntriesCompleted = 0;
                    foreach ( ZipArchiveEntry tEntry in tArchive.Entries ) {
                        try {
                            if ( !string.IsNullOrEmpty( tDirPrefix ) ) {
                                if ( tEntry.FullName.IndexOf( tDirPrefix ) != 0 ) {
                                    continue; // It's not the one we are looking for.
                                }
                            }
                            // ZipArchiveEntry.Name is the part after the last separator, empty for
                            // entries like "foo/sub/".
                            if ( tEntry.Name.Length == 0 ) {
                                continue; // A folder entry: folders are made for the files in them.
                            }
                            // Strips the prefix, e.g. "foo/bar.txt" becomes "bar.txt", then places
                            // it under ExtractTargetDirectory, giving "./bar.txt" with the default
                            // ".".
                            string tRelativeTargetFilePath = tEntry.FullName.Substring( tDirPrefix.Length );
                            tRelativeTargetFilePath = Path.Combine( ExtractTargetDirectory, tRelativeTargetFilePath );
                            // An entry such as "../x.dll" resolves outside the base and is
                            // skipped.
                            if ( !Path.GetFullPath( tRelativeTargetFilePath ).StartsWith( tExtractBaseFullPath, StringComparison.Ordinal ) ) {
                                continue; // Entry would end up outside the extract target directory.
                            }
                            if ( Directory.Exists( tRelativeTargetFilePath ) ) {
                                continue; // Nothing to do here, already created.
                            }
                            // Renaming rather than overwriting moves the existing file aside under
                            // the suffix. File.Move throws if the suffixed name already exists;
                            // DeleteAll just removed such files under ".".
                            if ( File.Exists( tRelativeTargetFilePath ) ) {
                                // Rename the colliding file.
                                string tCollidingRenameTarget = tRelativeTargetFilePath + PreviousVersionSuffix;
                                FileMoveBlocking( tRelativeTargetFilePath, tCollidingRenameTarget );
                            }
                            // Needed for nested entries, because folder entries were skipped
                            // above.
                            Directory.CreateDirectory( Path.GetDirectoryName( tRelativeTargetFilePath ) );
                            tEntry.ExtractToFile( tRelativeTargetFilePath, overwrite: true );
                        } catch ( Exception tx ) {
                            ErrorHandling.DealMessageError( tx );
                        }
                        // A continue above skips this report and the increment, so only extracted
                        // or failed entries count. For example, with 10 entries of which 4 are
                        // extracted, the reports are 0.6, 0.64, 0.68 and 0.72. The final 1 comes
                        // after the loop.
                        progress.Report( new OperationState( Strings.OperationName_ReplaceCurrent_Replacing, 0.6f + 0.4f * tEntriesCompleted / tArchive.Entries.Count ) );
                        tEntriesCompleted++;
                        await Task.Delay( 1 );
                    }
                }
                // Stops events before the watcher is disposed at the end of the using block.
                tFileWatcher.EnableRaisingEvents = false;
                await Task.Delay( 1000 );
            }
            progress.Report( new OperationState( Strings.OperationName_ReplaceCurrent_Done, 1 ) );
            await Task.Delay( 50 );
        }

        /// <summary>
        /// Resolves to an absolute path ending in one separator, e.g. "." inside "/app" gives
        /// "/app/". Null or empty is treated as ".".
        /// </summary>
        private static string GetDirectoryFullPathWithSeparator( string pDirectory ) {
            string tFullPath = Path.GetFullPath( string.IsNullOrEmpty( pDirectory ) ? "." : pDirectory );
            if ( !tFullPath.EndsWith( Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal )
                 && !tFullPath.EndsWith( Path.AltDirectorySeparatorChar.ToString(), StringComparison.Ordinal ) ) {
                tFullPath += Path.DirectorySeparatorChar;
            }
            return tFullPath;
        }

        /// <summary>
        /// Collects all matches before deleting any, so the directory is not changed while the
        /// enumeration still runs. The search covers "." and all subdirectories, not
        /// ExtractTargetDirectory.
        /// </summary>
        protected void DeleteAll( string pSearchPattern ) {
            var tFiles = new List< string >();
            var tDirEnum = Directory.EnumerateFiles( ".", pSearchPattern, SearchOption.AllDirectories );
            foreach ( string tFile in tDirEnum ) {
                if ( tFile != null && File.Exists( tFile ) ) {
                    tFiles.Add( tFile );
                }
            }
            foreach ( string tFile in tFiles ) {
                FileDeleteBlocking( tFile );
            }
        }

        /// <summary>
        /// ResponseHeadersRead lets the body be streamed in chunks instead of buffered whole.
        /// FileMode.Create truncates any earlier cache file.
        /// </summary>
        protected async Task DownloadVersionAsync( Version_UriAndPath p, IProgress< OperationState > progress ) {
            using ( HttpResponseMessage tResponse = await HttpClientToUse.GetAsync( p.SourceUri, HttpCompletionOption.ResponseHeadersRead ) ) {
                ErrorHandling.Require( tResponse.IsSuccessStatusCode, "Response status code means success" );
                // Content-Length may be absent; then no download progress is reported at all.
                long? tContentLengthBytes = tResponse.Content.Headers.ContentLength;
                long tDownloadedTotalBytes = 0;
                using ( Stream tStream = await tResponse.Content.ReadAsStreamAsync() ) {
                    Directory.CreateDirectory( CacheFolderPath );
                    byte[] tMemoryBuffer = new byte[ DownloadChunkSizeBytes ];
                    using ( var tOutFile = new FileStream( CacheFilePath, FileMode.Create ) ) {
                        int tReadAmount = 0;
                        // Ends when ReadAsync returns 0; that last zero-byte write adds nothing.
                        // With 1,000,000 bytes expected, 500,000 read reports 0.25.
                        do {
                            tReadAmount = await tStream.ReadAsync( tMemoryBuffer, 0, tMemoryBuffer.Length );
                            await tOutFile.WriteAsync( tMemoryBuffer, 0, tReadAmount );
                            tDownloadedTotalBytes += tReadAmount;
                            if ( tContentLengthBytes.HasValue ) {
                                progress.Report( new OperationState( Strings.OperationName_ReplaceCurrent_Downloading, 0.5f * tDownloadedTotalBytes / tContentLengthBytes.Value ) );
                            }
                        } while ( tReadAmount > 0 );
                    }
                }
            }
        }

        #region File system watch helpers

        /// <summary>
        /// The awaited path is set before the delete so the resulting event can match it. If no
        /// matching event arrives, AwaitFileChange does not return.
        /// </summary>
        protected void FileDeleteBlocking( string pFile ) {
            lock ( _AwaitingFileChangeLock ) {
                _AwaitingFileChange = pFile;
            }
            File.Delete( pFile );
            AwaitFileChange();
        }

        protected void FileMoveBlocking( string pFrom, string pTo ) {
            lock ( _AwaitingFileChangeLock ) {
                _AwaitingFileChange = pFrom;
            }
            File.Move( pFrom, pTo );
            AwaitFileChange();
        }

        /// <summary>
        /// Polls every 10 ms and returns only once a watcher handler has set _AwaitingFileChange to
        /// null.
        /// </summary>
        protected void AwaitFileChange() {
            while ( true ) {
                Thread.Sleep( 10 );
                lock ( _AwaitingFileChangeLock ) {
                    if ( _AwaitingFileChange == null ) {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Path whose delete or rename is awaited; null means nothing pending. The caller and the
        /// watcher's event threads share it, always under _AwaitingFileChangeLock.
        /// </summary>
        protected string _AwaitingFileChange;
        protected object _AwaitingFileChangeLock = new object();
        protected FileSystemWatcher _FileWatcher = new FileSystemWatcher( "." );

        /// <summary>
        /// Matches on the old path of the rename. Both sides go through Path.GetFullPath because
        /// the stored path may be relative while the event's path is built from the watched ".".
        /// Exceptions here go to DealMessageInfo and are not rethrown.
        /// </summary>
        void OnFileRenamed( object sender, RenamedEventArgs e ) {
            lock ( _AwaitingFileChangeLock ) {
                try {
                    ErrorHandling.Require( _AwaitingFileChange, "_AwaitingFileChange, in OnFileRenamed with " + e.FullPath );
                    if ( Path.GetFullPath( e.OldFullPath ) == Path.GetFullPath( _AwaitingFileChange ) ) {
                        _AwaitingFileChange = null;
                    }
                } catch ( Exception tx ) {
                    ErrorHandling.DealMessageInfo( tx );
                }
            }
        }

        /// <summary>
        /// Same as OnFileRenamed, matched on the deleted file's full path.
        /// </summary>
        void OnFileDeleted( object sender, FileSystemEventArgs e ) {
            lock ( _AwaitingFileChangeLock ) {
                try {
                    ErrorHandling.Require( _AwaitingFileChange, "_AwaitingFileChange, in OnFileDeleted with " + e.FullPath );
                    if ( Path.GetFullPath( e.FullPath ) == Path.GetFullPath( _AwaitingFileChange ) ) {
                        _AwaitingFileChange = null;
                    }
                } catch ( Exception tx ) {
                    ErrorHandling.DealMessageInfo( tx );
                }
            }
        }

        #endregion

        #endregion

    }

}
