using System;
using System.Runtime.Serialization;

namespace Meltavex.Security.Exceptions
{
    /// <summary>
    /// Thrown by the PACS server's authentication: The role's limit of users logged in at once is reached.
    /// </summary>
    [Serializable]
    public class RoleLimitExceededException : Exception
    {
        public RoleLimitExceededException(string message)
            : base(message)
        {
        }

        protected RoleLimitExceededException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
