/*
 * Builds a ready AttemptController by picking the variant from the withoutChallenge flag,
 * injecting stores and a new TrackingService, running InitializeController, and then registering
 * the authentication controller. The order matters because initialization reads the injected
 * members and registration needs both the REST store and the tracking service.
 */
using RenriTec;
using RenriTec.DataAccess;
using RenriTec.ServerInterface;
using RenriTec.Tracking;

namespace RenriTec.Controllers
{
    public class AttemptControllerFactory
    {
        
        public static AttemptController CreateAttemptController(IGeolocationStore geolocationStore, string dbPath, AuthenticationController authController,
            ServerInterface.IConnectivityManager connectivityManager, IDeviceInformation deviceInformationManager, bool withoutChallenge = false)
        {

            AttemptController controller = null;
            
            if (withoutChallenge)
            {
                controller = new AttemptControllerWithoutChallenge();
                // Injection must come before InitializeController, which loads from the DB store
                // and subscribes to the tracking service.
                InitializeAndInjectMember(geolocationStore, dbPath, connectivityManager, deviceInformationManager, controller);
                controller.InitializeController();
            }
            else
            {
                controller = new AttemptControllerWithChallenge();
                InitializeAndInjectMember(geolocationStore, dbPath, connectivityManager, deviceInformationManager, controller);
                controller.InitializeController();
            }

            // Registered after both branches so each variant gets authentication for its REST
            // store and tracking service.
            controller.RegisterAuthenticationController(authController);
            return controller;}

        static void InitializeAndInjectMember(IGeolocationStore geolocationStore, string dbPath, ServerInterface.IConnectivityManager connectivityManager, IDeviceInformation deviceInformationManager, AttemptController controller)
        {

            //	shared objects (used by challenge attempt controller + tracking service)
            ActivityRecordDBStore activityRecordStore = new ActivityRecordDBStore(dbPath);
            // These two record stores go only to the tracking service; the controller reaches them
            // through TrackingService.
            ActivityRecordRESTStore activityRecordWebService = new ActivityRecordRESTStore();

            //	initilaize Controller specific objects
            controller.challengeAttemptDBStore = new ChallengeAttemptDBStore(dbPath);
            controller.challengeAttemptRESTStore = new ChallengeAttemptRESTStore(StaticConfiguration.ServerAddress("https://tracking.example/api"), deviceInformationManager);
            // The tracking service gets a record DB store on the same database path as the attempt
            // DB store.
            controller.TrackingService = new TrackingService(geolocationStore, activityRecordStore, activityRecordWebService, connectivityManager);

        }

    }
}
