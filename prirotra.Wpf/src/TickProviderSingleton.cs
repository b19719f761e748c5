/*
 * Shares one dispatcher timer per distinct interval among many tick handlers. Add creates and
 * starts a timer for an interval on first use, keyed by its tick count, then attaches the handler.
 * Remove detaches a handler from the matching timer. The constant intervals give 1 Hz, 10 Hz, 25
 * Hz, about 30 Hz and about 60 Hz.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using System.Linq;

namespace prirotra.Wpf
{
    public class TickProviderSingleton : prirotra.DotNet.SingletonBase<TickProvider>
    {
    }

    /*
	    Dispatch timers are more accurate than Storyboard clocks because (1) they use the alertable DispatchTimers and (2) they do not receive notification from the bitmap refresh timer.
	                                                                                                                                                                            https://codeproject.com/Articles/28195/_WPF-Animation-__Understanding-Rendering-and-Timin
    */
    public class TickProvider
    {
        public static readonly TimeSpan INTERVAL_1_S = TimeSpan.FromSeconds(1);
        public static readonly TimeSpan INTERVAL_100_MS = TimeSpan.FromMilliseconds(100);
        public static readonly TimeSpan INTERVAL_40_MS = TimeSpan.FromMilliseconds(40);
        public static readonly TimeSpan INTERVAL_33_MS = TimeSpan.FromMilliseconds(33);
        public static readonly TimeSpan INTERVAL_16_MS = TimeSpan.FromMilliseconds(16);

        public void Add(EventHandler handler, TimeSpan interval)
        {
            DispatcherTimer? timer = null;
            if (!_IntervalToTimer.TryGetValue(interval.Ticks, out timer))
            {
                // The timer binds to the calling thread's dispatcher and fires at Render priority.
                // Add should therefore be called from the UI thread, and all handlers for one
                // interval run there.
                timer = new DispatcherTimer(DispatcherPriority.Render);
                timer.Interval = interval;
                timer.Start();
                _IntervalToTimer[interval.Ticks] = timer;
            }
            timer.Tick += handler;
        }

        public void Remove(EventHandler handler, TimeSpan interval)
        {
            DispatcherTimer? timer = null;
            if (!_IntervalToTimer.TryGetValue(interval.Ticks, out timer))
            {
                return;
            }
            // The timer stays in the map and keeps running with no handlers; a later Add for the
            // same interval reuses it. An unknown interval is ignored.
            timer.Tick -= handler;
        }

        protected Dictionary<long, DispatcherTimer> _IntervalToTimer = new Dictionary<long, DispatcherTimer>();
    }
}
