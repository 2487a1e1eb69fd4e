/*
 * Sealed exception with no members of its own; its three constructors forward an optional message
 * and inner exception to Exception.
 */
using System;

namespace Meltavex.Pacs.ViewerDependencies
{
    public sealed class InvalidLicenseException : Exception
    {
        public InvalidLicenseException()
            : base() { }

        public InvalidLicenseException(string message)
            : base(message) { }

        public InvalidLicenseException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
