/*
 * Serves the byte arrays in Files over HTTP on loopback: the constructor finds a free port, starts
 * the listener and leaves Serve answering in the background until Dispose closes it. The assembly
 * attribute runs the tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace prirotra.Tests
{
	/// <summary>Serves fixed files on a free loopback port for the tests that download.</summary>
	public sealed class LoopbackServer : IDisposable
	{
		private readonly HttpListener _Listener = new();
		public Dictionary<string, byte[]> Files { get; } = new();
		public string BaseUri { get; }

		public LoopbackServer()
		{
			// Port 0 lets the system pick a free port, and the probe is stopped so the listener
			// can take that number.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			BaseUri = $"http://127.0.0.1:{port}/";
			_Listener.Prefixes.Add(BaseUri);
			_Listener.Start();
			Task.Run(Serve);
		}

		private async Task Serve()
		{
			while (_Listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await _Listener.GetContextAsync(); } catch { return; }
				if (Files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out var content))
					await context.Response.OutputStream.WriteAsync(content);
				else
					context.Response.StatusCode = 404;
				context.Response.Close();
			}
		}

		public void Dispose() => _Listener.Close();
	}
}
