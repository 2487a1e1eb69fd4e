using System;
using System.ComponentModel;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Provides data for the <see cref="DicomFileFromDatasource.Completed"/> event.
    /// </summary>
    public sealed class DicomFileFromDatasourceCompletedEventArgs : AsyncCompletedEventArgs
    {        
        private DicomFile _df;

        /// <summary>
        /// Instantiates a instance of the <see cref="DicomFileFromDatasourceCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="ex">Any error that occurs during the asynchronous operation.</param>
        /// <param name="cancelled"><c>True</c> if the asynchronous operation is cancelled.</param>
        /// <param name="userState">The unique identifier for the asynchronous operation.</param>
        /// <param name="df">The requested DICOM file.</param>
        public DicomFileFromDatasourceCompletedEventArgs(Exception ex, bool cancelled, object userState, DicomFile df): base (ex, cancelled, userState)
        {
            // The file is stored even when an error is passed in; the getter decides whether it
            // can be read.
            DicomFile = df;
        }
        /// <summary>
        /// Gets or sets the DICOM file that was returned from the asynchronous operation.
        /// </summary>
        /// <value>The request Dicom file.</value>
        /// <exception cref="System.Reflection.TargetInvocationException">Thrown if an exception occured during the operation call.</exception>
        public DicomFile DicomFile
        {
            get 
            {
                // Throws when the operation failed or was cancelled, so callers must check Error
                // or Cancelled before reading the file.
                RaiseExceptionIfNecessary();
                return _df;
            }
            private set { _df = value; }
        }
    }
}
