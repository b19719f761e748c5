/*
 * Drives an update in two calls. DetermineTargetVersionAsync asks the selector for a target,
 * builds the current version from the current-version source's name and lets the strategy compare
 * them. It returns default (null for reference types) when no update is needed. UpdateAsync then
 * hands a non-null target to the replacer. Both methods report progress, pass failures to
 * ErrorHandling.DealMessageError, report a failed state at 0 and rethrow.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Threading.Tasks;
using prirotra.DotNet;
using prirotra.Update.Interfaces;

namespace prirotra.Update.Implementations {
    public class Updater< VersionT > : ModelBase, IUpdater< VersionT > where VersionT : IVersion, new() {

        #region Properties

        protected IVersionSelector< VersionT > VersionSelector { get; }

        protected IUpdateStrategy< VersionT > UpdateStrategy { get; }

        protected IReplacer< VersionT > Replacer { get; }

        protected ICurrentVersionSource CurrentVersionSource { get; }

        #endregion

        #region Constructors

        public Updater( IVersionSelector< VersionT > versionSelector, IUpdateStrategy< VersionT > updateStrategy, IReplacer< VersionT > replacer, ICurrentVersionSource currentVersionSource ) {
            VersionSelector = versionSelector;
            UpdateStrategy = updateStrategy;
            Replacer = replacer;
            CurrentVersionSource = currentVersionSource;
        }

        #endregion

        #region Methods

        public async Task< VersionT > DetermineTargetVersionAsync( IProgress< OperationState > progress ) {
            VersionT tTargetVersion;
            try {
                progress.Report( new OperationState( Strings.OperationName_DetermineTargetVersion_Start, 0 ) );
                tTargetVersion = await VersionSelector.SelectAsync();
                progress.Report( new OperationState( Strings.OperationName_DetermineTargetVersion_CheckNeed, 0.5f ) );
                var tIsUpdateNeeded = true;
                // Only Name is set on the current version; the strategy receives it as pFrom and
                // the selected target as pTo.
                var tCurrentVersion = new VersionT() { Name = CurrentVersionSource.GetCurrentVersionName() };
                if( tCurrentVersion != null ) {
                    tIsUpdateNeeded = await UpdateStrategy.CheckIsUpdateNeededAsync( tCurrentVersion, tTargetVersion );
                }
                // Don't do the update if not needed.
                if( !tIsUpdateNeeded ) {
                    // The default value signals "nothing to do"; UpdateAsync skips replacement for
                    // it.
                    tTargetVersion = default( VersionT );
                }
                progress.Report( new OperationState( Strings.OperationName_DetermineTargetVersion_Done, 1 ) );
                await Task.Delay( 50 );
            } catch( Exception tx ) {
                ErrorHandling.DealMessageError( tx );
                progress.Report( new OperationState( Strings.OperationName_DetermineTargetVersion_Failed, 0 ) );
                throw tx;
            }
            return tTargetVersion;
        }

        public async Task UpdateAsync( VersionT toVersion, IProgress< OperationState > progress ) {
            try {
                // A null target skips replacement but still reports Update_Done at 1.
                if( toVersion != null ) {
                    var tLocalProgress = new Progress< OperationState >( pNewState => {
                        // Forwards the replacer's name and completion unchanged: 0 + 1 * c maps
                        // its 0 to 1 range directly onto the caller's.
                        progress.Report( new OperationState( pNewState.Name, 0 + 1*pNewState.Completion ) );
                    } );
                    await Replacer.ReplaceCurrentWithAsync( toVersion, tLocalProgress );
                }
                progress.Report( new OperationState( Strings.OperationName_Update_Done, 1 ) );
            } catch( Exception tx ) {
                ErrorHandling.DealMessageError( tx );
                progress.Report( new OperationState( Strings.OperationName_Update_Failed, 0 ) );
                throw tx;
            }
        }

        #endregion

    }

}
