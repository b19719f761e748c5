/*
 * Runs a dedicated thread with its own WPF dispatcher loop so that work can be queued to it
 * through TheDispatcher. The constructor starts the thread, which publishes its dispatcher under a
 * lock and then runs the loop. Readers of TheDispatcher spin until that has happened. Dispose
 * shuts the loop down and waits for the thread to end.
 */
using System;
using System.Windows.Threading;
using System.Threading;

using prirotra.DotNet;

namespace prirotra.Wpf
{
    // https://stackoverflow.com/questions/5523009/do-threaddispatcher-and-shutdown-when-finish
    // Thread exit procedure https://stackoverflow.com/questions/9503724/is-there-a-clean-way-to-stop-processing-dispatcher-invokeasync-tasks
    using System.Windows.Threading;
    public class ActorThread : IDisposable
    {
        public Dispatcher TheDispatcher
        {
            get
            {
                // Re-reads under the lock until the worker thread has stored its dispatcher, so a
                // read right after construction waits briefly instead of returning null.
                Dispatcher? the = null;
                do
                {
                    lock (_TheDispatcherLock)
                    {
                        the = _TheDispatcher;
                    }
                }
                while (the == null);
                return the;
            }
            protected set
            {
                lock (_TheDispatcherLock)
                {
                    _TheDispatcher = value;
                }
            }
        }
        protected Dispatcher? _TheDispatcher;
        protected object _TheDispatcherLock = new object();

        protected Thread _Thread;

        public ActorThread()
        {
            _Thread = new Thread((pData) =>
            {
                TheDispatcher = Dispatcher.CurrentDispatcher;
                // Exceptions from queued work are reported and marked handled, so the loop keeps
                // running and the thread does not end.
                TheDispatcher.UnhandledException += (s, e) =>
                {
                    ErrorHandling.DealMessageError(e.Exception);
                    e.Handled = true;
                };
                Dispatcher.Run();
            });

            _Thread.Name = "ActorThread";
            // The thread is a foreground thread, so the process keeps running until Dispose has
            // shut the loop down.
            _Thread.Start();
        }

        protected virtual void Dispose(bool withManaged)
        {
            if (!_IsDisposed)
            {
                TheDispatcher.InvokeShutdown();
                // Join waits for Dispatcher.Run to return, so Dispose must not be called from the
                // actor thread itself.
                _Thread.Join();

                _IsDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        bool _IsDisposed = false;
    }
}
