using System;
using System.Timers;
using RenriTec.Model;

namespace RenriTec.Controllers
{
    /// <summary>
    /// Payload sent once per timer tick; values are read from the attempt at that moment.
    /// </summary>
    public class ChallengeAttemptMonitorUpdate : EventArgs
    {
        public double Distance { get; private set; }
        public TimeSpan Duration { get; private set; }
        public bool AlertUserBecauseOfCriticalDuration { get; private set; }

        public ChallengeAttemptMonitorUpdate(double distance, TimeSpan duration, bool alertUserBecauseOfCriticalDuration)
        {
            Distance = distance;
            Duration = duration;
            AlertUserBecauseOfCriticalDuration = alertUserBecauseOfCriticalDuration;
        }
    }

    public class AttemptMonitor
    {
        private ChallengeAttempt currentAttempt;
        private Timer timer;
        /// <summary>
        /// Reset on every StartMonitoring, so each attempt can raise the four-hour alert once.
        /// </summary>
        private bool criticalTrackingDurationSent = false;
        /// <summary>
        /// In milliseconds.
        /// </summary>
        private const int TIMER_INTERVAL = 1000;

        /// <summary>
        /// 4 hours are assumed as critical tracking duration
        /// </summary>
        private const int CRITICAL_TRACKING_DURATION = 4 * 60 * 60 * 1000;
        public event EventHandler<ChallengeAttemptMonitorUpdate> MonitorUpdate;

        public void StartMonitoring(ChallengeAttempt attempt)
        {
            criticalTrackingDurationSent = false;
            currentAttempt = attempt;
            // Each start replaces the previous Timer, which is stopped and released first.
            timer?.Dispose();
            timer = new Timer(TIMER_INTERVAL);
            timer.Elapsed += FireMonitorUpdate;
            timer.Start();
        }

        /// <summary>
        /// System.Timers runs this on a thread-pool thread. Handlers must move to the UI thread
        /// before touching views.
        /// </summary>
        private void FireMonitorUpdate(object sender, ElapsedEventArgs e)
        {
            // Read once, so a handler removed on another thread meanwhile can't leave it null.
            var monitorUpdate = MonitorUpdate;
            if (monitorUpdate != null)
            {
                // Checked only when a handler is attached, so the one-time flag is not used up
                // while nobody is listening.
                bool alertUserBecauseOfCriticalDuration = CheckUserNeedAlertBecauseOfCriticalDuration(currentAttempt.Duration);
                var args = new ChallengeAttemptMonitorUpdate(currentAttempt.Distance.TrackLenght, currentAttempt.Duration, alertUserBecauseOfCriticalDuration);
                monitorUpdate.Invoke(this, args);
            }
        }

        public void StopMonitoring()
        {
            // Throws if called before StartMonitoring, because timer is still null then.
            timer.Stop();
        }

        public bool IsMonitoring
        {
            get
            {
                // Also fails before the first StartMonitoring, because timer is still null.
                return timer.Enabled;
            }
        }

        public double Distance
        {
            get
            {
                return currentAttempt.Distance.TrackLenght;
            }
        }

        public TimeSpan Duration
        {
            get
            {
                return currentAttempt.Duration;
            }
        }

        /// <summary>
        /// Returns true when the duration reaches critical duration. 
        /// Method returns critical value when it called first with the critical Duration- 
        /// Following calls will always return false;
        /// </summary>
        /// <param name="duration"></param>
        private bool CheckUserNeedAlertBecauseOfCriticalDuration(TimeSpan duration)
        {
            // The comparison is strictly greater, so exactly four hours does not alert yet.
            if (criticalTrackingDurationSent == false && duration.TotalMilliseconds > CRITICAL_TRACKING_DURATION)
            {
                criticalTrackingDurationSent = true;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
