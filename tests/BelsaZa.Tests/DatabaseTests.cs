using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RenriTec.Controllers;
using RenriTec.DataAccess;
using RenriTec.Enums;
using RenriTec.Migration;
using RenriTec.Model;
using SQLite;
using Xunit;

namespace BelsaZa.Tests
{
    public class DatabaseTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "belsaza-db-" + Guid.NewGuid().ToString("N"));
        private readonly string dbPath;

        public DatabaseTests()
        {
            Directory.CreateDirectory(folder);
            dbPath = Path.Combine(folder, "database");
        }

        public void Dispose()
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        private string NewDatabase()
        {
            new InitializationController(dbPath).InitializeDatabaseOnFirstStart();
            return dbPath;
        }

        private static int UserVersion(SQLiteConnection c) => c.ExecuteScalar<int>("PRAGMA user_version");

        private static List<string> Columns(SQLiteConnection c, string table) =>
            c.GetTableInfo(table).Select(col => col.Name).ToList();

        // The schema an app of the given build left behind: before build 16 no Filtered, InputDevice and
        // AdditionalDeviceInformation, before build 17 no background_image.
        private void CreateOldDatabase(int buildVersion, bool withChallengeAttemptTable = true)
        {
            using (var c = new SQLiteConnection(dbPath, true))
            {
                c.Execute("CREATE TABLE User(id integer primary key autoincrement not null, userid varchar, email varchar, password varchar, token varchar)");
                c.Execute("CREATE TABLE ActivityRecord(RecordId integer primary key autoincrement not null, ChallengeAttemptId integer, RecordTime bigint, Longitude float, Latitude float, Accuracy float, Altitude float, Speed float, ActivityId integer, Heading float)");
                if (withChallengeAttemptTable)
                    c.Execute("CREATE TABLE ChallengeAttempt(ChallengeAttemptId integer primary key not null, ManualDuration integer, ManualDistance integer, TrackingType integer, ActivityType integer, ActivityId integer, ParticipatedAt bigint, ActivityName varchar, StartedAt bigint, ChallengeId integer)");
                c.Execute("CREATE TABLE Settings(id integer primary key autoincrement not null, last_check_for_update bigint)");
                c.Execute("INSERT INTO User(userid, email, token) VALUES ('u-1', 'old@example.org', 'tok')");
                c.Execute("INSERT INTO ActivityRecord(ChallengeAttemptId, RecordTime, Latitude, Longitude) VALUES (7, 1000, 47.3, 8.5)");
                if (withChallengeAttemptTable)
                    c.Execute("INSERT INTO ChallengeAttempt(ChallengeAttemptId, ActivityType, StartedAt) VALUES (7, 1, 1000)");
                c.Execute("INSERT INTO Settings(last_check_for_update) VALUES (0)");
                c.Execute("PRAGMA user_version = " + buildVersion);
            }
        }

        [Fact]
        public void NewDatabaseIsCreatedAtCurrentVersionAndLeftAloneAfterwards()
        {
            NewDatabase();
            using (var c = new SQLiteConnection(dbPath, true))
            {
                Assert.Equal(MigrationController.VERSION, UserVersion(c));
                Assert.Contains("background_image", Columns(c, "Settings"));
                Assert.Contains("Filtered", Columns(c, "ActivityRecord"));
                Assert.Contains("InputDevice", Columns(c, "ChallengeAttempt"));
                c.Insert(new User { Email = "a@example.org" });
            }

            new InitializationController(dbPath).InitializeDatabaseOnFirstStart();
            new MigrationController(dbPath).Migrate();

            Assert.Equal("a@example.org", new UserDBStore(dbPath).GetUser().Email);
        }

        [Theory]
        [InlineData(12, 0)] // build 13 clears the records and attempts of the faulty GPS time measurement
        [InlineData(15, 1)]
        public void OlderDatabaseIsBroughtUpToDate(int buildVersion, int recordsKept)
        {
            CreateOldDatabase(buildVersion);

            new MigrationController(dbPath).Migrate();

            using (var c = new SQLiteConnection(dbPath, true))
            {
                Assert.Equal(MigrationController.VERSION, UserVersion(c));
                Assert.Contains("Filtered", Columns(c, "ActivityRecord"));
                Assert.Contains("InputDevice", Columns(c, "ChallengeAttempt"));
                Assert.Contains("AdditionalDeviceInformation", Columns(c, "ChallengeAttempt"));
                Assert.Contains("background_image", Columns(c, "Settings"));
            }
            Assert.Equal(recordsKept, new ActivityRecordDBStore(dbPath).Count());
            using (var attempts = new ChallengeAttemptDBStore(dbPath))
                Assert.Equal(recordsKept, attempts.Count());
            Assert.Equal("u-1", new UserDBStore(dbPath).GetUser().userId);
            using (var settings = new SettingsDBStore(dbPath))
            {
                var stored = settings.GetSettings();
                stored.BackgroundImage = "https://app-server.example/bg.jpg";
                settings.UpdateSettings(stored);
                Assert.Equal("https://app-server.example/bg.jpg", settings.GetSettings().BackgroundImage);
            }
        }

        [Fact]
        public void FailedMigrationIsRolledBackAndKeepsTheOldVersion()
        {
            CreateOldDatabase(15, withChallengeAttemptTable: false);

            new MigrationController(dbPath).Migrate();

            using (var c = new SQLiteConnection(dbPath, true))
            {
                Assert.Equal(15, UserVersion(c));
                Assert.DoesNotContain("Filtered", Columns(c, "ActivityRecord"));
            }
        }

        private static ActivityRecord Record(int attempt, int minute, double lat = 47.37) =>
            new ActivityRecord { ChallengeAttemptId = attempt, RecordTime = new DateTime(2020, 5, 1, 10, minute, 0), Latitude = lat, Longitude = 8.54, Accuracy = 5 };

        [Fact]
        public void ActivityRecordStoreKeepsRecordsInTimeOrder()
        {
            var store = new ActivityRecordDBStore(NewDatabase());
            store.CreateActivityRecord(Record(1, 30));
            store.CreateActivityRecord(Record(1, 10));
            store.CreateActivityRecord(Record(2, 20));

            var all = store.GetAllActivityRecords();
            Assert.Equal(new[] { 10, 20, 30 }, all.Select(r => r.RecordTime.Minute));
            Assert.Equal(new[] { 10, 30 }, store.GetActivityRecordsNotIn(new List<int> { all[1].RecordId }).Select(r => r.RecordTime.Minute));
            Assert.Equal(3, store.GetActivityRecordsNotIn(new List<int>()).Count());

            all[0].Filtered = true;
            store.UpdateActivityRecord(all[0]);
            Assert.True(store.GetActivityRecordById(all[0].RecordId).Filtered);

            store.DeleteActivityRecord(all[0]);
            Assert.Null(store.GetActivityRecordById(all[0].RecordId));
            Assert.Equal(2, store.DeleteAllActivityRecords());
            Assert.Equal(0, store.Count());
        }

        [Fact]
        public void ActivityRecordStoreDeletesSynchronizedRecordsAndRefusesUnknownOnes()
        {
            var store = new ActivityRecordDBStore(NewDatabase());
            for (int i = 0; i < 4; i++)
                store.CreateActivityRecord(Record(1, i));
            var all = store.GetAllActivityRecords();

            store.DeleteActivityRecords(all.Take(3).ToList());

            Assert.Equal(new[] { all[3].RecordId }, store.GetAllActivityRecords().Select(r => r.RecordId));
            Assert.Throws<DataAccessException>(() => store.DeleteActivityRecords(all.Take(2).ToList()));
        }

        private static ChallengeAttempt Attempt(int id, int? challengeId) =>
            new ChallengeAttempt { ChallengeAttemptId = id, ChallengeId = challengeId, ActivityType = ActivityType.Cycling, TrackingType = TrackingType.Automatic, StartedAt = new DateTime(2020, 5, 1, 10, 0, 0) };

        [Fact]
        public void ChallengeAttemptStoreSavesFindsAndUpdatesAttempts()
        {
            using (var store = new ChallengeAttemptDBStore(NewDatabase()))
            {
                store.CreateChallengeAttempt(Attempt(1, 5));
                store.CreateChallengeAttempt(Attempt(2, null));
                store.CreateChallengeAttempt(Attempt(3, 5));

                Assert.Equal(new[] { 1, 3 }, store.GetChallengeAttemptByChallenge(5).Select(a => a.ChallengeAttemptId).OrderBy(i => i));
                var attempt = store.GetChallengeAttemptById(2);
                Assert.Equal(ActivityType.Cycling, attempt.ActivityType);
                Assert.Equal(new DateTime(2020, 5, 1, 10, 0, 0), attempt.StartedAt);

                attempt.ManualDistance = 4200;
                attempt.InputDevice = "Pixel";
                store.UpdateChallengeAttempt(attempt);
                Assert.Equal("Pixel", store.GetChallengeAttemptById(2).InputDevice);

                store.DeleteChallengeAttempt(attempt);
                Assert.Null(store.GetChallengeAttemptById(2));
                Assert.Equal(2, store.GetAllChallengeAttempts().Count());
                Assert.Equal(2, store.DeleteAllChallengeAttempts());
            }
        }

        [Fact]
        public void ChallengeAttemptStoreReportsFailuresAsDataAccessException()
        {
            using (var store = new ChallengeAttemptDBStore(NewDatabase()))
            {
                store.CreateChallengeAttempt(Attempt(1, null));

                var duplicate = Assert.Throws<DataAccessException>(() => store.CreateChallengeAttempt(Attempt(1, null)));
                Assert.IsAssignableFrom<SQLiteException>(duplicate.InnerException);
                Assert.Throws<DataAccessException>(() => store.UpdateChallengeAttempt(Attempt(9, null)));
                Assert.Throws<DataAccessException>(() => store.DeleteChallengeAttempt(Attempt(9, null)));
                Assert.Equal(1, store.Count());
            }
        }

        [Fact]
        public void SettingsStoreKeepsOneRowStartingWithNoUpdateCheck()
        {
            using (var store = new SettingsDBStore(NewDatabase()))
            {
                var settings = store.GetSettings();
                Assert.Equal(DateTime.MinValue, settings.LastCheckForUpdate);

                settings.LastCheckForUpdate = new DateTime(2021, 3, 4);
                store.UpdateSettings(settings);

                Assert.Equal(new DateTime(2021, 3, 4), store.GetSettings().LastCheckForUpdate);
                Assert.Equal(1, store.Table<Settings>().Count());
            }
        }

        [Fact]
        public void UserStoreInsertsThenUpdatesTheSignedInUser()
        {
            var store = new UserDBStore(NewDatabase());
            var user = new User { Email = "a@example.org", token = "t1" };

            Assert.True(store.CreateOrUpdate(user));
            user.token = "t2";
            Assert.True(store.CreateOrUpdate(user));

            var stored = store.GetUser();
            Assert.Equal("t2", stored.token);
            Assert.Equal(1, store.DeleteAll());
            Assert.Null(store.GetUser());
        }

        [Fact]
        public void UserStoreReportsAFailedSaveAsFalse()
        {
            File.WriteAllBytes(dbPath, new byte[0]);
            Assert.False(new UserDBStore(dbPath).CreateOrUpdate(new User { Email = "a@example.org" }));
        }
    }
}
