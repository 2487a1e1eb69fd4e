#region Using Directives

using System;
using System.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.ComponentModel;

#endregion

namespace Meltavex.Pacs.DocumentServices
{
    #region StreamDicomFilePixelDataChunk Class

    /// <summary>
    /// The Executable task for streaming a chunk a pixel data from a DicomFile.
    /// </summary>
    public sealed class StreamDicomFilePixelDataChunk : Executable<StreamDicomFilePixelDataChunkParams>, IStreamDicomFilePixelDataChunk
    {
        #region Constructors and Destructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StreamDicomFilePixelDataChunk()
        {
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// This is where the actual streaming of the pixel data chunk happens.
        /// </summary>
        /// <param name="execParams">The parameters for this task.</param>
        protected override void OnExecute(StreamDicomFilePixelDataChunkParams execParams)
        {
            #region Validation

            if (execParams == null)
            {
                throw new ArgumentNullException("execParams");
            }

            #endregion

            this.LoadChunk(execParams);
        }

        /// <summary>
        /// Gets the async completion event args.
        /// </summary>
        /// <param name="ex">An exception if one occurred.  If there was no exception then ex should be null.</param>
        /// <param name="cancelled">Whether or not the task was cancelled.</param>
        /// <param name="userState">The userState.</param>
        /// <returns>The event args.</returns>
        protected override AsyncCompletedEventArgs GetCompletedEventArgs(Exception ex, bool cancelled, StreamDicomFilePixelDataChunkParams userState)
        {
            return new StreamDicomFilePixelDataChunkCompletedEventArgs(ex, cancelled, userState, userState.Result);
        }

        #endregion

        #region Private Methods

        private void LoadChunk(StreamDicomFilePixelDataChunkParams execParams)
        {
            // Frame and chunk are logged so a failed chunk can be matched to its request.
            this.Trace(string.Format("Getting pixel data chunk: '{0}' Frame[{1}] Chunk[{2}].", execParams.ToString(), execParams.Frame, execParams.Chunk));

            // We use the server to stream the chunk.  This works even if we don't know the transfer syntax.
            // Make a request for the chunk
            byte[] pixelDataChunk =
                execParams.Datasource.PatientData.GetImageChunk(new DicomDatasetIdentifier()
                {
                    PatientGroup = execParams.PatientGroup,
                    PatientID = execParams.PatientID,
                    StudyUID = execParams.StudyUID,
                    SeriesModality = execParams.Modality,
                    SeriesUID = execParams.SeriesUID,
                    ImageNum = execParams.InstanceNumber,
                    InstanceUID = execParams.SOPInstanceUID
                }, (int)(execParams.Frame), (int)((byte)execParams.Chunk));
            // A null reply leaves Result unchanged, so the completion event carries whatever
            // Result held before, null if never set.
            if (pixelDataChunk != null)
            {
                execParams.Result = pixelDataChunk;
            }
        }

        #endregion
    }

    #endregion

    #region StreamDicomFilePixelDataChunkCompletedEventArgs

    /// <summary>
    /// Completion args that expose the streamed chunk bytes.
    /// </summary>
    public sealed class StreamDicomFilePixelDataChunkCompletedEventArgs : AsyncCompletedEventArgs
    {
        // the data should be immutable, so we can make it a field and not have to copy the array every time we want to access it.
        private byte[] pixelData;

        public StreamDicomFilePixelDataChunkCompletedEventArgs(Exception ex, bool cancelled, object userState, byte[] pixelData)
            : base(ex, cancelled, userState)
        {
            this.PixelData = pixelData;
        }

        /// <summary>
        /// Reading PixelData rethrows the task's error or cancellation, so callers must check Error
        /// or Cancelled first to avoid an exception.
        /// </summary>
        public byte[] PixelData
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                // The stored array is returned itself; changes made by one reader are seen by
                // every other.
                return this.pixelData;
            }
            private set
            {
                this.pixelData = value;
            }
        }
    }

    #endregion
}
