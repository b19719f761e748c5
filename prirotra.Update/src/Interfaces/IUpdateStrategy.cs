using System.Threading.Tasks;

namespace prirotra.Update.Interfaces {

    /// <summary>
    /// Decides whether moving from pFrom to pTo needs an update; Updater passes the current version
    /// first.
    /// </summary>
    public interface IUpdateStrategy< VersionT > where VersionT : IVersion {

        Task< bool > CheckIsUpdateNeededAsync( VersionT pFrom, VersionT pTo );

    }

}
