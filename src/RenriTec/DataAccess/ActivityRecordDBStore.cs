/*
 * Reads and writes ActivityRecord rows in the SQLite database at the given path. Each method opens
 * its own connection with date-times stored as ticks and disposes it before returning, so no
 * connection is shared between calls and query results are copied into lists first. Queries return
 * records oldest first by RecordTime. The batch delete builds one parameterized DELETE ... IN
 * statement and throws when nothing was removed.
 */
using System.Collections.Generic;
using System.Linq;
using RenriTec.Model;
using SQLite;

namespace RenriTec.DataAccess
{
    public class ActivityRecordDBStore
    {
        private string dbPath;

        public ActivityRecordDBStore(string path)
        {
            dbPath = path;
        }

        /// <summary>
        /// Returns all activity records starting with the oldest.
        /// </summary>
        /// <returns></returns>
        public virtual List<ActivityRecord> GetAllActivityRecords()
        {
            using (var connection = new SQLiteConnection(dbPath, true))
            {
                // Materializing into a List runs the query while the connection is still open;
                // returning the query itself would defer it past the using block.
                return new List<ActivityRecord>(from r in connection.Table<ActivityRecord>() orderby r.RecordTime select r);
            }
        }

        /// <summary>
        /// Returns all activity records not in the specified record list starting with the oldest.
        /// </summary>
        /// <returns></returns>
        /// <param name="excludedIds">List contains excluded ids.</param>
        public virtual IEnumerable<ActivityRecord> GetActivityRecordsNotIn(IList<int> excludedIds)
        {
            using (var connection = new SQLiteConnection(dbPath, true))
            {
                // Records whose RecordId appears in excludedIds are left out; e.g. excludedIds {2,
                // 5} with records 1 to 5 returns 1, 3 and 4, ordered by RecordTime.
                return new List<ActivityRecord>(from r in connection.Table<ActivityRecord>() where !excludedIds.Contains(r.RecordId) orderby r.RecordTime select r);
            }
        }

        /// <summary>
        /// Returns the ActivityRecord by id.
        /// </summary>
        /// <param name="id">the id of the ActivityRecord.</param>
        /// <returns></returns>
        public virtual ActivityRecord GetActivityRecordById(int id)
        {
            using (var connection = new SQLiteConnection(dbPath, true))
            {
                // Null when no record has that id.
                return connection.Table<ActivityRecord>().FirstOrDefault(r => r.RecordId == id);
            }
        }

        /// <summary>
        /// Returns the amount of entries in the ActivityRecord table.
        /// </summary>
        /// <returns></returns>
        public virtual int Count()
        {
            using (var connection = new SQLiteConnection(dbPath, true))
            {
                return connection.Table<ActivityRecord>().Count();
            }
        }

        /// <summary>
        /// Creates a new record.
        /// </summary>
        /// <param name="newRecord">The record to create.</param>
        public virtual void CreateActivityRecord(ActivityRecord newRecord)
        {
            using (var connection = new SQLiteConnection(dbPath, true))
            {
                connection.Insert(newRecord);
            }
        }

        public virtual void DeleteActivityRecord(ActivityRecord recordToDelete)
        {
            using (var connection = new SQLiteConnection(dbPath, true))
            {
                // Delete and Update match the row by the record's primary key, and their
                // affected-row count isn't checked.
                connection.Delete(recordToDelete);
            }
        }

        public virtual void UpdateActivityRecord(ActivityRecord recordToUpdate)
        {
            using (var connection = new SQLiteConnection(dbPath, true))
            {
                connection.Update(recordToUpdate);
            }
        }

        public virtual int DeleteAllActivityRecords()
        {
            using (var connection = new SQLiteConnection(dbPath, true))
            {
                return connection.DeleteAll<ActivityRecord>();
            }
        }

        public virtual void DeleteActivityRecords(List<ActivityRecord> activityRecords)
        {
            using (SQLiteConnection dbConnection = new SQLiteConnection(dbPath, true))
            {
                var mapping = dbConnection.GetMapping<ActivityRecord>();
                // One ? placeholder per record, joined by commas, with the RecordIds passed as
                // matching parameters; e.g. records with ids 4, 7 and 9 give "?,?,?" and arguments
                // [4, 7, 9].
                string placeholders = "";
                var ids = new List<object>();
                foreach (ActivityRecord activity in activityRecords)
                {
                    placeholders += "?";
                    ids.Add(activity.RecordId);
                    if (!activityRecords.Last().Equals(activity))
                        placeholders += ",";
                }
                // Table and key column names come from the ActivityRecord mapping, so the
                // statement follows the mapped schema rather than hard-coded names.
                int affectedRows = dbConnection.Execute("DELETE FROM " + mapping.TableName + " WHERE " + mapping.PK.Name + " IN (" + placeholders + ")", ids.ToArray());
                IntelligentLogger.LogDebug("{0} Rows deleted from ActivityRecords", affectedRows);
                // Zero affected rows counts as failure, so deleting records that are already gone
                // throws.
                if (affectedRows < 1)
                {
                    throw new DataAccessException("Could not delete the ActivityRecord. Affected-Rows:" + affectedRows);
                }
            }
        }
    }
}
