/*
 * Exception type for a missing service, with the three standard constructors each forwarding to
 * System.Exception.
 */
using System;

namespace Meltavex.Pacs.ComponentModel
{
    public class MissingServiceException : System.Exception
    {
        public MissingServiceException()
        {
        }

        public MissingServiceException(string message)
            : base(message)
        {
        }

        public MissingServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
