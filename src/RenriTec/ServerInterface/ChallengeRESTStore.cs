/*
 * Talks to the server about challenges. It loads the challenges of a category, optionally near a
 * given position, and creates new ones. Loaded challenges are deserialized into a sequence that is
 * logged by count and handed to the callback. A create posts the challenge and, once the response
 * arrives, reads the server-assigned id from the last segment of the Location header, writes it
 * into the challenge's id and returns the same object through the callback.
 */
using System;
using RenriTec.Model;
using RenriTec.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using RestSharp;

namespace RenriTec.ServerInterface
{
	public class ChallengeRESTStore : RESTStore
	{   
		public void LoadChallenges(Action<IEnumerable<Challenge>> callback, int categoryId, ActivityRecord currentLocation)
        {
			IRestRequest loadChallengeRequest = new RestRequest(Method.GET)
			{
				Resource = string.Format("/categories/{0}/challenges", categoryId)
			};

			loadChallengeRequest.Initialize();
			AddCurrentPositionToRequest(currentLocation, loadChallengeRequest);
        	ExecuteAsync<IEnumerable<Challenge>>(loadChallengeRequest, (response, handle) => challengesLoaded(response, callback));

        }

		/// <summary>
		/// Coordinates are written with the invariant culture, so the decimal separator is always
		/// a point whatever the device settings.
		/// </summary>
		private void AddCurrentPositionToRequest(ActivityRecord currentLocation, IRestRequest loadChallengeRequest)
		{
			// Without a location the request still goes out, just without the latitude and
			// longitude query parameters.
			if (currentLocation != null) {
				loadChallengeRequest.AddGetParam("latitude", currentLocation.Latitude.ToString(CultureInfo.InvariantCulture));
				loadChallengeRequest.AddGetParam("longitude", currentLocation.Longitude.ToString(CultureInfo.InvariantCulture));
			} else {
				IntelligentLogger.LogWarn("load challenges with NO position-informations");
			}
		}

		public void CreateChallenge(Action<Challenge> callback, Challenge challenge)
		{
			string root = "challenge";
			IRestRequest createChallengeRequest = new RestRequest(Method.POST)
			{
                Resource = "/challenges"
			};

			// The root name "challenge" is passed to Initialize along with the request.
			createChallengeRequest.Initialize(root);
			createChallengeRequest.AddBody(challenge);
			ExecuteAsync(createChallengeRequest, (response, handle) => challengeCreated(response, callback, challenge));
		}

		void challengeCreated(IRestResponse response, Action<Challenge>callback, Challenge challenge) {
			enrichChallengeWithId(challenge, response);
			callback(challenge);
		}

		void challengesLoaded(IRestResponse<IEnumerable<Challenge>> response, Action<IEnumerable<Challenge>> callback)
		{
			IntelligentLogger.LogDebug("challenges {0} loaded", response.Data.Count());
			callback(response.Data);
		}

		private void enrichChallengeWithId(Challenge challenge, IRestResponse response)
		{
			// SingleOrDefault yields null when there is no Location header, so Value then throws;
			// two such headers make SingleOrDefault itself throw.
			Parameter locationParameter = response.Headers.SingleOrDefault(l => l.Name.Equals("Location", StringComparison.OrdinalIgnoreCase));
			string locationValue = locationParameter.Value.ToString();
			int id = getIdOnLastPositionOfAURL(locationValue);
			challenge.id = id;
		}

		private int getIdOnLastPositionOfAURL(string locationValue) {
			// For "/challenges/15" the last slash is at index 11, so the substring from 12 is
			// "15"; with no slash the whole value is parsed.
			int indexAfterLastSlash = locationValue.LastIndexOf('/') + 1;
			return Convert.ToInt32(locationValue.Substring(indexAfterLastSlash, locationValue.Length - indexAfterLastSlash));
		}

	}
}
