using System.Net.Http;
using System.Runtime.ConstrainedExecution;
using prirotra.Update.Implementations;

namespace prirotra.Update.ProposedUsage {
    /// <summary>
    /// Wires up an HTTP-based updater. One HttpClient is shared by the version selector and the
    /// replacer, and the current version name is "v" plus the product version. The caller supplies
    /// the update strategy, so for a name-based strategy the served names must use the same "v"
    /// form.
    /// </summary>
    public class ProposedUpdaterCreation00 {

        protected HttpClient _HttpClient;

        public static Updater< Version_UriAndPath > Create( HttpClient httpClient, System.Uri versionRequestUri, Interfaces.IUpdateStrategy< Version_UriAndPath > updateStrategy ) {
            var tVersionSelector = new VersionSelector_HttpPlain( httpClient, versionRequestUri );
            var tReplacer = new Replacer_HttpComplete( httpClient );
            var tCurrentVersionSource = new CurrentVersionSource_EntryAssemblyProductVersion();
            return new Updater< Version_UriAndPath >( tVersionSelector, updateStrategy, tReplacer, tCurrentVersionSource );
        }

    }

}
