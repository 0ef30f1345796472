using System;
using RenriTec.Model;

namespace RenriTec {
    /// <summary>
    /// Provides a method for listening to the changes in the Geolocation and notifies us about it.
    /// </summary>
    public interface IGeolocationStore {
        /// <summary>
        /// Starts the geolocation listener.
        /// </summary>
        void StartListening();

        /// <summary>
        /// Stops the geolocation listener.
        /// </summary>
        void StopListening();

        /// <summary>
        /// Event that gets triggered when the geolocation points have been changed.
        /// </summary>
        event Action<ActivityRecord> PositionChanged;


        /// <summary>
        /// Gets a flag indicating if the tracker is active.
        /// </summary>
        bool IsListening { get; }
    }
}
