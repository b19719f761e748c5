/*
 * Shares one DispatcherTimer per distinct interval among any number of tick handlers. Add looks up
 * the timer by the interval's tick count, creates and starts it at Render priority on first use,
 * then attaches the handler. Remove only detaches the handler, and the timer stays stored and
 * running even when no handlers remain.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace prirotra.Wpf
{
    public class TickProvider
    {
        public static readonly TimeSpan INTERVAL_1_S = TimeSpan.FromSeconds(1);
        public static readonly TimeSpan INTERVAL_100_MS = TimeSpan.FromMilliseconds(100);
        /// <summary>
        /// These give roughly 25, 30 and 60 ticks per second for the 40, 33 and 16 ms intervals.
        /// </summary>
        public static readonly TimeSpan INTERVAL_40_MS = TimeSpan.FromMilliseconds(40);
        public static readonly TimeSpan INTERVAL_33_MS = TimeSpan.FromMilliseconds(33);
        public static readonly TimeSpan INTERVAL_16_MS = TimeSpan.FromMilliseconds(16);

        /// <summary>The shared instance, the same as SingletonBase&lt;TickProvider&gt;.Instance.</summary>
        public static TickProvider Instance => prirotra.DotNet.SingletonBase<TickProvider>.Instance;

        protected Dictionary<long, DispatcherTimer> _IntervalToTimer = new Dictionary<long, DispatcherTimer>();

        public void Add(EventHandler handler, TimeSpan interval)
        {
            DispatcherTimer timer = null;
            if (!_IntervalToTimer.TryGetValue(interval.Ticks, out timer))
            {
                // The timer belongs to the dispatcher of the thread that creates it, so its ticks
                // run on that thread.
                timer = new DispatcherTimer(DispatcherPriority.Render);
                timer.Interval = interval;
                timer.Start();
                _IntervalToTimer[interval.Ticks] = timer;
            }

            // Adding the same handler twice makes it fire twice per tick; each Remove detaches one
            // copy.
            timer.Tick += handler;
        }

        public void Remove(EventHandler handler, TimeSpan interval)
        {
            DispatcherTimer timer = null;
            if (!_IntervalToTimer.TryGetValue(interval.Ticks, out timer))
            {
                return;
            }

            timer.Tick -= handler;
        }
    }
}
