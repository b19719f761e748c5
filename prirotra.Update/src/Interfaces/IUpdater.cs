using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace prirotra.Update.Interfaces {

    /// <summary>
    /// Two-step update contract: determine a target (default meaning no update needed), then update
    /// to it, with property-change notifications.
    /// </summary>
    public interface IUpdater< VersionT > : INotifyPropertyChanged where VersionT : IVersion {

        Task< VersionT > DetermineTargetVersionAsync( IProgress< OperationState > progress );

        Task UpdateAsync( VersionT toVersion, IProgress< OperationState > progress );

    }

}
