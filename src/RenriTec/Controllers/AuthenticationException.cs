/*
 * Internal exception type that adds nothing to Exception except its own type, so catch blocks can
 * single it out.
 */
using System;
using System.Runtime.Serialization;

namespace RenriTec.Controllers
{
    [Serializable]
    internal class AuthenticationException : Exception
    {
        public AuthenticationException()
        {
        }

        public AuthenticationException(string message) : base(message)
        {
        }

        public AuthenticationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor expected alongside the Serializable attribute.
        /// </summary>
        protected AuthenticationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
