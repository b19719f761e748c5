using System.Threading.Tasks;

namespace prirotra.Update.Interfaces {

    /// <summary>
    /// Yields the version to update to; Updater calls it once per target determination.
    /// </summary>
    public interface IVersionSelector< VersionT > where VersionT : IVersion {

        Task< VersionT > SelectAsync();

    }

}
