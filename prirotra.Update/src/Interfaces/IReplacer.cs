/*
 * Replaces the installed files with those of the given version, reporting progress along the way.
 */
using System;
using System.Threading.Tasks;

namespace prirotra.Update.Interfaces {
    public interface IReplacer< VersionT > where VersionT : IVersion {

        Task ReplaceCurrentWithAsync( VersionT p, IProgress< Update.OperationState > progress );

    }

}
