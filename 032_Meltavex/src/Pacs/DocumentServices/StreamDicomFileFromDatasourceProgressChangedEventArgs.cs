using System.ComponentModel;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Provides data for the <see cref="IStreamDicomFileFromDatasource.ProgressChanged"/> event.
    /// </summary>
    public sealed class StreamDicomFileFromDatasourceProgressChangedEventArgs : ProgressChangedEventArgs
    {
        #region Private Variables

        /// <summary>
        /// All values are fixed at construction and are exposed read-only.
        /// </summary>
        private DicomFile _df;
        private uint _currentChunk;
        private uint _numberOfChunks;
        private uint _frame;

        #endregion Private Variables

        #region Constructors

        /// <summary>
        /// Instantiates a instance of the <see cref="StreamDicomFileFromDatasourceProgressChangedEventArgs"/> class.
        /// </summary>
        /// <param name="progressPercentage">The percentage of the operation that is completed.</param>
        /// <param name="userState">The unique identifier for the asynchronous operation.</param>
        /// <param name="df">The DICOM file being streamed.</param>
        /// <param name="frame">The current frame.</param>
        /// <param name="currentChunk">The current chunk.</param>
        /// <param name="numberOfChunks">The number of chunks.</param>
        public StreamDicomFileFromDatasourceProgressChangedEventArgs(int progressPercentage, object userState, DicomFile df, uint frame, uint currentChunk, uint numberOfChunks)
            : base(progressPercentage, userState)
        {
            // Example: chunk 3 of 10 for frame 0 carries CurrentChunk 3 and NumberOfChunks 10,
            // with the percentage passed separately.
            DicomFile = df;
            Frame = frame;
            CurrentChunk = currentChunk;
            NumberOfChunks = numberOfChunks;
        }
        #endregion Constructors

        #region Public Members

        /// <summary>
        /// Gets the DICOM file being streamed.
        /// </summary>
        public DicomFile DicomFile
        {
            get { return _df; }
            private set { _df = value; }
        }
        /// <summary>
        /// Gets the current frame.
        /// </summary>
        public uint Frame
        {
            get { return _frame; }
            private set { _frame = value; }
        }

        /// <summary>
        /// Gets the current chunk.
        /// </summary>
        public uint CurrentChunk
        {
            get { return _currentChunk; }
            private set { _currentChunk = value; }
        }

        /// <summary>
        /// Gets the number of chunks.
        /// </summary>
        public uint NumberOfChunks
        {
            get { return _numberOfChunks; }
            private set { _numberOfChunks = value; }
        }
        #endregion Public Members
    }
}
