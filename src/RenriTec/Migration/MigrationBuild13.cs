using SQLite;
using Android.Util;
using RenriTec.Model;

namespace RenriTec.Migration
{
    /// <summary>
    /// We need to change the ActivityRecord.TimeMeasured type from long to int. Since there is no way to change column type, we need to create new table from scratch and delete the existin one.
    /// Deleting the table and creating new is fine since until now the User never had the chance to change data (users updates the server side)
    /// </summary>
    public class MigrationBuild13 : RenriTec.Migration.Migration
    {
        // Clear Tables
        private const string CLEAR_ACTIVITY_RECORDS = "DELETE FROM ActivityRecord;";
        /// <summary>
        /// Both tables are emptied, and all earlier activity data is lost.
        /// </summary>
        private const string CLEAR_CHALLENGE_ATTEMPTS = "DELETE FROM ChallengeAttempt;";

        public MigrationBuild13()
        {
            this.BuildVersion = 13;
        }

        /// <summary>
        /// Tables are created first so the DELETE statements do not fail on a fresh database.
        /// </summary>
        public override void Migrate(SQLiteConnection connection)
        {
            CreateTablesIfNecessary(connection);
            ClearActivityRecordsAndAttempts(connection);
        }

		private void CreateTablesIfNecessary(SQLiteConnection connection)
		{
			// CreateTable adds missing tables and columns from the model attributes; it does not
			// change the type of an existing column.
			connection.CreateTable<User>();
			connection.CreateTable<ActivityRecord>();
			connection.CreateTable<ChallengeAttempt>();
			connection.CreateTable<Settings>();
		}

        private void ClearActivityRecordsAndAttempts(SQLiteConnection connection)
        {
            // delete everything of ActivityRecord because of Bug in GPS Time Measurement
            var getDeleteActivityRecordCommand = connection.CreateCommand(CLEAR_ACTIVITY_RECORDS);

            var result = getDeleteActivityRecordCommand.ExecuteNonQuery();

            IntelligentLogger.LogDebug("Execute query {0} with result {1}", CLEAR_ACTIVITY_RECORDS, result);

            // delete everything of ChallengeAttempts because of Bug in GPS Time Measurement
            var getDeleteChallengeAttemptCommand = connection.CreateCommand(CLEAR_CHALLENGE_ATTEMPTS);

            var result2 = getDeleteChallengeAttemptCommand.ExecuteNonQuery();

            IntelligentLogger.LogDebug("Execute query {0} with result {1}", CLEAR_CHALLENGE_ATTEMPTS, result2);
        }
    }
}
