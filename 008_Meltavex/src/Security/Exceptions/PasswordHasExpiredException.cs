using System;
using System.Runtime.Serialization;

namespace Meltavex.Security.Exceptions
{
    /// <summary>
    /// Thrown by the PACS server's authentication: The user's password has expired and must be changed.
    /// </summary>
    [Serializable]
    public class PasswordHasExpiredException : Exception
    {
        public PasswordHasExpiredException(string message)
            : base(message)
        {
        }

        protected PasswordHasExpiredException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
