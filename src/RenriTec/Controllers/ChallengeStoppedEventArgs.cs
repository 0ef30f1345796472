/*
 * Tells ChallengeStopped subscribers whether the final record synchronization after stopping an
 * attempt succeeded.
 */
using System;

namespace RenriTec.Controllers
{
    public class ChallengeStoppedEventArgs: EventArgs
    {
        public bool SynchronizingWorked { get; private set; }

        public ChallengeStoppedEventArgs(bool synchronizingWorked)
        {
            SynchronizingWorked = synchronizingWorked;
        }
    }
}
