using System;

namespace Meltavex.Dicom
{
    /// <summary>
    /// A DICOM exchange failed; <see cref="Error"/> tells how.
    /// </summary>
    [Serializable]
    public class DicomException : Exception
    {
        private readonly DicomError _error;

        public DicomException(string message, DicomError error)
            : base(message)
        {
            _error = error;
        }

        /// <summary>
        /// The kind of failure.
        /// </summary>
        public DicomError Error
        {
            get { return _error; }
        }
    }
}
