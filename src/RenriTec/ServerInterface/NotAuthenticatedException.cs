/*
 * Exception built from a message, optionally wrapping the exception that caused it; it adds no
 * state of its own.
 */
using System;

namespace RenriTec.ServerInterface
{
    public class NotAuthenticatedException:Exception
    {
        public NotAuthenticatedException(string message,Exception innerException):base(message,innerException)
        {
        }

		public NotAuthenticatedException(string message) : base(message)
		{
		}
	}
}
