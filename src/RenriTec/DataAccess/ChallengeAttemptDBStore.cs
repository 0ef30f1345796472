/*
 * Stores ChallengeAttempt rows through a store that is itself a SQLite connection, opened once at
 * construction with date-times kept as ticks and reused by every method. Single-row writes turn
 * zero affected rows and SQLite errors into DataAccessException, keeping the SQLite error as the
 * inner exception. The bulk delete returns its row count instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriTec.Model;
using SQLite;

namespace RenriTec.DataAccess
{
    public class ChallengeAttemptDBStore : SQLiteConnection
    {
        public ChallengeAttemptDBStore(string path) : base(path, storeDateTimeAsTicks: true)
        { }

        public virtual IEnumerable<ChallengeAttempt> GetAllChallengeAttempts()
        {
            // The queries are returned unevaluated and run on this store's connection when
            // enumerated, so the store must still be open then.
            return from c in Table<ChallengeAttempt>() select c;
        }

        public IEnumerable<ChallengeAttempt> GetChallengeAttemptByChallenge(int challengeId)
        {
            return from c in Table<ChallengeAttempt>() where c.ChallengeId.Equals(challengeId) select c;
        }

        public ChallengeAttempt GetChallengeAttemptById(int id)
        {
            // Null when no row has the id; SingleOrDefault throws if more than one matches.
            return Table<ChallengeAttempt>().Where(r => r.ChallengeAttemptId.Equals(id)).SingleOrDefault();
        }

        public int Count()
        {
            return Table<ChallengeAttempt>().Count();
        }

        public virtual void CreateChallengeAttempt(ChallengeAttempt newChallengeAttempt)
        {
            try
            {
                int affectedRows = Insert(newChallengeAttempt);
                if (affectedRows < 1)
                {
                    throw new DataAccessException("Could not create the ChallengeAttempt. Affected-Rows:" + affectedRows);
                }
            }
            catch (SQLiteException sqlException)
            {
                throw new DataAccessException("Exception during CreateChallengeAttempt", sqlException);
            }
        }

        public void UpdateChallengeAttempt(ChallengeAttempt recordToUpdate)
        {
            try
            {
                // The existence check runs first so a missing row fails with its own message; this
                // DataAccessException passes through the catch, which only wraps SQLiteException.
                if (GetChallengeAttemptById(recordToUpdate.ChallengeAttemptId) == null)
                {
                    throw new DataAccessException("There exist no ActivityRecord for Id:" + recordToUpdate.ChallengeAttemptId);
                }
                int affectedRows = Update(recordToUpdate);
                if (affectedRows < 1)
                {
                    throw new DataAccessException("Could not update the ChallengeAttempt. Affected-Rows:" + affectedRows);
                }
            }
            catch (SQLiteException sqlException)
            {
                throw new DataAccessException("Exception during UpdateChallengeAttempt", sqlException);
            }

        }

        public void DeleteChallengeAttempt(ChallengeAttempt recordToDelete)
        {
            try
            {
                // Delete matches on the primary key, so a record not in the table yields zero rows
                // and throws.
                int affectedRows = Delete(recordToDelete);
                if (affectedRows < 1)
                {
                    throw new DataAccessException("Could not delete the ChallengeAttempt. Affected-Rows:" + affectedRows);
                }
            }
            catch (SQLiteException sqlException)
            {
                throw new DataAccessException("Exception during DeleteChallengeAttempt", sqlException);
            }
        }

        public virtual int DeleteAllChallengeAttempts()
        {
            // Returns the number of rows removed and lets SQLite errors through unwrapped.
            return DeleteAll<ChallengeAttempt>();
        }
    }
}
