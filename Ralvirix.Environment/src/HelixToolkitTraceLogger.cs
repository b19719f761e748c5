/*
 * Forwards HelixToolkit log messages to System.Diagnostics.Trace, putting the message, class,
 * method and line into one string and mapping warnings and errors to the matching trace levels.
 */
using System;
using System.Diagnostics;

namespace Ralvirix.Environment
{
    public class HelixToolkitTraceLogger : HelixToolkit.Logger.ILogger
    {
        public void Log<MsgType>(HelixToolkit.Logger.LogLevel logLevel, MsgType msg, string className, string methodName, int lineNumber)
        {
            var s = string.Format("HelixToolkit message: \"{0}\", class: {1}, method: {2}, line: {3}", msg, className, methodName, lineNumber);
            // Warnings and errors flush the trace listeners at once. Every other level goes out as
            // information without a flush.
            switch (logLevel)
            {
                case HelixToolkit.Logger.LogLevel.Warning:
                    Trace.TraceWarning(s);
                    Trace.Flush();
                    return;
                case HelixToolkit.Logger.LogLevel.Error:
                    Trace.TraceError(s);
                    Trace.Flush();
                    return;
                default:
                    Trace.TraceInformation(s);
                    return;
            }
        }
    }
}
