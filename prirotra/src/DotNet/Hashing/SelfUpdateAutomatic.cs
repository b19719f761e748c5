/*
 * Wraps a SelfUpdate with retries and one-shot flags to drive a startup check and an update
 * install. InitAndVerifyAsync removes leftover files ending in the old-files suffix, fetches the
 * target version descriptor, and prunes other cached archives. Only when the target equals the
 * running version does it make sure the archive is cached and compare installed file CRCs; it
 * returns true only if that check passes. ApplyTargetVersionAsync writes the archive contents over
 * the install and verifies them, repeating the whole download-apply-verify round up to
 * RetryAttemptsFull times. Both paths share _TargetVersionCacheValid and _OldFilesCleaned, so
 * repeated calls skip work already done, and the cache flag is recomputed whenever TargetVersion
 * changes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace prirotra.DotNet.Hashing
{
    public class SelfUpdateAutomatic
    {
        /// <summary>
        /// Retry settings for network steps: 3 attempts 5 seconds apart. Because the delay also
        /// follows the last failure, a step that keeps failing spends about 15 seconds waiting
        /// before TryMultipleTimes throws.
        /// </summary>
        [Obsolete]
        public DevicePerformance DevicePerformanceHttp { get; set; } = new DevicePerformance
        {
            RetryAttempts = 3 ,
            RetryAttemptDelay = TimeSpan.FromSeconds( 5 ) ,
        };
        /// <summary>
        /// Retry settings for filesystem steps: 10 attempts half a second apart, which adds up to
        /// about 5 seconds of delays in total.
        /// </summary>
        [Obsolete]
        public DevicePerformance DevicePerformanceFilesystem { get; set; } = new DevicePerformance
        {
            RetryAttempts = 10 ,
            RetryAttemptDelay = TimeSpan.FromSeconds( .5 ) ,
        };

        /// <summary>
        /// Number of full download-apply-verify rounds in ApplyTargetVersionAsync, counted
        /// separately from the per-step retries.
        /// </summary>
        public int RetryAttemptsFull { get; set; } = 3; //GuardUpdateWithRetries

        /// <summary>
        /// Runs the action until it completes without throwing, logging each exception and waiting
        /// the delay after every failure. After RetryAttempts failures it throws TimeoutException.
        /// With RetryAttempts at zero or less, the loop never runs and it throws at once without
        /// calling the action.
        /// </summary>
        [Obsolete]
        protected async Task TryMultipleTimes( Func<Task> action , DevicePerformance devicePerformance , string debugName = "action" )
        {
            for( int i = 0 ; i < devicePerformance.RetryAttempts ; i++ )
            {
                try
                {
                    Trace.TraceInformation( "starting " + debugName );
                    await action();
                    Trace.TraceInformation( debugName + " succeeded" );
                    return;
                }
                catch( Exception ex )
                {
                    TraceExtensions.TraceErrorException( ex );
                }
                Trace.TraceInformation( debugName + " failed. retrying ..." );
                await Task.Delay( devicePerformance.RetryAttemptDelay );
            }
            throw new TimeoutException( "exceeded maximum number of tries" );
        }

        private readonly SelfUpdate _SelfUpdate;

        public SelfUpdate Wrapped => _SelfUpdate;

        /// <summary>
        /// Set once the target archive is known to be in the cache. It is cleared when
        /// TargetVersion changes to null or to a version without a cached file, and after a failed
        /// apply round, which forces a new download.
        /// </summary>
        protected bool _TargetVersionCacheValid; //OPTIM
        /// <summary>
        /// Once true, later cleanup calls on this instance do nothing.
        /// </summary>
        protected bool _OldFilesCleaned;

        public SelfUpdateAutomatic( SelfUpdate selfUpdate )
        {
            _SelfUpdate = selfUpdate;
            // Keeps the cache flag in step with TargetVersion changes made on the wrapped object.
            _SelfUpdate.Subscribe( ModelPropChanged , true );
        }

        private void ModelPropChanged( object sender , PropertyChangedEventArgs e )
        {
            if( e.Is( nameof( SelfUpdate.TargetVersion ) ) )
            {
                if( _SelfUpdate.TargetVersion == null )
                {
                    _TargetVersionCacheValid = false;
                }
                else
                {
                    // A file named after the version counts as cached; its contents are not
                    // checked here.
                    _TargetVersionCacheValid = File.Exists( _SelfUpdate.TargetVersionCachePath );
                }
            }
        }

        protected async Task PrepareTargetVersionCacheIfNeeded( IProgress<ProgressUpdate> progress = null )
        {
            if( _TargetVersionCacheValid )
                return;

            // A failure while building or reporting progress is logged and does not stop the
            // download.
            try
            {
                progress?.Report( new ProgressUpdate { StateDescription = string.Format( Resources.SelfUpdate_DownloadingTargetVersion , _SelfUpdate.TargetVersion.Name ) } );
            }
            catch( Exception ex )
            {
                TraceExtensions.TraceErrorException( ex );
            }
            await TryMultipleTimes( _SelfUpdate.DownloadTargetVersionAsync , DevicePerformanceHttp , "downloading target version" );
            // Set only after the download succeeds; if TryMultipleTimes throws, the flag stays
            // false.
            _TargetVersionCacheValid = true;
        }

        protected async Task CleanupOldApplicationFilesIfNeeded( IProgress<ProgressUpdate> progress = null )
        {
            if( _OldFilesCleaned )
                return;

            progress?.Report( new ProgressUpdate { StateDescription = Resources.SelfUpdate_CleaningUpPreviousVersion } );
            // Task.Run moves the synchronous file deletions off the caller's thread so the retry
            // loop can await them.
            await TryMultipleTimes( () => Task.Run( () => _SelfUpdate.CleanupOldApplicationFiles() ) , DevicePerformanceFilesystem , "cleaning up old files" );
            _OldFilesCleaned = true;
        }

        /// <summary>
        /// <see cref="TryMultipleTimes(Func{Task}, DevicePerformance, string)"/> for all I/O operations of file and http
        /// </summary>
        /// <returns>true if no further actions are required,
        /// false otherwise or if unsure</returns>
        public async Task<bool> InitAndVerifyAsync( Uri targetVersionRequestUri , IProgress<ProgressUpdate> progress = null )
        {
            // A cleanup failure is logged and startup goes on. The flag stays false, so
            // ApplyTargetVersionAsync tries the cleanup again.
            try
            {
                await CleanupOldApplicationFilesIfNeeded( progress );
            }
            catch( Exception ex )
            {
                TraceExtensions.TraceErrorException( ex );
            }

            progress?.Report( new ProgressUpdate { StateDescription = Resources.SelfUpdate_UpdatingTargetVersion } );
            // If every retry fails, the TimeoutException is not caught here and reaches the
            // caller.
            await TryMultipleTimes( () => _SelfUpdate.UpdateTargetVersionAsync( targetVersionRequestUri ) , DevicePerformanceHttp , "updating TargetVersion" );

            Preconditions.Require( _SelfUpdate.TargetVersion , nameof( _SelfUpdate.TargetVersion ) );

            progress?.Report( new ProgressUpdate { StateDescription = Resources.SelfUpdate_CleaningUpUnusedVersions } );
            // Pruning other cached archives is best effort; errors are only logged.
            try
            {
                _SelfUpdate.CleanupOldNonTargetVersions();
            }
            catch( Exception ex )
            {
                TraceExtensions.TraceErrorException( ex );
            }

            // When the target differs from the running version, download and verification are
            // skipped and the method returns false, meaning an apply is needed.
            if( _SelfUpdate.TargetVersion.IsCurrent )
            {
                await PrepareTargetVersionCacheIfNeeded( progress );

                progress?.Report( new ProgressUpdate { StateDescription = Resources.SelfUpdate_VerifyingCurrentState } );

                bool valid = false;
                try
                {
                    // VerifyCurrentState returns false rather than throwing on a mismatch, so
                    // TryMultipleTimes counts a mismatch as success and does not retry. The |=
                    // keeps valid true once any attempt reports true.
                    await TryMultipleTimes( () => Task.Run( () => valid |= _SelfUpdate.VerifyCurrentState() ) , DevicePerformanceFilesystem , "verifying current state" );
                }
                catch( Exception ex )
                {
                    TraceExtensions.TraceErrorException( ex );
                }


                // A CRC mismatch or exhausted retries leaves valid false, and the method falls
                // through to return false.
                if( valid )
                {
                    progress?.Report( new ProgressUpdate { StateDescription = Resources.SelfUpdate_InstallationCorrect } );
                    return true;
                }
            }

            return false;
        }

        public async Task ApplyTargetVersionAsync( IProgress<ProgressUpdate> progress = null )
        {
            Preconditions.Require( _SelfUpdate.TargetVersion , nameof( _SelfUpdate.TargetVersion ) );

            // This call is not wrapped in a try, so a cleanup failure ends the apply with an
            // exception.
            await CleanupOldApplicationFilesIfNeeded( progress );

            for( int i = 0 ; i < RetryAttemptsFull ; i++ )
            {
                // In the first round this downloads only if no archive is cached. Later rounds
                // download again because a failed round clears the cache flag.
                await PrepareTargetVersionCacheIfNeeded( progress );

                bool valid = false;
                try
                {
                    progress?.Report( new ProgressUpdate { StateDescription = Resources.SelfUpdate_ApplyingVersion } );
                    // Existing files are renamed with the old-files suffix before being
                    // overwritten, which lets a running executable be replaced. The renamed files
                    // are removed by the cleanup step.
                    await TryMultipleTimes( () => Task.Run( () => _SelfUpdate.ApplyDownloadedVersion() ) , DevicePerformanceFilesystem , "applying downloaded version" );

                    progress?.Report( new ProgressUpdate { StateDescription = Resources.SelfUpdate_VerifyingCurrentState } );
                    await TryMultipleTimes( () => Task.Run( () => valid |= _SelfUpdate.VerifyCurrentState() ) , DevicePerformanceFilesystem , "verifying current state" );
                }
                catch( Exception ex )
                {
                    TraceExtensions.TraceErrorException( ex );
                }
                if( valid )
                {
                    progress?.Report( new ProgressUpdate { StateDescription = Resources.SelfUpdate_InstallationCorrectRestart } );
                    return;
                }

                // Makes the next round fetch a fresh copy of the archive in case the cached one is
                // bad.
                _TargetVersionCacheValid = false; //re-download if necessary
            }

            // Reached after RetryAttemptsFull failed rounds, or at once when RetryAttemptsFull is
            // zero or less.
            throw new TimeoutException( "exceeded maximum number of tries to create a valid state" );
        }
    }
}
