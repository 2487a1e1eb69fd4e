using System;
using System.Runtime.Serialization;
using Meltavex.PACS.Data;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// An Exception with the PACSServices.Interfaces namespace.  This is for when a service
    /// method wants to know that it cannot complete a request because the dataset already comes in.
    /// (e.g. incoming compressed raw i-heart data).  This could be abstracted into a more generic exception.
    /// </summary>
    [Serializable]
    public class ExistingDatasetException : ApplicationException
    {
        /// <summary>
        /// Create a new ExistingDatasetException.
        /// </summary>
        public ExistingDatasetException() : base("This Dataset already exists.") { }

        /// <summary>
        /// Create a new ExistingDatasetException with a message.
        /// </summary>
        /// <param name="msg">Message associated with this exception</param>
        public ExistingDatasetException(string msg) : base(msg) { }

        /// <summary>
        /// Create a new ExistingDatasetException with a message and inner exception.
        /// </summary>
        /// <param name="msg">Message associated with this exception</param>
        /// <param name="inner">Inner exception</param>
        public ExistingDatasetException(string msg, Exception inner) : base(msg, inner) { }

        /// <summary>
        /// Create a new ExistingDatasetException with an inner exception.
        /// </summary>
        /// <param name="inner">Inner exception</param>
        public ExistingDatasetException(Exception inner) : base("This dataset already exists.", inner) { }

        /// <summary>
        /// Create a new ExistingDatasetException from serialized info.
        /// </summary>
        /// <param name="info">Information for deserialization</param>
        /// <param name="context">Serialization context</param>
        public ExistingDatasetException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
