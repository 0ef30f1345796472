/*
 * Posts a batch of activity records to the server and hands the same list to either the success or
 * the error callback, so the caller knows which records the outcome concerns.
 */
using System;
using System.Collections.Generic;
using RestSharp;
using RenriTec.Extensions;
using RenriTec.Model;

namespace RenriTec.ServerInterface
{
	public class ActivityRecordRESTStore : RESTStore
	{
		string objectRootActivityRecords = "activity_records";

		public virtual void CreateActivityRecords(List<ActivityRecord> activityRecords, int attemptId, Action<List<ActivityRecord>> successCallback, Action<List<ActivityRecord>> errorCallback)
		{
			// The path takes the ChallengeAttemptId of the first record, so an empty list throws
			// here.
			IRestRequest request = new RestRequest(Method.POST)
			{
				Resource = String.Format("/challenge_attempts/{0}/activity_records" ,activityRecords[0].ChallengeAttemptId)
			};

			request.Initialize(objectRootActivityRecords);
			request.AddBody(activityRecords);

			ExecuteAsync(request, (response, handle) => successCallback(activityRecords), (ex) => errorCallback(activityRecords));
		}
	}
}
