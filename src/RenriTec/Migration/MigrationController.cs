using System;
using System.Collections.Generic;
using SQLite;
using System.Linq;

namespace RenriTec.Migration
{
    public class MigrationController
    {
        public const int VERSION = 17;
        private readonly string databasePath;
        private readonly List<RenriTec.Migration.Migration> migrations;

        public MigrationController(string databasePath)
        {
            this.databasePath = databasePath;
            this.migrations = new List<RenriTec.Migration.Migration>();
            InitializeMigrations();
        }

        private void InitializeMigrations()
        {
			// Only builds 12, 13, 16 and 17 change the schema, so the missing numbers need no
			// migration.
			var migrationBuild12 = new MigrationBuild12(databasePath);
            var migrationBuild13 = new MigrationBuild13();
            var migrationBuild16 = new MigrationBuild16();
			var migrationBuild17 = new MigrationBuild17();

            this.migrations.Add(migrationBuild12);
            this.migrations.Add(migrationBuild13);
            this.migrations.Add(migrationBuild16);
			this.migrations.Add(migrationBuild17);
        }

        public void Migrate()
        {
            // Closed when Migrate returns, whether it succeeded or failed.
            using var conn = new SQLiteConnection(this.databasePath, true);

                // All migrations and the version stamp share one transaction, so a failure leaves
                // the old version and runs every step again on the next start.
                try
                {
                // Begin Transaction
                conn.BeginTransaction();

                // get current version from database
                var currentVersion = DetectCurrentVersion(conn);

                // get all migrations that need to be run
                // we exclude all that are below our current version
                // also we dont care about future ones because they might break us
                if (VERSION > currentVersion)
                {

                    IntelligentLogger.LogInfo("Start migrate from V{0} to V{1}", currentVersion, VERSION);

                    // Get all not yet executed migrations
                    var migrationsToMigrate = GetNotYetExecutedMigrations(VERSION, currentVersion);

                    // Runs in ascending BuildVersion order, e.g. from version 13 only 16 and 17
                    // run.
                    foreach (var migration in migrationsToMigrate)
                    {
                        // execute it
                        migration.Migrate(conn);

                        IntelligentLogger.LogInfo("Executed migration V{0}", migration.BuildVersion);
                    }

                    // We have new database scheme. Store version
                    SetDatabaseToNewVersion(conn);

                    IntelligentLogger.LogInfo("Migration successful. New current Version is: V{0}", VERSION);
                }
                else
                {
                    IntelligentLogger.LogInfo("Already in latest version (V{0}) no migration needed", VERSION);
                }

                // If some migration failed, all will be rolled back. otherwise all successfully executed
                conn.Commit();
            }
            catch (Exception e)
            {

                // The error is swallowed after rollback, and the app continues on the old schema.
                IntelligentLogger.LogInfo("Migration failed. Perform Rollback. Exception: " + e.ToString());

                // On error, rollback the transaction
                conn.Rollback();
            }
        }

        /// <summary>
        /// Executes the query to check what database version is valid for our current database
        /// return integer which needs to be treated as database version
        /// </summary>
        /// <returns>The current version.</returns>
        private int DetectCurrentVersion(SQLiteConnection connection)
        {
            // A new database reports 0, so every registered migration runs.
            string getCurrentVersionScript = "PRAGMA user_version";

            var getCurrentVersionCommand = connection.CreateCommand(getCurrentVersionScript);

            int result = getCurrentVersionCommand.ExecuteScalar<int>();

            return result;
        }

        /// <summary>
        /// Returns migrations with currentVersion &lt; BuildVersion &lt;= newVersion, in ascending
        /// order.
        /// </summary>
        private IEnumerable<Migration> GetNotYetExecutedMigrations(int newVersion, int currentVersion)
        {
            var migrationsToMigrate = this.migrations
                .Where((m) => m.BuildVersion <= newVersion && m.BuildVersion > currentVersion)
                .OrderBy((m) => m.BuildVersion);
            return migrationsToMigrate;
        }

        /// <summary>
        /// After migrating successfully, we need to update the version pragma
        /// which is used to check the current database version
        /// </summary>
        /// <param name="connection">Database Connection</param>
        public static void SetDatabaseToNewVersion(SQLiteConnection connection)
        {
            var storeCurrentVersionScript = string.Format("PRAGMA user_version = {0}", VERSION);
            var storeCurrentVersionCommand = connection.CreateCommand(storeCurrentVersionScript);
            int result = storeCurrentVersionCommand.ExecuteNonQuery();
            IntelligentLogger.LogInfo("Stored new current version V{0}. Result was:{1}", VERSION, result);
        }
    }
}
