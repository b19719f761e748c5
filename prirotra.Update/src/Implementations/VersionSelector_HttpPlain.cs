/*
 * Reads the target version from a plain-text HTTP response of exactly three '|'-separated fields:
 * name, zip source URI and directory in the source, each trimmed. For example, "v1.2 | <zip uri> |
 * foo" yields Name "v1.2" and DirectoryInSource "foo". A text like "v1.2|<zip uri>|" still has
 * three fields, and its empty directory makes the replacer take the whole archive.
 */
using System.Net.Http;
using System.Runtime.ConstrainedExecution;
using System.Threading.Tasks;
using prirotra.DotNet;
using prirotra.Update.Interfaces;

namespace prirotra.Update.Implementations {
    public class VersionSelector_HttpPlain : IVersionSelector< Version_UriAndPath > {

        protected HttpClient HttpClient { get; }

        protected System.Uri RequestUri { get; }

        public VersionSelector_HttpPlain( HttpClient httpClient, System.Uri requestUri ) {
            HttpClient = httpClient;
            RequestUri = requestUri;
        }

        public async Task< Version_UriAndPath > SelectAsync() {
            HttpResponseMessage tHttpResponseMessage = await HttpClient.GetAsync( RequestUri );
            ErrorHandling.Require( tHttpResponseMessage.IsSuccessStatusCode, "Response status code means success" );
            string tContent = await tHttpResponseMessage.Content.ReadAsStringAsync();
            string[] tElements = tContent.Split( '|' );
            ErrorHandling.Require( tElements.Length == 3, "Response contains 3 elements" );
            for ( int i = 0; i < tElements.Length; i++ ) {
                tElements[ i ] = tElements[ i ].Trim();
            }
            var tVersion = new Version_UriAndPath() {
                Name = tElements[ 0 ],
                SourceUri = new System.Uri( tElements[ 1 ] ),
                DirectoryInSource = tElements[ 2 ],
            };
            return tVersion;
        }
    }

}
