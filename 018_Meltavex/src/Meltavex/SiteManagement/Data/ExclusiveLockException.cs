/*
 * An exception that records the affected database name in its Data dictionary, alongside the
 * message and an optional inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.SiteManagement.Data
{
    [Serializable]
    public class ExclusiveLockException : Exception
    {
        public ExclusiveLockException(string message, string databaseName)
            : base(message)
        {
            // Handlers must read the name back from Data using this exact key, "Database Name".
            Data["Database Name"] = databaseName;
        }

        public ExclusiveLockException(string message, string databaseName, Exception innerException)
            : base(message, innerException)
        {
            Data["Database Name"] = databaseName;
        }
        // This constructor is needed for serialization.
        public ExclusiveLockException(SerializationInfo info, StreamingContext context) : base(info, context){}
    }
}
