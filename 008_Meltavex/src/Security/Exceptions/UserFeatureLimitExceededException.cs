using System;
using System.Runtime.Serialization;

namespace Meltavex.Security.Exceptions
{
    /// <summary>
    /// Thrown by the PACS server's authentication: The licensed number of users of a feature is reached.
    /// </summary>
    [Serializable]
    public class UserFeatureLimitExceededException : Exception
    {
        public UserFeatureLimitExceededException(string message)
            : base(message)
        {
        }

        protected UserFeatureLimitExceededException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
