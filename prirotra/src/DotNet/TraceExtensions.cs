using System;
using System.IO;
using System.Collections.Generic;
using static prirotra.DotNet.Abbreviations;
using System.Diagnostics;

namespace prirotra.DotNet
{
	public static class TraceExtensions
	{
		public static string TargetFolderPath { get; private set; }
		public static string ActiveTraceTextFilePath { get; private set; }

		public static void TraceInfoEnvironment() {
			try { Trace.TraceInformation($"os version {Environment.OSVersion}"); } catch (Exception ex) { TraceErrorException(ex); }
			try { Trace.TraceInformation($"application product version {Abbreviations.ApplicationInfo.ProductVersion}"); } catch (Exception ex) { TraceErrorException(ex); }
			try { Trace.TraceInformation($"exe path {Abbreviations.ExeInfo.FileName}"); } catch (Exception ex) { TraceErrorException(ex); }
			try { Trace.TraceInformation($"current culture {System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag}"); } catch (Exception ex) { TraceErrorException(ex); }
		}

		/// <summary>
		/// depth is ignored; the call only forwards to the overload without it.
		/// </summary>
		[Obsolete("use exception extensions. depth is always ignored.")] public static void TraceErrorException(Exception ex, int depth, bool dontFlush = false) => TraceErrorException(ex, dontFlush);
		[Obsolete("use exception extensions")] public static void TraceErrorException(this Exception ex, bool dontFlush = false) => ex.TraceError(!dontFlush, shareWithUser: true);
		[Obsolete("use exception extensions")] public static void TraceInfoException(this Exception ex) => ex.TraceInfo();

		/// <param name="targetFolderPath">If null then targeting .TraceInformation() etc. will not make any attempts to write the content to the custom file. Otherwise this method will create a file under the target path with a name based on the current time and id of the hosting process id. Makes no attempt to follow up on writes to the listener and its content</param>
		/// <param name="deleteFilesOlderThan">If passed then in any case old files will be removed in the directory before starting the trace</param>
		/// <remarks>Warning: System.Diagnostics.Trace can be a thin layer on exception handling without writing anything</remarks>
		public static void Setup(string? targetFolderPath, double deleteFilesOlderThan = double.NaN, System.Diagnostics.TraceOptions options = System.Diagnostics.TraceOptions.DateTime)
		{
			Trace.TraceInformation($"Trace setup");
			List<Exception> exceptions = new();
			// Stored even when null, which disables file output.
			TargetFolderPath = targetFolderPath!;
			if (targetFolderPath != null)
			{
				// Failures here and below are collected and traced only after the listeners are
				// configured, so setup continues and still writes the trace file.
				try
				{ Directory.CreateDirectory(targetFolderPath); }
				catch (Exception ex)
				{ exceptions.Add(ex); }
				if (!double.IsNaN(deleteFilesOlderThan))
				{
					try
					{
						foreach (string path in Directory.EnumerateFiles(targetFolderPath, "*", SearchOption.TopDirectoryOnly).OldFiles(deleteFilesOlderThan))
							try
							{ File.Delete(path); }
							catch (Exception ex)
							{ exceptions.Add(ex); }
					}
					catch (Exception ex)
					{ exceptions.Add(ex); }
				}
				// Stays 0 if the process id cannot be read; the file name then ends in _0.
				int pid = 0;
				try
				{ pid = System.Diagnostics.Process.GetCurrentProcess().Id; }
				catch (Exception ex)
				{ exceptions.Add(ex); }
				// The sortable "s" time format contains colons, which are invalid in file names
				// and get replaced by '-'. The pid keeps names apart when processes start in the
				// same second.
				string traceFilePath = Path.Combine(targetFolderPath, $"trace_{DateTime.Now.ToString("s").ReplaceForFilesystem('-').BuildString()}_{pid}.txt");
				Trace.Listeners.Add(new TextWriterTraceListener(traceFilePath));
				ActiveTraceTextFilePath = traceFilePath;
			}
			// Applies the options to every registered listener, including ones added before this
			// call.
			foreach (object? item in Trace.Listeners)
				if (item is TraceListener listener)
					listener.TraceOutputOptions = options;
			foreach (Exception ex in exceptions)
				ex.TraceInfo();
		}

		public static void Shutdown()
		{
			Trace.TraceInformation($"Trace shutdown");
			// Writes buffered output to the trace file; without it the end of the trace can be
			// lost.
			Trace.Flush();
		}
	}
}
