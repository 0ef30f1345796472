/*
 * Sets the path of the app's SQLite database and creates and initializes the database on first
 * run. This must run before anything reads DbPath.
 */
using Android.Content;
using RenriTec;
using RenriTec.Controllers;

namespace BelsaZa
{
    static class DatabaseHelper
    {
        const string DATABASE_NAME = "database";

        public static string DbPath { get; set; }

        public static void InitializeDatabase(Context context)
        {
            DbPath = context.GetDatabasePath(DATABASE_NAME).AbsolutePath;
            // Whether the file exists decides first run; an existing file is left untouched.
            var isNewDatabase = !System.IO.File.Exists(DbPath);

            if (isNewDatabase)
            {
                var initializationController = new InitializationController(DbPath);
                // Opening the database creates the file before the controller fills it; the handle
                // is closed afterwards.
                var db = context.OpenOrCreateDatabase(DATABASE_NAME, FileCreationMode.Private, null);
                IntelligentLogger.LogInfo("New database created! Path:" + db.Path);

                initializationController.InitializeDatabase();
                db.Close();
            }
        }
    }
}
