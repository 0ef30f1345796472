/*
 * Groups activity records by challenge attempt id, skipping any record that is currently in the
 * shared processing collection.
 */
using System;
using System.Collections.Generic;
using RenriTec.Model;

namespace RenriTec.Tracking
{
    public class ActivityRecordGrouper
    {
        /// <summary>
        /// Records keep their input order within each group. Example: attempts 3, 5, 3, with the
        /// first record of attempt 3 processing, give {3: [third record], 5: [second record]}. An
        /// empty list, or one whose records are all processing, gives an empty dictionary; the 6 is
        /// only an initial capacity.
        /// </summary>
        public static IDictionary<int, List<ActivityRecord>> GroupRecordsByAttemptId(List<ActivityRecord> allRecords, SynchronizedCollection<ActivityRecord> processingRecords)
        {
            IDictionary<int, List<ActivityRecord>> groupedRecords = new Dictionary<int, List<ActivityRecord>>(6);

            foreach (ActivityRecord record in allRecords)
            {
                if (IsNotAlreadyProcessing(record, processingRecords))
                {
                    CreateNewGroupIfNecessary(groupedRecords, record);
                    groupedRecords[record.ChallengeAttemptId].Add(record);
                }
            }


            return groupedRecords;
        }
        private static bool IsNotAlreadyProcessing(ActivityRecord record, SynchronizedCollection<ActivityRecord> processingRecords)
        {
            // Uses the collection's equality check, so the record type's Equals decides what
            // counts as the same record.
            return !processingRecords.Contains(record);
        }

        private static void CreateNewGroupIfNecessary(IDictionary<int, List<ActivityRecord>> groupedRecords, ActivityRecord record)
        {
            if (!groupedRecords.ContainsKey(record.ChallengeAttemptId))
            {
                groupedRecords.Add(record.ChallengeAttemptId, new List<ActivityRecord>());
            }
        }
    }
}
