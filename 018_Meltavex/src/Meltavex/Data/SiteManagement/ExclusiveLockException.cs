using System;
using System.Runtime.Serialization;

namespace Meltavex.Data.SiteManagement
{
    /// <summary>
    /// The database has an exclusive lock.
    /// </summary>
    [Serializable]
    public class ExclusiveLockException : Exception
    {
        #region Constructors

        /// <summary>
        /// Constructor for class
        /// </summary>
        /// <param name="message">The database is running another process</param>
        public ExclusiveLockException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor for class
        /// </summary>
        /// <param name="message">The database is running another process</param>
        /// <param name="innerException">Exception that caused this exception to be thrown.</param>
        public ExclusiveLockException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        #region ISerializable Members

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        /// <param name="info">Serialization information</param>
        /// <param name="context">Streaming context.</param>
        public ExclusiveLockException(SerializationInfo info, StreamingContext context)
            :
            base(info, context)
        {
        }

        #endregion

        #endregion
    }
}
