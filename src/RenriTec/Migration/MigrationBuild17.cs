using SQLite;
using Android.Util;

namespace RenriTec.Migration
{
	public class MigrationBuild17 : RenriTec.Migration.Migration
    {
        // build17
		private const string NewColumName = "background_image";

		private const string TableInfoCommand = "PRAGMA table_info(Settings)";
        /// <summary>
        /// DEFAULT 0 fills the new column in every existing Settings row.
        /// </summary>
        private const string AddColumnCommand = "ALTER TABLE Settings ADD COLUMN background_image INTEGER DEFAULT 0";

        public MigrationBuild17()
        {
            this.BuildVersion = 17;
        }

        public override void Migrate(SQLiteConnection connection)
        {
			if (!CheckIfColumnExist(connection, TableInfoCommand, NewColumName))
            {
                AddColumn(connection, AddColumnCommand);
            }
            else
            {
				IntelligentLogger.LogInfo("Table 'Settings' already contains column 'background_image'");
			}
		}
	}
}
