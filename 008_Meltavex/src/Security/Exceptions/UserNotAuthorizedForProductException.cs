using System;
using System.Runtime.Serialization;

namespace Meltavex.Security.Exceptions
{
    /// <summary>
    /// Thrown by the PACS server's authentication: The user holds no role of the product logging in.
    /// </summary>
    [Serializable]
    public class UserNotAuthorizedForProductException : Exception
    {
        public UserNotAuthorizedForProductException(string message)
            : base(message)
        {
        }

        protected UserNotAuthorizedForProductException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
