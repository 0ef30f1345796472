using System;
using System.IO;
using RenriTec.Migration;
using RenriTec.Model;
using MigrationEngine = RenriTec.Migration.MigrationController;
using SQLite;

namespace RenriTec.Controllers
{
    public class InitializationController
    {
        // Attributes
        private string databasePath;

        public InitializationController(string databasePath)
        {
            this.databasePath = databasePath;
        }

        // Public methods
        public void InitializeDatabaseOnFirstStart()
        {
            bool databaseDoesNotExist = !File.Exists(databasePath);
            // Only file existence is checked, so any existing file, even an empty one, skips table
            // creation.
            if (databaseDoesNotExist)
            {
                IntelligentLogger.LogInfo("First start of the app.");
                this.InitializeDatabase();
            }
		}

        public void InitializeDatabase()
        {
            IntelligentLogger.LogInfo("Initialize Database tables");
            SQLiteConnection connection = new SQLiteConnection(this.databasePath);

            try {
                connection.CreateTable<User>();
                connection.CreateTable<ActivityRecord>();
                connection.CreateTable<ChallengeAttempt>();
                connection.CreateTable<Settings>();
                MigrationEngine.SetDatabaseToNewVersion(connection);

                connection.Commit();

                this.SetPRAGMAModeToAvoidIOErrors(connection);
            } finally {

                connection.Close();
            }
        }

        private void SetPRAGMAModeToAvoidIOErrors(SQLiteConnection connection)
        {
            String pragmaSqlStatement = "PRAGMA journal_mode = OFF";
            SQLiteCommand command = connection.CreateCommand(pragmaSqlStatement);
            string pragmaModeResult = command.ExecuteScalar<string>();
            
            IntelligentLogger.LogInfo("Disable journal mode (WAL). Result '{0}'", pragmaModeResult);
        }
    }
}
