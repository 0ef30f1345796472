/*
 * Holds one SQLite connection, supplied or opened from a path, for the User table; it serves as a
 * single-user store where GetUser returns the first row or null.
 */
using SQLite;
using System;
using System.Linq;
using RenriTec.Model;

namespace RenriTec.DataAccess
{
    class UserDBStore
    {
        private readonly SQLiteConnection connection;

        public UserDBStore(SQLiteConnection conn)
        {
            connection = conn;
        }

        public UserDBStore(string path) : this(new SQLiteConnection(path, true)) { }

        public User GetUser()
        {
            var res = connection.Table<User>().FirstOrDefault();
            return res;
        }

        /// <summary>
        /// Saves the given user. If the user already exist they will be updated.
        /// </summary>
        /// <param name="user"></param>
        /// <returns>true, when saving the user was successfull.</returns>
        public bool CreateOrUpdate(User user)
        {
            try
            {
                // Find looks up by primary key, so an existing row is updated and a new id is
                // inserted; any exception is logged and reported as false instead of thrown.
                var existingUser = connection.Find<User>(user.id);
                if (existingUser != null)
                {
                    connection.Update(user);
                    return true;
                }
                else
                {
                    connection.Insert(user);
                    return true;
                }
            }
            catch (Exception e)
            {
                IntelligentLogger.LogInfo("could not create/update user. Exception was: {0} \n {1}", e.Message, e);
                return false;
            }
        }

        public int DeleteAll()
        {
            return connection.DeleteAll<User>();
        }
    }
}
