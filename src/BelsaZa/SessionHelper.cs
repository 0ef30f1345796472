/*
 * Lazily creates one shared Session on the first read of Instance and returns the same object
 * afterwards.
 */
using Android.Widget;
using System.Timers;
using RenriTec.Helper;

using Timer = System.Timers.Timer;

namespace BelsaZa {
    public static class SessionHelper {
        private static Session instance;

        public static Session Instance {
            get {
                if (instance == null) { instance = new Session(); }
                return instance;
            }
        }
    }
}
