/*
 * Keeps a single Settings row, created on first read with LastCheckForUpdate at DateTime.MinValue
 * so the first daily update check is always due.
 */
using SQLite;
using System;
using System.Linq;
using RenriTec.Model;

namespace RenriTec.DataAccess
{
    public class SettingsDBStore : SQLiteConnection
    {
        public SettingsDBStore(string path) : base(path, storeDateTimeAsTicks: true)
        { }

        public Settings GetSettings()
        {
            InitializeSettingsIfNecessary();
            return Table<Settings>().FirstOrDefault();
        }

        public void UpdateSettings(Settings toUpdate)
        {
            Update(toUpdate);
        }


        private void InitializeSettingsIfNecessary()
        {
            if (Table<Settings>().Count() == 0)
            {
                // MinValue plus the 24-hour interval is still before now, so the version check
                // treats the first run as not yet checked today.
                var defaultSettings = new Settings() { LastCheckForUpdate = DateTime.MinValue };
                Insert(defaultSettings);
                IntelligentLogger.LogInfo("Initialized default settings");
            }
        }
    }
}
