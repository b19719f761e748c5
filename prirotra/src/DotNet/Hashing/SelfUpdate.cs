using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace prirotra.DotNet.Hashing
{
    /// <summary>
    /// all cache paths ending on %LocalAppData%\&lt;product&gt;\Cache
    /// </summary>
    public class SelfUpdate : ModelBase
    {
        /// <summary>
        /// from File.Delete(x)
        /// <para>This exception is possible for EITHER of the two cases:
        /// IOException: The specified file is in use.
        /// -or- There is an open handle on the file, and the operating system is Windows XP or earlier. This open handle can result from enumerating directories and files.
        /// For more information, see the "How to: Enumerate Directories and Files" example in the Directory.EnumerateFiles(String, String, SearchOption) topic.
        /// </para>
        /// </summary>
        public string OldFilesSuffix { get; set; } = ".old";

        public string VersionCacheFolder { get; set; } = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), prirotra.DotNet.Abbreviations.ProductPathPart(), "Cache" );

        public string TargetVersionCachePath
        {
            get
            {
                Preconditions.Require( TargetVersion , nameof( TargetVersion ) );

                return Path.Combine( VersionCacheFolder , TargetVersion.Name + ".zip" );
            }
        }

        protected readonly string _ThisApplicationRootFolder = Path.GetDirectoryName( prirotra.DotNet.Abbreviations.ExeInfo.FileName );

        private readonly HttpClient _HttpClient;

        public SelfUpdate( HttpClient httpClient )
        {
            _HttpClient = httpClient;
        }

        /// <summary>
        /// <para>
        /// Simply copying a new file into <see cref="_ThisApplicationRootFolder"/> is NOT permitted while the current exe is running.
        /// For changing the exe there is the trick to move the current exe into a different location (it might be open but does not block renaming of _THAT_ file),
        /// then moving the new exe in and restarting the app. On the next start all sanity checks shall be performed again before continueing with the real application.
        /// </para>
        /// <para>Moving a <strong>directory</strong> if the current assembly resides in that directory is ALSO NOT permitted while ANY of the files therein are open.</para>
        /// </summary>
        public void ApplyDownloadedVersion()
        {
            Preconditions.Require( TargetVersion , nameof( TargetVersion ) );

            ForEachEntryInCache( ( entry , targetPathOnDrive ) =>
            {
                Directory.CreateDirectory( Path.GetDirectoryName( targetPathOnDrive ) );

                if( File.Exists( targetPathOnDrive ) )
                {
                    string oldFilename = targetPathOnDrive + OldFilesSuffix;

                    if( !File.Exists( oldFilename ) )
                        File.Move( targetPathOnDrive , oldFilename );
                }

                using( var fs = File.Create( targetPathOnDrive ) )
                using( var e = entry.Open() )
                {
                    e.CopyTo( fs );
                    fs.Flush( true );
                }

                return false;
            } );
        }

        protected void ForEachEntryInCache( Func<ZipArchiveEntry , string , bool> action )
        {
            Preconditions.Require( TargetVersion , nameof( TargetVersion ) );

            using( var zip = ZipFile.OpenRead( TargetVersionCachePath ) )
            {
                foreach( var entry in zip.Entries )
                {
                    string targetDirectoryOnDrive = TargetFilePathOnDrive( entry , TargetVersion.DirectoryInSource , _ThisApplicationRootFolder );

                    if( targetDirectoryOnDrive != null ) //file whitelist by zip directory
                    {
                        if( action( entry , targetDirectoryOnDrive ) )
                            return;
                    }
                }
            }
        }

        public void CleanupOldApplicationFiles()
        {
            foreach( string f in Directory.EnumerateFiles( _ThisApplicationRootFolder , "*" + OldFilesSuffix , SearchOption.AllDirectories ) )
            {
                File.Delete( f );
            }
        }

        public void CleanupOldNonTargetVersions( double keepLastAccessedDays = 30 )
        {
            string targetVersionPath = TargetVersionCachePath;

            foreach( string otherVersion in prirotra.DotNet.Abbreviations.UnusedFiles( Directory.EnumerateFiles( VersionCacheFolder , "*.zip" , SearchOption.AllDirectories ).Where( t => t != targetVersionPath ) , keepLastAccessedDays ) )
            {
                File.Delete( otherVersion );
            }
        }

        public bool VerifyCurrentState()
        {
            Preconditions.Require( TargetVersion , nameof( TargetVersion ) );

            bool result = true; //we can not stop early easily ... so we use a flag

            ForEachEntryInCache( ( entry , targetPathOnDrive ) =>
            {
                try
                {
                    uint fileCrc = BitConverter.ToUInt32( Abbreviations.HashFileCrc32( targetPathOnDrive ) );

                    Preconditions.Require( entry.Crc32 == fileCrc , "hashes match" );
                }
                catch( Exception ex )
                {
                    TraceExtensions.TraceErrorException( ex );
                    result = false;
                    return true; //break
                }
                return false; //continue
            } );

            Trace.TraceInformation( $"state valid: {result}" );
            return result;
        }

        public class Version
        {
            /// <summary>
            /// Major.minor.patch-lastInfo
            /// </summary>
            public string Name { get; set; }

            public Uri SourceUri { get; set; }

            /// <summary>
            /// directory case insensitive, examples: NonNull,"","programDirectory1/subdirectory","other/dir/3"
            /// <para>relative to the root of the archive, file paths are correct if they start with this, then are unchanged. 
            /// Files NOT starting with this are IGNORED.</para>
            /// <para>No leading slash.</para>
            /// </summary>
            public string DirectoryInSource { get; set; }

            public override bool Equals( object obj )
            {
                return obj is Version v && Name == v.Name && SourceUri == v.SourceUri && DirectoryInSource == v.DirectoryInSource;
            }

            public override int GetHashCode()
            {
                return Name.GetHashCode();
            }

            public bool IsCurrent => Name == "v" + prirotra.DotNet.Abbreviations.ApplicationInfo.ProductVersion; // NonNull
        }

        public async Task UpdateTargetVersionAsync( Uri requestUri )
        {
            using HttpResponseMessage response = await _HttpClient.GetAsync( requestUri , HttpCompletionOption.ResponseHeadersRead );
            response.EnsureSuccessStatusCode();

            var tmp = ( await response.Content.ReadAsStringAsync() ).Split( '|' ).Select( t => t.Trim() ).ToArray();

            Preconditions.Require( tmp.Length == 3 , "Response contains 3 elements" );

            _ = Uri.TryCreate( tmp[ 1 ] , UriKind.Absolute , out var uri );

            TargetVersion = new Version
            {
                Name = tmp[ 0 ] ,
                SourceUri = uri ,
                DirectoryInSource = tmp[ 2 ] ,
            };
        }

        public async Task DownloadTargetVersionAsync()
        {
            Preconditions.Require( TargetVersion , nameof( TargetVersion ) );

            Directory.CreateDirectory( VersionCacheFolder );
            using HttpResponseMessage response = await _HttpClient.GetAsync( TargetVersion.SourceUri , HttpCompletionOption.ResponseHeadersRead );
            response.EnsureSuccessStatusCode();
            using( FileStream file = File.Create( TargetVersionCachePath ) )
            {
                await response.Content.CopyToAsync( file ); ;
            }
        }

        /// <summary>
        /// only valid after calling <see cref="UpdateTargetVersionAsync"/>
        /// </summary>
        public Version TargetVersion
        {
            get { return _TargetVersion; }
            set { SetProperty( ref _TargetVersion , value ); }
        }
        private Version _TargetVersion;

        public static string TargetFilePathOnDrive( ZipArchiveEntry entry , string directoryInArchive , string directoryOnDrive )
        {
            if( ( entry.ExternalAttributes & 0x10 ) > 0 )
                return null;

            directoryInArchive = string.IsNullOrEmpty( directoryInArchive ) ? "" : directoryInArchive + "/";

            if( !string.IsNullOrEmpty( directoryInArchive ) && !entry.FullName.StartsWith( directoryInArchive , StringComparison.OrdinalIgnoreCase ) )
                return null;

            string relativePath = entry.FullName.Substring( directoryInArchive.Length );

            string rootFullPath = Path.GetFullPath( directoryOnDrive );
            if( !rootFullPath.EndsWith( Path.DirectorySeparatorChar.ToString() ) && !rootFullPath.EndsWith( Path.AltDirectorySeparatorChar.ToString() ) )
                rootFullPath += Path.DirectorySeparatorChar;

            string targetFullPath = Path.GetFullPath( Path.Combine( rootFullPath , relativePath ) );
            if( !targetFullPath.StartsWith( rootFullPath , StringComparison.OrdinalIgnoreCase ) )
                return null;

            return Path.Combine( directoryOnDrive , relativePath );
        }
    }
}
