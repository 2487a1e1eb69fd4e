using System;
using System.Runtime.Serialization;

namespace Meltavex.Security.Exceptions
{
    /// <summary>
    /// Thrown by the PACS server's authentication: The credentials are of a kind the server does not accept.
    /// </summary>
    [Serializable]
    public class InvalidCredentialTypeException : Exception
    {
        public InvalidCredentialTypeException(string message)
            : base(message)
        {
        }

        protected InvalidCredentialTypeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
