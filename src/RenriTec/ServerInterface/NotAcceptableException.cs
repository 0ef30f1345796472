/*
 * Raised by RESTStore for HTTP 406 answers, with the server's joined messages and an optional
 * cause.
 */
using System;

namespace RenriTec.ServerInterface
{
    public class NotAcceptableException : Exception
    {
        public NotAcceptableException(Exception innerException, string message) : base(message, innerException)
        {
        }
        public NotAcceptableException(string message) : base(message)
        {
        }
    }
}
