using RestSharp;
using RenriTec.Model;
using Newtonsoft.Json;
using System;
using System.Timers;
using RestSharp.Deserializers;
using RenriTec.ServerInterface.Serializing;
using System.Net;
using RestSharp.Authenticators;
using System.Threading.Tasks;
using RenriTec.Extensions;

namespace RenriTec.ServerInterface
{
    /// <summary>
    /// Every new RESTful-API client implementation should be derived from this base class
    /// 
    /// This base class provides automatic handling for some basic cases of communication problems.
    /// Every problem is logged to the android-system before, what makes it easier for debugging.
    /// 
    /// Derived classes have to do following things in the constructor:
    /// 
    /// <sample-code>
    ///  RestClient.AddHandler("application/json", new JsonDeserializer()); // you need a Deserializer to convert
    ///                                                                     //  the JSON to an object (a 
    ///                                                                     //  deserializer may be shared
    ///                                                                     //  across RESTStore-derrivatives
    /// </sample-code>
    /// </summary>
    public class RESTStore
    {
        #region API version

        /// <summary>
        /// Appended to the base url as a path segment, so the enum names become part of every
        /// request url (for example ".../api/v2").
        /// </summary>
        public enum ServerApiVersion
        {
            v1,
            v2
        }

        #endregion

		// time after which managed requests will be aborted manually
		private const int TIMEOUT_MS = 12000;

		// if this is true, TimeoutTimer will be enabled
		public static bool EnableManualTimeout { get; set;}

        // this event is raised when a networking error occurs
		public virtual event Action<Exception> OnNetworkingError;


		/// <summary>
		/// Creates a new instance with the specified base url and api version
		/// </summary>
		/// <param name="baseUrl">the base url (without the trailing slash)</param>
		/// <param name="version">the server version used by the instance</param>		
		public RESTStore(string baseUrl, ServerApiVersion version = ServerApiVersion.v2) {
			// create rest-client with the specified url
			RestClient = new RestSharp.RestClient (String.Format ("{0}/{1}", baseUrl, version));
			// specify timeout
			RestClient.Timeout = TIMEOUT_MS;
			// load deserializers manually, since we need to specify our constructors
			RestClient.AddHandler ("application/json", new RenriTec.ServerInterface.Deserializer ());
		}


		/// <summary>
		/// Uses the default base url with API version v2.
		/// </summary>
		public RESTStore () : this(StaticConfiguration.ServerAddress("https://tracking.example/api")){
		}


        /// <summary>
        /// The private setter means derived stores can configure the client but cannot replace it.
        /// </summary>
        public IRestClient RestClient { get; private set;}


        // starts an asynchronous request. The result is retrieved with callback, errors are passed to OnNetworkingError or errorCallback
		protected RestRequestAsyncHandle ExecuteAsync<T>(IRestRequest request, Action<IRestResponse<T>, RestRequestAsyncHandle> callback, Action<Exception> errorCallback){
			// Captured by the completion lambda so that the callback can stop the same timer the
			// request was started with.
			System.Timers.Timer timeoutTimer = null;
            try
            {
                timeoutTimer = this.CreateAndStartTimeoutTimerIfFlagSet();
                RestRequestAsyncHandle requestHandle =
                    RestClient.ExecuteAsync<T>(request,
                        (response, asyncHandle) => AsynchRequestExecuted(response, asyncHandle, callback, errorCallback,
                            timeoutTimer));
                // The timer is started before the handle exists, so Elapsed is wired up
                // afterwards; if the timer fires in that gap, no abort happens.
                ConnectTimerWithHandle(timeoutTimer, requestHandle);
                return requestHandle;
            }
            catch (NotAuthenticatedException e)
            {
                // Only NotAuthenticatedException is caught here; any other exception from starting
                // the request reaches the caller.
                StopManualTimer(timeoutTimer);
                RaiseErrorEvent(new NotAuthenticatedException("Error during request", e), null, errorCallback);
            }
            // Returning null means the request was never started and the error was already
            // reported.
            return null;
		}

