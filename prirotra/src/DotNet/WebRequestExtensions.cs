/*
 * Writes a string as an HTTP request body, encoded as UTF-8 unless another encoding is given.
 */
using System;
using System.Net;
using System.Text;

namespace prirotra.DotNet
{
	public static class WebRequestExtensions
	{
		[Obsolete("prefer System.Net.Http.HttpClient")]
		public static void WriteContent(this System.Net.HttpWebRequest request, string content, System.Text.Encoding? encoding = null)
		{
			encoding ??= System.Text.Encoding.UTF8;
			var byteArray = encoding.GetBytes(content);
			// Set from the encoded byte count before the request stream is opened, since
			// HttpWebRequest rejects changes after that.
			request.ContentLength = byteArray.Length;
			using (System.IO.Stream dataStream = request.GetRequestStream())
			{
				dataStream.Write(byteArray, 0, byteArray.Length);
			}
		}
	}
}
