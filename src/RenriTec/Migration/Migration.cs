using System;
using SQLite;
using Android.Util;

namespace RenriTec.Migration
{
    /// <summary>
    /// Abstraction of a database migration
    /// All migrations will execute within one transaction. On error, the transaction will be rolled back.
    /// </summary>
    public abstract class Migration
    {
        /// <summary>
        /// Gets or sets build version of the database. After the migration has finished,
        /// the database has the version of the specified build version. Any upcoming migration need
        /// to take this version and will be evaluated to perform the appropriate changes
        /// to the database and upgrades the schema to fit its build version. 
        /// </summary>
        /// <value>The build version.</value>
        public int BuildVersion { get; set; }

        /// <summary>
        /// Migrate the current database to the version of BuildVersion
        /// </summary>
        /// <param name="connection">Database connection</param>
        public abstract void Migrate(SQLiteConnection connection);
        
        /// <summary>
        /// Runs the statement inside the caller's connection, so it joins the migration
        /// transaction.
        /// </summary>
        protected void AddColumn(SQLiteConnection connection, string addColumnQuery)
        {
            var addColumnCommand = connection.CreateCommand(addColumnQuery);
            var result = addColumnCommand.ExecuteNonQuery();
            IntelligentLogger.LogDebug("Execute query {0} with result {1}", addColumnQuery, result);
        }

        /// <summary>
        /// Column names are matched case-sensitively here, unlike MigrationBuild12, which
        /// lowercases them first.
        /// </summary>
        protected bool CheckIfColumnExist(SQLiteConnection connection, string tableInfoQuery, string columnName)
        {
            var userTableInfoCommand = connection.CreateCommand(tableInfoQuery);
            var userTableColumns = userTableInfoCommand.ExecuteQuery<ColumnInfo>();
            return userTableColumns.Exists(x => x.name.Equals(columnName));
        }
    }
}