        // starts an asynchronous request. The result is retrieved with Task Async Await, errors are passed to OnNetworkingError
        protected async Task<IRestResponse> ExecuteTaskAsync(IRestRequest request)
        {
            // Placeholder result with empty content, so the caller gets a non-null response even
            // when the request throws.
            IRestResponse result = new RestResponse {ResponseStatus = ResponseStatus.None, Content = ""};

            try
            {
                result = await RestClient.ExecuteTaskAsync(request);
                // A 401 or 403 answer is handed on as NotAuthenticatedException, as the callback overloads do.
                if (!HandleAuthenticationErrors(result, null, null)) result.ResponseStatus = ResponseStatus.Error;
            }
            catch (NotAuthenticatedException e)
            {
                Console.WriteLine("Authentication error occured");
                // The error status makes callers such as GetActivityListAsync stop before parsing
                // the empty content.
                result.ResponseStatus = ResponseStatus.Error;
                // Only OnNetworkingError is notified here, because this overload takes no error
                // callback.
                RaiseErrorEvent(e, null,null);
            }
            return result;
        }

		// starts an asynchronous request and throws OnError, if anything is wrong
		protected RestRequestAsyncHandle ExecuteAsync<T>(IRestRequest request, Action<IRestResponse<T>, RestRequestAsyncHandle> callback){
			return ExecuteAsync (request, callback, null);
		}
			
		// starts an asynchronously request and returns the response per callback to the client
		protected RestRequestAsyncHandle ExecuteAsync(IRestRequest request, Action<IRestResponse, RestRequestAsyncHandle> callback, Action<Exception> errorCallback){
            // set timer to abort the request after a specified amount of time
			System.Timers.Timer timeoutTimer = this.CreateAndStartTimeoutTimerIfFlagSet ();

			try{
				// invoke a dummy callback to intercept service-network-errors & generate our handle		
                RestRequestAsyncHandle requestHandle = RestClient.ExecuteAsync(request, 
				                                           (IRestResponse response, RestRequestAsyncHandle asyncHandle) => 
                                                               AsynchRequestExecuted (response, asyncHandle, callback, errorCallback, timeoutTimer));
				ConnectTimerWithHandle (timeoutTimer, requestHandle);
				return requestHandle;
			}
			catch(Exception e) {
				// Only an authorisation problem is reported as NotAuthenticatedException; any other
				// failed start is a NetworkingException.
				StopManualTimer (timeoutTimer);
				RaiseErrorEvent (e is NotAuthenticatedException ? new NotAuthenticatedException ("Error during request", e) : new NetworkingException (e, "Error during request"), null, errorCallback);
			}
			return null;
		}

		// starts an asynchronously request which throws OnNetworkingError if anything is wrong
		protected RestRequestAsyncHandle ExecuteAsync(IRestRequest request, Action<IRestResponse, RestRequestAsyncHandle> callback){
			return ExecuteAsync (request, callback, null);
		}

		// if the manual timer is enabled, stop timer to prevent multiple handling of requests
		private static void StopManualTimer(Timer timeoutTimer){
			// Stopping an unstarted timer is harmless, so this also runs when the manual timeout
			// is disabled.
			timeoutTimer.Stop ();
			IntelligentLogger.LogDebug ("Manual timer stopped");
		}


		// if an asynchronous request is finished, this function is called to stop the timer and handle callbacks
		private void AsynchRequestExecuted (IRestResponse response, RestRequestAsyncHandle handle, Action<IRestResponse, RestRequestAsyncHandle> callback, Action<Exception> errorCallback, System.Timers.Timer timeoutTimer){
		    // The timer is stopped before error handling so a late Elapsed event can't abort a
		    // request that has already finished.
		    StopManualTimer (timeoutTimer);
			// do error handling, if an error occours, dont continue and invoke errorCallbacks
			if (DoErrorHandling (handle, response, errorCallback)) {
				// Invoked only when every error check passed; on error only the error callback and
				// event run.
				callback.Invoke (response, handle);
			}
		}

		private void AsynchRequestExecuted<T> (IRestResponse<T> response, RestRequestAsyncHandle handle, Action<IRestResponse<T>, RestRequestAsyncHandle> callback,Action<Exception> errorCallback, System.Timers.Timer timeoutTimer){
		    // Stopped first for the same reason as the non-generic overload.
		    StopManualTimer (timeoutTimer);
			// do error handling, if an error occours, dont continue and invoke errorCallbacks
			if (DoErrorHandling (handle, response, errorCallback)) {
				callback.Invoke (response, handle);
			}
		}
			
