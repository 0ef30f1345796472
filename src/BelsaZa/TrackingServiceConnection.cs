/*
 * Starts and binds the tracking service, then hands its AttemptController to a callback once
 * Android reports the connection. Binding goes through the application context, so the binding is
 * not tied to the calling activity's lifetime. UnbindAndStopService undoes both the bind and the
 * start.
 */
using Android.App;
using Android.Content;
using Android.OS;
using System;
using RenriTec;
using RenriTec.Controllers;

namespace BelsaZa
{
    class TrackingServiceConnection:Java.Lang.Object, IServiceConnection
    {  
		private Action<AttemptController> bindAttemptController;

		 //service connection implementation
        public bool isBound { get; private set; }
        public AttemptControllerBinding ServiceBinding { get; private set; }

		public TrackingServiceConnection(Action<AttemptController> bindAttemptController)
		{
			isBound = false;
			this.bindAttemptController = bindAttemptController;
		}

        //implemented from IServiceConnection
        public void OnServiceConnected(ComponentName name, IBinder service)
        {
			// The cast succeeds only for the local binder the service returns in the same process;
			// any other binder leaves the connection unbound and the callback uncalled.
			AttemptControllerBinding attemptControllerBinding = service as AttemptControllerBinding;

            if (attemptControllerBinding != null)
            {
                isBound = true;
				ServiceBinding = attemptControllerBinding;
				
				bindAttemptController(attemptControllerBinding.Controller);
            }
        }

        public void CreateServiceBindingAndStartService(Activity activity, bool withoutChallenge)	
        {
			Intent i = new Intent(activity, typeof(AndroidTrackingService));
			i.PutExtra(AndroidTrackingService.WITHOUT_CHALLENGE_PARAM, withoutChallenge);
			// Starting before binding keeps the service running after unbinding until StopService
			// is called.
			activity.StartService(i);

			activity.ApplicationContext.BindService(i, this, Bind.AutoCreate);

			IntelligentLogger.LogDebug("service binded");
        }

        //implemented from IServiceConnection
        public void OnServiceDisconnected(ComponentName name)
        {
            // Android calls this when the service connection is lost unexpectedly, not after an
            // ordinary unbind.
            isBound = false;
            IntelligentLogger.LogInfo("Service has disconnected!", name);
        }

        public void UnbindAndStopService(Activity activity)
        {
            activity.ApplicationContext.UnbindService(this);
            activity.ApplicationContext.StopService(new Intent(activity, typeof(AndroidTrackingService)));
            IntelligentLogger.LogDebug("try stopping TrackingService");
        }
    }
}
