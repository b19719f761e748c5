/*
 * Tests of the HTTP answer helpers, the upload sources of target files, and update addresses built
 * from the server setting.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Ralvirix.Models;
using Ralvirix.Services;
using Xunit;

namespace Ralvirix.Tests
{
	public class ServicesTests
	{
		[Fact]
		public async Task FailedAnswerThrowsWithItsStatusAndContent()
		{
			var answer = new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = new StringContent("customer unknown") };
			Assert.Contains("customer unknown", answer.ToDetailedMessage());
			// For a status that is not a success, HandleCommon throws HttpRequestException with
			// the status and the body text; an OK answer passes without an exception.
			var error = await Assert.ThrowsAsync<HttpRequestException>(answer.HandleCommon);
			Assert.Equal(HttpStatusCode.BadRequest, error.StatusCode);
			Assert.Contains("customer unknown", error.Message);
			await new HttpResponseMessage(HttpStatusCode.OK).HandleCommon();
		}

		[Fact]
		public void TargetFilesGiveTheBytesToUpload()
		{
			string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Details.txt");
			File.WriteAllText(path, "on disk");
			using (var reader = new StreamReader(new TargetFileFromMetaFile(new FileMeta { Path = path }).Open()))
				Assert.Equal("on disk", reader.ReadToEnd());
			// The ä checks that the string survives the conversion to bytes and StreamReader's
			// decoding back to text.
			using (var reader = new StreamReader(new TargetFileFromString(new FileMeta { Path = "Details.txt" }, "in memory ä").Open()))
				Assert.Equal("in memory ä", reader.ReadToEnd());
		}

		[Fact]
		public void UpdateAddressesFollowTheServerSetting()
		{
			var settings = Ralvirix.Environment.Properties.Settings.Default;
			Assert.Equal(new Uri("https://update.example/full/active.txt"), UpdateService.UriFromFtpPath("full/active.txt"));
			// Changes the shared setting for this test only; the finally block sets it back so
			// other tests see the usual server.
			settings.UpdateServer = "http://127.0.0.1:5099/";
			try
			{
				Assert.Equal(new Uri("http://127.0.0.1:5099/upload/active.txt"), UpdateService.UriFromFtpPath("upload/active.txt"));
			}
			finally
			{
				settings.UpdateServer = "https://update.example/";
			}
		}
	}
}