		// basically equals StopManualTimer, but handles the case of manual timeout
		private void HandleManualTimeout(object sender, ElapsedEventArgs e, RestRequestAsyncHandle handle) {
			// Each timer belongs to exactly one request, so the sender is the timer that
			// ConnectTimerWithHandle wired up.
			System.Timers.Timer timer = (System.Timers.Timer)sender;
			timer.Stop ();
            // abort the request belonging to this timer
            handle.Abort();
		    // An aborted request then completes with ResponseStatus.Aborted and is reported
		    // through HandleResponseErrors.
		    IntelligentLogger.LogWarn ("manually timeouted request {0}" , handle.WebRequest.RequestUri);
		}

        /// <summary>
        /// Describes the shape of a single check in the error chain; each check returns false once
        /// it has reported an error.
        /// </summary>
        private delegate bool ErrorHandlerStep(IRestResponse response, RestRequestAsyncHandle handle);

		// basic error handling is implemented here. Checks for httpErrors, networkingErrors & co
		// returns true, if no error was found, otherwise throws error event
		// error order is important!
		private bool DoErrorHandling (RestRequestAsyncHandle handle, IRestResponse response, Action<Exception> errorCallback){
			bool noError = true;

			// The null check must run first, because every later check dereferences the response.
			noError = HandleResponseIsNull (response, handle, errorCallback);

			// The authorisation check must run before the generic HTTP check; otherwise 401 and
			// 403 would be reported as plain NetworkingException.
			if(noError)
				noError = HandleAuthenticationErrors (response, handle, errorCallback);

			if(noError)
				noError = HandleResponseErrors (response, handle, errorCallback);

			// The status-code check runs last: after an abort or timeout the status code is not
			// meaningful.
			if(noError)
				noError = HandleHttpErrors (response, handle, errorCallback);


			return noError;
		}

		// Throws Error events & errorCallbacks with the right exception
		private bool RaiseErrorEvent(Exception ex, RestRequestAsyncHandle handle, Action<Exception> errorCallback){
			// The return value tells whether anyone was notified; if nobody is, the error is
			// silently dropped.
			bool errorConsumed = false;

			// is the errorCallback specified -> send notification to it
			if(errorCallback != null){
				errorCallback.Invoke (ex);
				errorConsumed = true;
			}

			if(OnNetworkingError != null){
				// The event fires even when an error callback exists, so both can receive the same
				// exception.
				OnNetworkingError.Invoke (ex);
				errorConsumed = true;
			}

			return errorConsumed;
		}

		private bool HandleHttpErrors(IRestResponse response, RestRequestAsyncHandle handle, Action<Exception> errorCallback){
			IntelligentLogger.LogDebug("Handle HttpErrors---");
			// Any code outside the listed success codes counts as an error, including other 2xx
			// and 3xx codes.
			switch(response.StatusCode){
			// no error is here defined, example creating userdata -> 304 STATUS_NOT_MODIFIED
			case HttpStatusCode.OK:
			case HttpStatusCode.Created:
			case HttpStatusCode.Accepted:
			case HttpStatusCode.NoContent:
			case HttpStatusCode.NotModified:
				IntelligentLogger.LogDebug("HandleHttpErrors: No error, has code {0}, continue...", response.StatusCode);
				return true;
			case HttpStatusCode.NotAcceptable:
				IntelligentLogger.LogError ("HandleHttpErrors: Has error {0}. RequestUrl:{1}", response.StatusCode, response.ResponseUri);
				// A 406 body is expected to carry a list of messages; they are joined into a
				// single exception text such as "a, b".
				var deserializer = new Deserializer();
				ResponseDto responseDto = deserializer.Deserialize<ResponseDto>(response.Content);
				// An empty body or one without messages gives an empty text.
				var handlerException = new NotAcceptableException(string.Join(", ", responseDto?.Messages ?? new string[0]));
				RaiseErrorEvent (handlerException, handle, errorCallback);
				return false;
			default:
				IntelligentLogger.LogError ("HandleHttpErrors: Has error {0}. RequestUrl:{1}", response.StatusCode, response.ResponseUri);
				var networkingException = new NetworkingException (response.StatusCode);
				RaiseErrorEvent (networkingException, handle, errorCallback);
				return false;
			}
		}


