using SQLite;
using Android.Util;


namespace RenriTec.Migration
{
    public class MigrationBuild16 : RenriTec.Migration.Migration
    {
        // build16
        private const string NewColumNameFiltered = "Filtered";
        private const string NewColumNameInputDevice = "InputDevice";
        private const string NewColumNameAdditionalDeviceInformation = "AdditionalDeviceInformation";

        private const string TableInfoActivityRecordCommand = "PRAGMA table_info(ActivityRecord)";
        private const string TableInfoChallengeAttemptCommand = "PRAGMA table_info(ChallengeAttempt)";
        /// <summary>
        /// DEFAULT 0 gives every existing ActivityRecord row the value 0 for Filtered.
        /// </summary>
        private const string AddFilteredColumnCommand = "ALTER TABLE ActivityRecord ADD COLUMN Filtered INTEGER DEFAULT 0";
        private const string AddInputDeviceColumnCommand = "ALTER TABLE ChallengeAttempt ADD COLUMN InputDevice VARCHAR(140)";
		private const string AddAdditionalDeviceInformationCommand = "ALTER TABLE ChallengeAttempt ADD COLUMN AdditionalDeviceInformation VARCHAR(200)";

        public MigrationBuild16()
        {
            this.BuildVersion = 16;
        }

        public override void Migrate(SQLiteConnection connection)
        {
            // The base check compares names with exact case, unlike the lowercased check in
            // MigrationBuild12.
            if (!CheckIfColumnExist(connection, TableInfoActivityRecordCommand, NewColumNameFiltered)) 
            {
                AddColumn(connection, AddFilteredColumnCommand);
            }
            else
            {
                IntelligentLogger.LogInfo("Table 'ActivityRecord' already contains column 'Filtered'");
            }

            // The two ChallengeAttempt columns are checked separately, so one can be added when
            // the other is already there.
            if (!CheckIfColumnExist(connection, TableInfoChallengeAttemptCommand, NewColumNameInputDevice))
            {
                AddColumn(connection, AddInputDeviceColumnCommand);
            }
            else
            {
                IntelligentLogger.LogInfo("Table 'ChallengeAttempt' already contains column 'InputDevice'");
            }

            if (!CheckIfColumnExist(connection, TableInfoChallengeAttemptCommand, NewColumNameAdditionalDeviceInformation))
            {
                AddColumn(connection, AddAdditionalDeviceInformationCommand);
            }
            else
            {
                IntelligentLogger.LogInfo("Table 'ChallengeAttempt' already contains column 'AdditionalDeviceInformation'");
            }

		}

	}

	public class ColumnInfo
	{
		public int cid { get; set; }
		public string name { get; set; }
		public string type { get; set; }
	}
}
