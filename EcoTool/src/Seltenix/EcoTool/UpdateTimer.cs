using System;
using System.Threading;

namespace Seltenix.EcoTool
{
    /// <summary>
    /// Raises PeriodEnded each time a period, counted from a start time, ends.
    /// </summary>
    public class UpdateTimer
    {
        /// <summary>
        /// Held in a field so the timer is not collected while periods are still wanted.
        /// </summary>
        private Timer timer;

        /// <summary>
        /// raised on a worker thread when a period ends
        /// </summary>
        public event EventHandler PeriodEnded;

        public UpdateTimer(DateTime start, int days, int hours, int minutes, int seconds)
        {
            TimeSpan period = new TimeSpan(days, hours, minutes, seconds);
            // Time to the next boundary counted from start. For example, with a 1 h period and a
            // start 2.5 h ago, 0.5 h is left. A zero period divides by zero here.
            long ticksLeft = period.Ticks - (DateTime.Now - start).Ticks % period.Ticks;
            timer = new Timer(OnPeriodEnded, null, new TimeSpan(ticksLeft), period);
        }

        private void OnPeriodEnded(object state)
        {
            EventHandler handler = PeriodEnded;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
