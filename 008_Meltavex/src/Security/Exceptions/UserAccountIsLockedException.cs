using System;
using System.Runtime.Serialization;

namespace Meltavex.Security.Exceptions
{
    /// <summary>
    /// Thrown by the PACS server's authentication: The user's account is locked.
    /// </summary>
    [Serializable]
    public class UserAccountIsLockedException : Exception
    {
        public UserAccountIsLockedException(string message)
            : base(message)
        {
        }

        protected UserAccountIsLockedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
