/*
 * Sealed exception adding no state; each of its three constructors passes an optional message and
 * inner exception straight to Exception.
 */
using System;

namespace Meltavex.Pacs.ViewerDependencies
{
    public sealed class LicenseNotFoundException : Exception
    {
        public LicenseNotFoundException()
            : base() { }

        public LicenseNotFoundException(string message)
            : base(message) { }

        public LicenseNotFoundException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
