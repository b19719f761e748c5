/*
 * Declares the HTTP access used to reach the company's servers. The two members marked obsolete
 * build and send a raw HttpWebRequest. The newer members perform a request with cancellation, or a
 * SOAP request whose result is cut out between given start and end tokens and typed as T.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Ralvirix.EasyModel.Services
{
    public interface IRalvirixWebService : IDisposable
    {
        [Obsolete]
        HttpWebRequest CreateRequest(string uri, string content);

        [Obsolete]
        Task<string> GetResponseAsync(HttpWebRequest request);

        Task<HttpResponseMessage>  PerformRequestAsync(string uri, string content, CancellationToken cancellationToken);
        Task<T> PerformCommonSoapRequestAsync<T>(string uri, string document, string resultStartToken, string resultEndToken, CancellationToken cancellationToken, string debugRequestName = "Request", bool fixDecimalSeparators = false);
    }
}
