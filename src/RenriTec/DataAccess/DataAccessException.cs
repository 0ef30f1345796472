/*
 * Exception raised by the data stores for failed writes, optionally wrapping the underlying SQLite
 * error.
 */
using System;

namespace RenriTec.DataAccess
{
    class DataAccessException : Exception
    {
        public DataAccessException(string message, Exception innerException)
            : base(message, innerException)
        { }

        public DataAccessException(string message) : base(message) { }
    }
}
