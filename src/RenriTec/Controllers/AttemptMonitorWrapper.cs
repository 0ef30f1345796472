/*
 * Turns an AttemptMonitor's distance and duration into display strings and attaches a
 * caller-supplied handler to the monitor's update event. The monitor set through Monitor receives
 * the handler. UnsetMonitor detaches it and drops the monitor, after which both properties fall
 * back to zero defaults.
 */
using System;
using System.Timers;
using RenriTec.Model;

namespace RenriTec.Controllers
{
    public class AttemptMonitorWrapper
    {
        /// <summary>
        /// TimeSpan custom format after the whole hours: 1:02:03 gives "1h 2m 3s", and 25 hours
        /// shows as "25h 0m 0s".
        /// </summary>
        private const string DURATION_FORMAT = "'h 'm'm 's's'";
        private const string DURATION_DEFAULT_VALUE = "0h 0m 0s";

        private const string DISTANCE_DEFAULT_VALUE = "0 km";

        private AttemptMonitor monitor;
        private EventHandler<ChallengeAttemptMonitorUpdate> updateDelegate;

        public AttemptMonitorWrapper(EventHandler<ChallengeAttemptMonitorUpdate> updateDelegate)
        {
            this.updateDelegate = updateDelegate;
        }

        public AttemptMonitor Monitor
        {
            set
            {
                // A null value is ignored rather than clearing the monitor; UnsetMonitor is the
                // way to detach.
                if (value != null)
                {
                    monitor = value;
                    monitor.MonitorUpdate += updateDelegate;
                }
            }
        }

        public void UnsetMonitor()
        {
            if (monitor != null)
            {
                monitor.MonitorUpdate -= updateDelegate;
                monitor = null;
            }
        }

        public string Distance
        {
            get
            {
                if (monitor != null)
                {
                    // Uses the double's default string form, so the decimal separator follows the
                    // current culture, e.g. 12.5 shows as "12.5 km" or "12,5 km".
                    return monitor.Distance + " km";
                }
                else
                {
                    return DISTANCE_DEFAULT_VALUE;
                }
            }
        }

        public string Duration
        {
            get
            {
                if (monitor != null)
                {
                    // The whole hours come from TotalHours cast to int, which folds days into
                    // hours; e.g. 1 day 2:03:04 gives 26 followed by "h 3m 4s".
                    return (int)monitor.Duration.TotalHours + monitor.Duration.ToString(DURATION_FORMAT);
                }
                else
                {
                    return DURATION_DEFAULT_VALUE;
                }
            }
        }
    }
}
