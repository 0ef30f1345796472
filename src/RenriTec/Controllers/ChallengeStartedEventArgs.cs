using System;

namespace RenriTec.Controllers
{
    
    /// <summary>
    /// a simple wrapper for the AttemptMonitor, called after Monitoring started.
    /// </summary>
    public class ChallengeStartedEventArgs: EventArgs
    {

        /// <summary>
        /// The monitor created for the started attempt, already monitoring when the event is
        /// raised.
        /// </summary>
        public AttemptMonitor Monitor {get; private set;}

        public ChallengeStartedEventArgs(AttemptMonitor monitor)
        {
            this.Monitor = monitor; 
        }

    }

    
}
