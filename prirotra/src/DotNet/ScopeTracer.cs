/*
 * Writes trace messages on entering and leaving a using scope, but only while tracing is globally
 * enabled.
 */
using System.Diagnostics;

namespace prirotra.DotNet
{
    public struct ScopeTracer : System.IDisposable
    {
        public static bool IsEnabled;

        private readonly string _Name;

        public ScopeTracer(string name)
        {
            _Name = name;
            if (!IsEnabled)
                return;
            System.Diagnostics.Trace.TraceInformation("entering " + name);
        }

        public void Dispose()
        {
            // IsEnabled is read again here, so toggling it inside a scope can log only one of the
            // two messages.
            if (!IsEnabled)
                return;
            System.Diagnostics.Trace.TraceInformation(_Name + " done");
        }
    }
}
