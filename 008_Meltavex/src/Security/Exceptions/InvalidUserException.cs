using System;
using System.Runtime.Serialization;

namespace Meltavex.Security.Exceptions
{
    /// <summary>
    /// Thrown by the PACS server's authentication: The user is not known to the server.
    /// </summary>
    [Serializable]
    public class InvalidUserException : Exception
    {
        public InvalidUserException(string message)
            : base(message)
        {
        }

        protected InvalidUserException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
