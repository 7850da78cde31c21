/*
 * Wraps a timer that runs a callback after a due time, and reports whether less than half of the
 * remaining time has elapsed; after Dispose, a later firing skips the callback.
 */
using System;
using System.Threading;
using App.Events;

namespace App.Clock.Timing
{
	class TimeoutWatcher : IClockSession, System.IDisposable
	{
		readonly CompletionCallback callback;
        readonly Timer timer;

        bool disposed;

	    DateTime startTime;
        TimeSpan remainingTime;

        public TimeoutWatcher(TimeSpan remainingTime, TimeSpan maximumInterval,  CompletionCallback action)
        {
            startTime = DateTime.Now;
            this.remainingTime = remainingTime;
            callback = action;
            disposed = false;
            // The due time is the smaller of twice remainingTime and 95% of maximumInterval: with
            // 10 s and 12 s it is 11.4 s.
            var dueTime = new TimeSpan(Math.Min(remainingTime.Ticks * 2, maximumInterval.Ticks * 95 / 100));
            this.timer = new Timer(state => { if (!disposed) action(); }, null, dueTime, new TimeSpan(-1));
        }

        public bool IsActive()
        {
            // True while the elapsed time is under half of remainingTime, for example under 5 s
            // for 10 s.
            return (DateTime.Now - startTime).Ticks * 2 < remainingTime.Ticks;
        }

        public void Dispose()
        {
            disposed = true;
            timer.Dispose();
        }
	}
}
