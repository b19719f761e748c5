/*
 * Shows a wait cursor while a blocking operation runs on the UI thread.
 */
using System.Windows.Input;
using System.Windows.Threading;

namespace prirotra.Wpf
{
    #nullable enable
    public static class BlockingOperationIndication
    {
        public static void Do()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // The reset is queued at Input priority, so it runs only once the current thread's
            // dispatcher is free after the synchronous work in progress; the wait cursor stays up
            // until then.
            Dispatcher.CurrentDispatcher.BeginInvoke(() => { Mouse.OverrideCursor = null; }, DispatcherPriority.Input);
        }

        [System.Obsolete("not supported and not encouraged anymore")]
        public static int RequiredAliveCount = 2;

        private static int _DeadLeft = 0;

        [System.Obsolete("Do() now deals with everything, this does nothing")]
        public static void Alive() { }
    }
}
