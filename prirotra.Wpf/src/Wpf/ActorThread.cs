/*
 * Runs a background thread that owns a WPF dispatcher and pumps its message loop, so callers can
 * queue work onto it through TheDispatcher. The constructor starts the thread, which publishes its
 * dispatcher under a lock, and the getter spins until that value appears. Disposal shuts the
 * dispatcher down and then joins the thread.
 */
using System.Threading;
using System.Windows.Threading;

namespace prirotra.Wpf
{
    using System;
    using prirotra.DotNet;

    public class ActorThread: IDisposable
    {
        protected Dispatcher _TheDispatcher;
        public Dispatcher TheDispatcher
        {
            get
            {
                Dispatcher ret = null;
                // This re-reads under the lock until the worker thread has stored its dispatcher,
                // so a caller right after construction waits instead of getting null.
                do
                {
                    lock (_TheDispatcherLock)
                    {
                        ret = _TheDispatcher;
                    }
                }
                while (ret == null);
                return ret;
            }
            protected set
            {
                lock (_TheDispatcherLock)
                {
                    _TheDispatcher = value;
                }
            }
        }

        protected object _TheDispatcherLock = new object();

        protected System.Threading.Thread _Thread;

        public ActorThread()
        {
            _Thread =  new Thread((pData) =>
                                  {
                                      // This must run on the new thread, because CurrentDispatcher
                                      // creates a dispatcher bound to the calling thread.
                                      TheDispatcher = Dispatcher.CurrentDispatcher;
                                      TheDispatcher.UnhandledException += (s, e) =>
                                                                          {
                                                                              e.Exception.TraceErrorException(false);
                                                                              // Marking the exception handled keeps it from ending
                                                                              // the message loop and the thread.
                                                                              e.Handled = true;
                                                                          };
                                      // This blocks here, pumping messages, until InvokeShutdown
                                      // is called.
                                      System.Windows.Threading.Dispatcher.Run();
                                  });
            _Thread.Name = "ActorThread";
            _Thread.Start();            
        }

        private bool _IsDisposed;
        protected virtual void Dispose(bool withManaged)
        {
            if (!_IsDisposed)
            {
                // Shutdown makes Dispatcher.Run return on the worker so that Join can finish;
                // joining first would wait forever.
                TheDispatcher.InvokeShutdown();
                
                _Thread.Join();
                
                // Once this is set, later calls to Dispose do nothing.
                _IsDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
