/*
 * Owns the HTTP client for the update server and a timer that raises Poll at a fixed interval.
 * Other services share the client through HttpClient and listen to Poll. StartObserving must be
 * called before any Poll is raised.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using prirotra.DotNet;
using prirotra.Wpf;

namespace Ralvirix.Services
{
	public class UpdateService : ModelBase, IDisposable
	{
		public event Action Poll;

		protected HttpClient _Http;
		protected DispatcherTimer _PollTimer;

		/// <summary>
		/// Shared with SelfUpdateService's SelfUpdate, so disposing this service also ends their
		/// requests.
		/// </summary>
		public HttpClient HttpClient => _Http;

		public Task<HttpResponseMessage> GetFromFtpAsync(string path, HttpCompletionOption completionOption)
		{
			return HttpClient.GetAsync(UriFromFtpPath(path), completionOption);
		}
		
		public void Subscribe(Action action)
		{
			// Runs the action once straight away, so a subscriber does not wait a full interval
			// for its first call.
			action.Invoke();
			Poll += action;
		}

		public void Unsubscribe(Action action)
		{
			Poll -= action;
		}

		public static Uri UriFromFtpPath(string p)
		{
			// Resolves a relative path against the UpdateServer setting; SelfUpdateService uses it
			// to build its version file address.
			return Environment.Properties.Settings.ServerAddress(Environment.Properties.Settings.Default.UpdateServer, p);
		}

		public UpdateService()
		{
			var handler = new HttpClientHandler
			{
				MaxConnectionsPerServer = 64,
				Credentials = new NetworkCredential("update", "<update-password>")
			};
			_Http = new HttpClient(handler)
			{
				Timeout = Models.Data.ServiceInfo.TIMEOUT
			};
		}

		public void StartObserving()
		{
			Preconditions.Require(_PollTimer is null, "not observing yet");
			// Polls at twice the HTTP timeout; with a 30 s timeout this gives a poll every 60 s.
			var timeout = _Http.Timeout * 2;
			// This DispatcherTimer constructor starts the timer, at Background priority on the
			// application dispatcher.
			_PollTimer = new DispatcherTimer(timeout, DispatcherPriority.Background, OnPoll, prirotra.Wpf.Abbreviations.AppDispatcher);
		}

		protected void OnPoll(object sender, EventArgs e)
		{
			Poll?.Invoke();
		}

		public void Dispose()
		{
			// The timer is stopped before the client is disposed so that no later Poll runs with a
			// disposed client.
			_PollTimer?.Stop();
			_Http.Dispose();
		}
	}
}