		// checks http status of authentication mechanism -> NotAuthenticated Error
		private bool HandleAuthenticationErrors(IRestResponse response, RestRequestAsyncHandle handle, Action<Exception> errorCallback){
			IntelligentLogger.LogDebug("Handle AuthenticationErrors---");
			switch(response.StatusCode){
			case HttpStatusCode.Unauthorized:
			case HttpStatusCode.Forbidden:
				IntelligentLogger.LogInfo ("HandleAuthenticationErrors: Got Statuscode {0}",response.StatusCode);
			// Both 401 and 403 are reported as the same exception type, so callers can react with
			// a fresh sign-in.
			var exception = new NotAuthenticatedException ("Your not allowed to do this, either your session is timed out or you are not signed in");
			RaiseErrorEvent (exception, handle, errorCallback);
				return false;
			default:
				IntelligentLogger.LogDebug("HandleAuthenticationErrors: No errors, everything is fine");
				return true;
			}
		}


		// checks RestClient Status of response -> RestClientErrors errors
		private bool HandleResponseErrors(IRestResponse response, RestRequestAsyncHandle handle, Action<Exception> errorCallback){
			IntelligentLogger.LogDebug("Handle ResponseErrors--- {0}", response);
			switch(response.ResponseStatus){
			case ResponseStatus.Aborted:
				IntelligentLogger.LogWarn ("HandleResponseErrors: Got Response Status Aborted");
				// Aborted is also the status a manual timeout produces through handle.Abort.
				var exceptionAborted = new NetworkingException (response.ErrorException, "Request was aborted");
				RaiseErrorEvent (exceptionAborted, handle, errorCallback);
				return false;
			case ResponseStatus.TimedOut:
				IntelligentLogger.LogWarn ("HandleResponseErrors: Got Response Status Timed Out");
				var exceptionTimedOut = new NetworkingException (response.ErrorException, "Request was timed out");
				RaiseErrorEvent (exceptionTimedOut, handle, errorCallback);
				return false;
			// below RestStatus:error are unusual errors, so we log them in the error stream
			case ResponseStatus.Error:
				IntelligentLogger.LogError ("HandleResponseErrors: Got Response Status Error {0}", response.ErrorException);
				var networkingException = new NetworkingException (response.ErrorException, "Response has errors");
				RaiseErrorEvent (networkingException, handle, errorCallback);
				return false;
			// Completed and None pass this step; the status code is checked next.
			default:
				IntelligentLogger.LogDebug("HandleResponseErrors: Everything fine, continue with next steps...");
				return true;
			}
		}

		// checks if the response object is null & handles errors
		private bool HandleResponseIsNull(IRestResponse response, RestRequestAsyncHandle handle, Action<Exception> errorCallback){
			IntelligentLogger.LogDebug("Handle Response isnull ---");
			if(response == null){
				var exception = new NetworkingException(null, "response was null");
				RaiseErrorEvent (exception, handle, errorCallback);
				return false;
			}
			
			return true;
		}
			

		private Timer CreateAndStartTimeoutTimerIfFlagSet(){
			// A timer is always created so every path can call Stop on it; it is started only when
			// the flag is set.
			var timeoutTimer = new System.Timers.Timer();
			// The manual timeout uses the same 12 s as the client timeout, so the two race each
			// other.
			timeoutTimer.Interval = TIMEOUT_MS;

			if( RESTStore.EnableManualTimeout){
				timeoutTimer.Start ();
				IntelligentLogger.LogDebug("manual timer started");
			}
			return timeoutTimer;
		}


		private void ConnectTimerWithHandle(Timer timeoutTimer, RestRequestAsyncHandle handle){
			// The lambda captures the request handle, which keeps the handle alive as long as the
			// timer.
			timeoutTimer.Elapsed += (sender, e) => 
				this.HandleManualTimeout (sender, e, handle);
			IntelligentLogger.LogDebug("added elapsed handling for timer");
		}
    }
}
