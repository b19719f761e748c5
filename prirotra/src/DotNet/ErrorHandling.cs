using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace prirotra.DotNet
{
	/// <summary>
	/// The program's way to deal with errors: preconditions that throw, and exceptions and
	/// messages written to the trace (the trace file that TraceExtensions.Setup opens).
	/// </summary>
	public static class ErrorHandling
	{
		public enum eLogVerbosity { LOW, HIGH }

		public static void Require([DoesNotReturnIf(false)] bool condition, string conditionAsText) => Preconditions.Require(condition, conditionAsText);
		public static void Require([NotNull] object obj, string objAsText) => Preconditions.Require(obj, objAsText);

		/// <summary>
		/// Traces a caught exception as an error. With low verbosity only its message is traced,
		/// as a warning.
		/// </summary>
		/// <param name="depth">How many inner exceptions are traced as well.</param>
		public static void DealMessageError(Exception e, int depth = 0, eLogVerbosity logVerbosity = eLogVerbosity.HIGH)
		{
			if (logVerbosity == eLogVerbosity.LOW)
				Trace.TraceWarning(e.Message);
			else
				e.TraceError();
			if (depth > 0 && e.InnerException != null)
				DealMessageError(e.InnerException, depth - 1, logVerbosity);
		}

		public static void DealMessageError(Exception e, bool dontFlush) => e.TraceError(!dontFlush);

		/// <summary>Traces an exception that is expected now and then, as information.</summary>
		public static void DealMessageInfo(Exception e) => e.TraceInfo();

		public static void MessageError(string message) => Trace.TraceError(message);
		public static void MessageInfo(string message) => Trace.TraceInformation(message);

		/// <param name="shareWithUser">The trace is what a user sends in; it is written in any case.</param>
		public static void TraceError(this Exception e, bool flush = true, bool shareWithUser = false)
		{
			Trace.TraceError(e.ToString());
			if (flush)
				Trace.Flush();
		}

		public static void TraceInfo(this Exception e) => Trace.TraceInformation(e.ToString());
	}

	/// <summary>
	/// The extension forms of <see cref="ErrorHandling"/> (a using static of ErrorHandling calls
	/// the plain forms by their simple names).
	/// </summary>
	public static class ErrorHandlingExtensions
	{
		public static void Require([NotNull] this object obj, string objAsText) => ErrorHandling.Require(obj, objAsText);
		public static void DealMessageError(this Exception e, int depth = 0, ErrorHandling.eLogVerbosity logVerbosity = ErrorHandling.eLogVerbosity.HIGH) => ErrorHandling.DealMessageError(e, depth, logVerbosity);
		public static void DealMessageError(this Exception e, bool dontFlush) => ErrorHandling.DealMessageError(e, dontFlush);
		public static void DealMessageInfo(this Exception e) => ErrorHandling.DealMessageInfo(e);
	}
}
