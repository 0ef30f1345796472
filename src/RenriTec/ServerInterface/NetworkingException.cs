/*
 * Exception for networking failures that carries either an HTTP status code or a message with the
 * underlying exception; the second constructor leaves StatusCode at the enum default of 0.
 */
using System;
using System.Net;

namespace RenriTec.ServerInterface
{
    public class NetworkingException : Exception
    {
        public NetworkingException(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
        }

        public NetworkingException(Exception innerException,string message):base(message,innerException)
        {
        }

        public HttpStatusCode StatusCode { get; set; }
    }
}
