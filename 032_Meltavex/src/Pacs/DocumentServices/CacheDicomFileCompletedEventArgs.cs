using System;
using System.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Provides data for the <see cref="CacheDicomFile.Completed"/> event.
    /// </summary>
    public sealed class CacheDicomFileCompletedEventArgs : AsyncCompletedEventArgs
    {
        private string _cacheFilePath;

        #region Constructors

        /// <summary>
        /// Instantiates a instance of the <see cref="CacheDicomFileCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="ex">Any error that occurs during the asynchronous operation.</param>
        /// <param name="cancelled"><c>true if the asynchronous operation is canccelled.</c></param>
        /// <param name="userState">The unique identifier for the asynchronous operation.</param>
        /// <param name="cacheFilePath">The file path where the DICOM file is cached.</param>
        internal CacheDicomFileCompletedEventArgs(Exception ex, bool cancelled, object userState, string cacheFilePath)
            : base (ex, cancelled, userState)
        {
            // The path is stored even when an error is passed in; the getter decides whether it
            // can be read.
            CacheFilePath = cacheFilePath;
        }

        #endregion


        /// <summary>
        /// Gets or sets a value indicating the filepath for the caches file.
        /// </summary>
        /// <value>Valid filepath.</value>
        public string CacheFilePath
        {
            // Throws when the operation failed or was cancelled, so the path is read only after a
            // successful cache.
            get { RaiseExceptionIfNecessary();
            return _cacheFilePath;
            }
            private set { _cacheFilePath = value; }
        }
    }
}
