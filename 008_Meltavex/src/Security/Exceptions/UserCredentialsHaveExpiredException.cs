using System;
using System.Runtime.Serialization;

namespace Meltavex.Security.Exceptions
{
    /// <summary>
    /// Thrown by the PACS server's authentication: The user's account has expired.
    /// </summary>
    [Serializable]
    public class UserCredentialsHaveExpiredException : Exception
    {
        public UserCredentialsHaveExpiredException(string message)
            : base(message)
        {
        }

        protected UserCredentialsHaveExpiredException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
