/*
 * Adds a userid column to the User table and fills it with an id obtained by authenticating the
 * stored user against the web service. Migrate checks for the column, alters the table on the
 * migration connection, reads the user, and hands UpdateUsersWithUserId to the authentication call
 * as its callback. The callback writes the id through its own connection opened from dbPath.
 */
using System;
using SQLite;
using RenriTec.ServerInterface;
using RenriTec.DataAccess;
using RenriTec.Model;

namespace RenriTec.Migration
{
    public class MigrationBuild12 : RenriTec.Migration.Migration
    {
        private const string NEW_COLUMN_NAME = "userid";

        /// Queries
        private const string TABLE_INFO_USER_TABLE = "PRAGMA table_info(User)";
        private const string ADD_USER_ID_COLUMN = "ALTER TABLE User ADD COLUMN userid VARCHAR(140)";
        /// <summary>
        /// Has no WHERE clause, so every User row gets the same id.
        /// </summary>
        private const string UPDATE_USER_ID = "UPDATE User SET userid = ?";  

        SecurityTokenRESTStore tokenService;

        UserDBStore userStore;

        /// <summary>
        /// Kept so the callback can open its own connection to the same database file.
        /// </summary>
        readonly string dbPath;

        #region Constructor

		public MigrationBuild12(string dbPath)
		{
            this.dbPath = dbPath;
			this.BuildVersion = 12;
		}
        #endregion

        #region Private Methods

        private static void AddUserIdColumn(SQLiteConnection connection)
        {
            var addUserIdColumnCommand = connection.CreateCommand(ADD_USER_ID_COLUMN);
            var result = addUserIdColumnCommand.ExecuteNonQuery();
            IntelligentLogger.LogDebug("Execute query {0} with result {1}", ADD_USER_ID_COLUMN, result);
        }

        private static bool CheckIfUserIdColumnExist(SQLiteConnection connection)
        {
            var userTableInfoCommand = connection.CreateCommand(TABLE_INFO_USER_TABLE);
            var userTableColumns = userTableInfoCommand.ExecuteQuery<ColumnInfo>();
            // Lowercasing makes the check match userid, userId or USERID alike.
            return userTableColumns.Exists(x => x.name.ToLower().Equals(NEW_COLUMN_NAME));
        }

        private void UpdateUsersWithUserId(bool successful, SecurityToken token)
        {
			// When authentication reports failure nothing is written, and the new column stays
			// empty.
			if (successful)
			{
				try
				{
					// Uses a new connection outside the migration transaction, so this update is
					// not rolled back with it, and failures are only logged. It is closed afterwards.
					using var conn = new SQLiteConnection(dbPath, true);
					var updateCommand = conn.CreateCommand(UPDATE_USER_ID, token.UserId);
					var result = updateCommand.ExecuteNonQuery();
					IntelligentLogger.LogDebug("Execute query {0} with result {1}", UPDATE_USER_ID, result);
				}
				catch (Exception e)
				{
					IntelligentLogger.LogError("Updating userId failed with exception " + e.ToString());
				}

			}
        }

        #endregion

		public override void Migrate(SQLiteConnection connection)
		{
            // Check if update not already happened (maybe caused by a break while sync process)
            var result = CheckIfUserIdColumnExist(connection);
            // If the column already exists, the whole step is skipped, including authentication
            // and the update.
            if (!result)
            {
                AddUserIdColumn(connection);

                userStore = new UserDBStore(connection);

                // Get the registered User from DB
                var user = userStore.GetUser();

                // Get new UserId from Web Service
				tokenService = new SecurityTokenRESTStore();
				tokenService.Authenticate(user, UpdateUsersWithUserId);
            
            }
            else
			{
				IntelligentLogger.LogInfo("Table 'User' already contains column 'userId'");
			}
		}
	}
}
