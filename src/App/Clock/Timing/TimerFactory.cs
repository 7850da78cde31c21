using System;
using App.Events;

namespace App.Clock.Timing
{
    /// <summary>
    /// Creates the timer that bounds a search.
    /// </summary>
    static class TimerFactory
    {
        /// <summary>
        /// Countdown: a TimeoutWatcher that calls onTimeout once the time is spent and stays
        /// active while less than half of remainingTime has passed.
        /// </summary>
        public static IClockSession Create(ClockMode mode, TimeSpan remainingTime, TimeSpan maximumInterval, CompletionCallback onTimeout)
        {
            switch (mode)
            {
                case ClockMode.Countdown:
                    return new TimeoutWatcher(remainingTime, maximumInterval, onTimeout);
                default:
                    throw new ArgumentException("mode");
            }
        }
    }
}
