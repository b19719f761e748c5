using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using prirotra.DotNet;
using Ralvirix.Models.Data;
using Ralvirix.Services;

namespace Ralvirix.EasyModel.Services
{
    /// <summary>
    /// Posts XML documents to the order system's web services. A call that does not succeed
    /// throws with the status and the server's answer.
    /// </summary>
    public class RalvirixWebService : IRalvirixWebService
    {
        protected const string CONTENT_TYPE = "text/xml";

        protected HttpClient _Http = new HttpClient { Timeout = ServiceInfo.TIMEOUT };

        /// <summary>
        /// The document is written into the request here; GetResponseAsync sends it.
        /// </summary>
        [Obsolete]
        public HttpWebRequest CreateRequest(string uri, string content)
        {
            var request = WebRequest.CreateHttp(uri);
            request.Method = "POST";
            request.ContentType = CONTENT_TYPE + "; charset=utf-8";
            var body = Encoding.UTF8.GetBytes(content);
            request.ContentLength = body.Length;
            using (var stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            return request;
        }

        [Obsolete]
        public async Task<string> GetResponseAsync(HttpWebRequest request)
        {
            try
            {
                using var response = await request.GetResponseAsync();
                using var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                return await reader.ReadToEndAsync();
            }
            catch (WebException e)
            {
                // A refusal (e.g. a SOAP fault with status 500) carries its status and answer on.
                throw new WebException(NetworkErrorOperations.DetailedMessage(e), e, e.Status, e.Response);
            }
        }

        /// <summary>
        /// The caller owns the response: it disposes it and checks its status.
        /// </summary>
        public Task<HttpResponseMessage> PerformRequestAsync(string uri, string content, CancellationToken cancellationToken)
        {
            return _Http.PostAsync(uri, new StringContent(content, Encoding.UTF8, CONTENT_TYPE), cancellationToken);
        }

        /// <summary>
        /// Reads the answer from the first start token through the following end token, both
        /// included, so the result element keeps its own name and namespace.
        /// </summary>
        public async Task<T> PerformCommonSoapRequestAsync<T>(string uri, string document, string resultStartToken, string resultEndToken, CancellationToken cancellationToken, string debugRequestName = "Request", bool fixDecimalSeparators = false)
        {
            using var response = await PerformRequestAsync(uri, document, cancellationToken);
            response.EnsureSuccessStatusCode_MessageIfNoSuccess(debugRequestName, document);
            var answer = await response.Content.ReadAsStringAsync(cancellationToken);

            var start = answer.IndexOf(resultStartToken, StringComparison.Ordinal);
            var end = start < 0 ? -1 : answer.IndexOf(resultEndToken, start, StringComparison.Ordinal);
            ErrorHandling.Require(end >= 0, $"{debugRequestName} answer holds {resultStartToken}...{resultEndToken}");
            var result = answer.Substring(start, end + resultEndToken.Length - start);

            // Decimals written with a comma, e.g. <Line_Amount>10,5</Line_Amount>, are what
            // XmlSerializer cannot read.
            if (fixDecimalSeparators)
                result = Regex.Replace(result, @">(-?\d+),(\d+)<", ">$1.$2<");

            return Abbreviations.DeserializeXml<T>(result);
        }

        public void Dispose()
        {
            _Http.Dispose();
        }
    }
}
