/*
 * Posts a new challenge attempt to the server, first stamped with input device data from the
 * injected device-information source. The attempt goes to a path under its challenge when it has
 * one, or to the top-level collection otherwise. When the response arrives, the id the server
 * assigned is parsed from the Location header and written onto the same object, which is then
 * passed to the caller's callback.
 */
using System;
using RenriTec.Model;
using RenriTec.Extensions;
using System.Linq;
using RestSharp;

namespace RenriTec.ServerInterface
{
	public class ChallengeAttemptRESTStore: RESTStore
	{
		private IDeviceInformation deviceInformationManager;

		private const String ResourceWithChallenge = "/challenges/{0}/challenge_attempts";
		private const String ResourceWithoutChallenge = "/challenge_attempts";

		/// <summary>
		/// Always talks to the v2 server API at the given base URL.
		/// </summary>
		public ChallengeAttemptRESTStore(string baseUrl, IDeviceInformation deviceInformationManager) : base(baseUrl, ServerApiVersion.v2) {
			this.deviceInformationManager = deviceInformationManager;
		}

		public virtual void CreateChallengeAttempt(ChallengeAttempt challengeAttempt, Action<ChallengeAttempt> callback) {
			String resource = "";
			// A ChallengeId of 7 gives "/challenges/7/challenge_attempts"; a null ChallengeId
			// gives "/challenge_attempts".
			if (challengeAttempt.ChallengeId.HasValue)
			{
				resource = string.Format(ResourceWithChallenge, challengeAttempt.ChallengeId);
			} else{
				resource = ResourceWithoutChallenge;
			}
			IRestRequest request = new RestRequest(Method.POST) {
				Resource = resource,
				RequestFormat = DataFormat.Json
			};
			
			// Device fields are set before AddBody so they are part of the serialized request
			// body.
			EnrichChallengeAttemptWithDeviceInformation(challengeAttempt);
			request.Initialize();
			request.AddBody(challengeAttempt);

			// The callback runs only after the response is in and the id has been written onto the
			// attempt.
			ExecuteAsync(request, (response, handle) => challengeAttemptCreated(response, handle, challengeAttempt, callback));
		}

		void challengeAttemptCreated(IRestResponse response, RestRequestAsyncHandle handle , ChallengeAttempt challengeAttempt, Action<ChallengeAttempt> callback) {
			EnhanceChallengeAttemptObjectWithId(response, challengeAttempt);
			callback(challengeAttempt);
		}

		private void EnhanceChallengeAttemptObjectWithId(IRestResponse response, ChallengeAttempt challengeAttempt)
		{
			// The new id is read from the last path segment of the Location header, whatever the
			// case of its name; a missing header throws on Value.
			Parameter locationParameter = response.Headers.SingleOrDefault(l => l.Name.Equals("Location", StringComparison.OrdinalIgnoreCase));
			string locationValue = locationParameter.Value.ToString();
			int id = getIdOnLastPositionOfAURL(locationValue);
			challengeAttempt.ChallengeAttemptId = id;
		}

		private int getIdOnLastPositionOfAURL(string locationValue) {
			// For "/challenge_attempts/42" the last slash is at index 19, so the substring from 20
			// is "42"; with no slash the whole value is parsed, and a trailing slash or a
			// non-numeric tail makes the conversion throw.
			int indexAfterLastSlash = locationValue.LastIndexOf('/') + 1;
			return Convert.ToInt32(locationValue.Substring(indexAfterLastSlash, locationValue.Length - indexAfterLastSlash));
		}

		private void EnrichChallengeAttemptWithDeviceInformation(ChallengeAttempt challengeAttempt) {
			challengeAttempt.InputDevice = deviceInformationManager.InputDeviceType;
			challengeAttempt.AdditionalDeviceInformation = deviceInformationManager.AdditionalDeviceInformation;
		}
	}
}
