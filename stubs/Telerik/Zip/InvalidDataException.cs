// Stand-in for Telerik's zip library exception (Telerik.Windows.Zip.InvalidDataException), thrown by its
// readers of zip-based documents that are not valid zip data. Only the type is needed here.
using System;

namespace Telerik.Windows.Zip
{
    public class InvalidDataException : Exception
    {
        public InvalidDataException(string message) : base(message) { }
        public InvalidDataException(string message, Exception innerException) : base(message, innerException) { }
    }
}
