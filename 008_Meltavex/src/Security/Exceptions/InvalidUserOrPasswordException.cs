using System;
using System.Runtime.Serialization;

namespace Meltavex.Security.Exceptions
{
    /// <summary>
    /// Thrown by the PACS server's authentication: The user name or the password is wrong.
    /// </summary>
    [Serializable]
    public class InvalidUserOrPasswordException : Exception
    {
        public InvalidUserOrPasswordException(string message)
            : base(message)
        {
        }

        protected InvalidUserOrPasswordException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
