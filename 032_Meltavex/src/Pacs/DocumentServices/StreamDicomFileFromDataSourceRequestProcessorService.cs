/*
 * Streams a DICOM file from a datasource in two phases: first the headers, then the pixel data,
 * fetched frame by frame in numbered chunks. SubmitRequest copies the caller's request into an
 * inner request, records it in a RequestState keyed by the caller's request, and passes it to a
 * shared file processor. When the headers arrive, each frame's chunk count is read from a private
 * element and chunk 1 is requested for every frame at once. Each finished chunk is appended to its
 * frame's pixel-data stream, reported as progress, and followed by the next chunk. Once no chunk
 * is outstanding, the caller's Completed event is raised and the entry is removed. The two child
 * processors are static and shared, and are created when Site is first set, so Site must be set
 * before SubmitRequest. The dictionary and each RequestState are guarded by their own locks.
 */
using Meltavex.Common.DicomData;
using Meltavex.Pacs.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Chunked document service - manages streaming chunked pixel-data from a DICOM datasource. 
    /// </summary>
    public sealed class StreamDicomFileFromDatasourceRequestProcessorService : PacsComponent, IStreamDicomFileFromDatasourceRequestProcessorService
    {
        /// <summary>
        /// Static, so every instance shares it; created by the first non-null Site assignment and
        /// added to that site's container.
        /// </summary>
        private static StreamDicomFilePixelDataChunkProcessorService s_pixelDataChunkRequestProcessorService;
        private static DicomFileFromDatasourceProcessor s_dicomFileRequestProcessorService;
        /// <summary>
        /// Keys are the caller's request objects; the values hold inner copies, so callbacks map
        /// back to keys through the GetRequest searches.
        /// </summary>
        private Dictionary<DicomFileFromDatasourceRequest, RequestState> _documentInformation;
        /// <summary>
        /// Copied into both child processors when they are created and whenever it changes.
        /// </summary>
        private ThreadPriority _servicePriority = ThreadPriority.Normal;

        /// <summary>
        /// Constructor
        /// </summary>
        public StreamDicomFileFromDatasourceRequestProcessorService() : base() { }

        IRequestPrioritizer IRequestProcessorService.RequestPrioritizer
        {
            // Both accessors throw NotSupportedException, so this service has no prioritizer.
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The document service priority.
        /// </summary>
        public ThreadPriority ServicePriority
        {
            get { return _servicePriority; }
            set
            {
                // Only a changed value is pushed on, and it goes to the static children, so it
                // affects every instance that shares them.
                if (value != _servicePriority)
                {
                    _servicePriority = value;

                    if (s_dicomFileRequestProcessorService != null)
                    {
                        s_dicomFileRequestProcessorService.ServicePriority = _servicePriority;
                    }

                    if (s_pixelDataChunkRequestProcessorService != null)
                    {
                        s_pixelDataChunkRequestProcessorService.ServicePriority = _servicePriority;
                    }
                }
            }
        }

        /// <summary>
        /// Container was set on the server
        /// </summary>
        public override ISite Site
        {
            get
            {
                return base.Site;
            }
            set
            {
                // Assigns first, then tests the result; assigning null leaves the child processors
                // untouched.
                if ((base.Site = value) != null)
                {
                    if (s_dicomFileRequestProcessorService == null)
                    {
                        // The child takes this instance's tracing, timing and priority at
                        // creation; later instances reuse it as it is.
                        s_dicomFileRequestProcessorService = new DicomFileFromDatasourceProcessor { IsTracingEnabled = IsTracingEnabled, IsTimingEnabled = IsTimingEnabled, ServicePriority = ServicePriority };
                        base.Site.Container.Add(s_dicomFileRequestProcessorService);
                    }

                    if (s_pixelDataChunkRequestProcessorService == null)
                    {
                        s_pixelDataChunkRequestProcessorService = new StreamDicomFilePixelDataChunkProcessorService { IsTracingEnabled = IsTracingEnabled, IsTimingEnabled = IsTimingEnabled, ServicePriority = ServicePriority };
                        base.Site.Container.Add(s_pixelDataChunkRequestProcessorService);
                    }
                }
            }
        }

        private Dictionary<DicomFileFromDatasourceRequest, RequestState> DocumentInformation
        {
            get
            {
                // Created on first access and reused afterwards.
                if (_documentInformation == null)
                {
                    _documentInformation = new Dictionary<DicomFileFromDatasourceRequest, RequestState>();
                }
                return _documentInformation;
            }
        }

        /// <summary>
        /// Submit new document request.
        /// This function will obtain the DICOM headers intelligently by:
        ///     1)  Requesting the headers without pixel-data 
        ///     2)  Once the headers have been returned by the datasource requesting the pixel-data information from the headers
        ///     3)  By requesting the pixel-data information in a series of chunked requests that doesn't overwhelm the server.
        /// </summary>
        /// <param name="request">DICOM file request</param>
        public void SubmitRequest(DicomFileFromDatasourceRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            Trace("SubmitRequest", string.Format("Submitting request: {0}.", request.ToString()));

            lock (this.DocumentInformation)
            {
                // Indexer assignment, so resubmitting the same request object replaces its earlier
                // state. The inner copy is what the child processor sees.
                this.DocumentInformation[request] = new RequestState() 
                { 
                    Request = new DicomFileFromDatasourceRequest() 
                    {
                        Cached = request.Cached,
                        CacheDatasource = request.CacheDatasource,
                        CurrentFileVersion = request.CurrentFileVersion,
                        Datasource = request.Datasource,
                        InstanceNumber = request.InstanceNumber,
                        SOPInstanceUID = request.SOPInstanceUID,
                        Modality = request.Modality,
                        PatientGroup = request.PatientGroup,
                        PatientID = request.PatientID,
                        SeriesInstanceUID = request.SeriesInstanceUID,
                        StudyInstanceUID = request.StudyInstanceUID
                    }
                }; 

                // Only the inner copy's Completed is hooked; the caller's request is completed
                // later through InvokeCompleted.
                this.DocumentInformation[request].Request.Completed += new AsyncCompletedEventHandler(HandleDicomFileRequestCompletedCallback);
            }

            // Submitted outside the lock. The static file processor is null until Site has been
            // set.
            s_dicomFileRequestProcessorService.SubmitRequest(this.DocumentInformation[request].Request);

            Trace("SubmitRequest", string.Format("Request submitted: {0}.", request.ToString()));
        }

        void IRequestProcessorService.SubmitRequest(IRequest request)
        {
            // The as-cast turns any other request type into null, which SubmitRequest rejects with
            // ArgumentNullException.
            SubmitRequest(request as DicomFileFromDatasourceRequest);
        }

        /// <summary>
        /// Cancel request
        /// </summary>
        /// <param name="request"></param>
        public void CancelRequest(DicomFileFromDatasourceRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            Trace("CancelRequest", string.Format("Cancelling request: {0}", request.ToString()));

            // References are gathered under the locks and the child cancellations are issued after
            // the locks are released.
            RequestState info = null;
            DicomFileFromDatasourceRequest fileRequest = null;
            List<StreamDicomFilePixelDataChunkRequest> chunkRequests = null;
            lock (DocumentInformation)
            {
                // An unknown request leaves info null, so nothing else happens apart from the
                // trace.
                if (DocumentInformation.ContainsKey(request))
                {
                    info = DocumentInformation[request];
                }
            }
            if (info != null)
            {
                lock (info)
                {
                    Trace("CancelRequest", string.Format("Request successfully cancelled: {0}", request.ToString()));
                    // Non-null only while the header fetch is outstanding, because the header
                    // callback clears info.Request.
                    fileRequest = info.Request;
                    if (info.Chunks != null)
                    {
                        chunkRequests = new List<StreamDicomFilePixelDataChunkRequest>();
                        foreach (PixelDataChunkState chunkRequestInfo in info.Chunks)
                        {
                            // Only frames with a chunk in flight hold a Request; finished frames
                            // have it cleared.
                            if (chunkRequestInfo.Request != null)
                            {
                                chunkRequests.Add(chunkRequestInfo.Request);
                            }
                        }
                    }
                    // Both completion callbacks check this flag and finish the caller's request as
                    // cancelled.
                    info.IsCancelled = true;
                }
            }
            // If we've got a file request in flight, abort it.
            if (fileRequest != null)
            {
                s_dicomFileRequestProcessorService.CancelRequest(fileRequest);
            }
            // If we've got pixel-data chunks in flight abort them
            if (chunkRequests != null)
            {
                foreach (StreamDicomFilePixelDataChunkRequest chunkRequest in chunkRequests)
                {
                    s_pixelDataChunkRequestProcessorService.CancelRequest(chunkRequest);
                }
            }
        }

        void IRequestProcessorService.CancelRequest(IRequest request)
        {
            // Same as-cast behaviour as the submit overload.
            CancelRequest(request as DicomFileFromDatasourceRequest);
        }

        /// <summary>
        /// Cancel all requests
        /// </summary>
        public void CancelAllRequests()
        {
            // ToList snapshots the keys, so entries removed by completion callbacks during the
            // loop do not break the enumeration.
            foreach (DicomFileFromDatasourceRequest doc in DocumentInformation.Keys.ToList())
            {
                CancelRequest(doc);
            }
        }

        /// <summary>
        /// Runs when the header fetch finishes and either finishes the caller's request or starts
        /// chunk retrieval.
        /// </summary>
        private void HandleDicomFileRequestCompletedCallback(object sender, AsyncCompletedEventArgs e)
        {
            DicomFileFromDatasourceRequest fileRequest = sender as DicomFileFromDatasourceRequest;
            // Unhooked first, so the inner request triggers this handler only once.
            fileRequest.Completed -= new AsyncCompletedEventHandler(HandleDicomFileRequestCompletedCallback);
            DicomFileFromDatasourceRequest request = null;
            RequestState info = null;
            bool handleResponse = false;
            bool failRequest = false;
            bool requestNextPixelDataChunk = false;
            lock (DocumentInformation)
            {
                // Maps the inner copy back to the caller's key by reference comparison.
                request = GetRequest(fileRequest);
                info = DocumentInformation[request];
            }
            lock (info)
            {
                // A local cancel, an error or a cancelled fetch all end the document.
                if (info.IsCancelled || e.Error != null || e.Cancelled)
                {
                    failRequest = true;
                }
                else
                {
                    DicomFileFromDatasourceCompletedEventArgs completeArg = e as DicomFileFromDatasourceCompletedEventArgs;
                    handleResponse = true;
                    // The headers-only file becomes the document that chunks are appended to and
                    // that progress events carry.
                    info.DicomFile = completeArg.DicomFile;
                    if (HaveDICOMHeaders(info.DicomFile))
                    {
                        requestNextPixelDataChunk = true;
                        // Builds one chunk state per frame; this must follow HaveDICOMHeaders.
                        SetPixelDataChunkFrames(info);
                    }
                }
                // Cleared so CancelRequest no longer cancels the finished file request.
                info.Request = null;
            }
            if (handleResponse)
            {
                // The first progress event reports 0 percent and carries the headers-only file.
                request.InvokeProgressChanged(new StreamDicomFileFromDatasourceProgressChangedEventArgs(0, e.UserState, info.DicomFile,0,0,0));
            }
            if (failRequest)
            {
                // Despite its name, FailDocumentRequest is the one path that raises Completed and
                // releases the entry, on failure and on success.
                FailDocumentRequest(request, e.Error, info.IsCancelled, e.UserState);
            }
            else
            {
                bool isDone = false;
                lock (info)
                {
                    if (info.IsCancelled)
                    {
                        isDone = true;
                    }
                    else if (requestNextPixelDataChunk)
                    {
                        // Every frame starts in parallel: each Current goes from 0 to 1 and chunk
                        // 1 is requested.
                        foreach (PixelDataChunkState pixelDataInfo in info.Chunks)
                        {
                            RequestNextPixelDataChunk(request, pixelDataInfo);
                        }
                    }
                    else
                    {
                        // Headers without chunk counts mean the file is complete as received, so
                        // the request finishes with no error.
                        isDone = true;
                    }
                }
                if (isDone)
                {
                    FailDocumentRequest(request, e.Error, info.IsCancelled, e.UserState);
                }
            }
        }

        /// <summary>
        /// Runs when one chunk finishes; it appends the data, requests the next chunk for that
        /// frame, and finishes the document once nothing is outstanding.
        /// </summary>
        private void HandleChunkRequestCompletedCallback(object sender, AsyncCompletedEventArgs e)
        {
            StreamDicomFilePixelDataChunkRequest chunkRequest = sender as StreamDicomFilePixelDataChunkRequest;
            chunkRequest.Completed -= new AsyncCompletedEventHandler(HandleChunkRequestCompletedCallback);
            DicomFileFromDatasourceRequest request = null;
            RequestState documentInfo = null;
            PixelDataChunkState pixelDataInfo = null;
            bool failRequest = false;
            bool dispatchUpdate = false;
            lock (DocumentInformation)
            {
                request = GetRequest(chunkRequest);
                documentInfo = DocumentInformation[request];
            }
            lock (documentInfo)
            {
                // Finds the frame whose in-flight request is this chunk and clears it, marking
                // that frame as having nothing outstanding.
                foreach (PixelDataChunkState info in documentInfo.Chunks)
                {
                    if (info.Request == chunkRequest)
                    {
                        pixelDataInfo = info;
                        pixelDataInfo.Request = null;
                        break;
                    }
                }

                if (documentInfo.IsCancelled || e.Error != null || e.Cancelled)
                {
                    failRequest = true;
                }
                else
                {
                    StreamDicomFilePixelDataChunkCompletedEventArgs completedArg = e as StreamDicomFilePixelDataChunkCompletedEventArgs;
                    // Assignment inside the condition; an update is sent only if a matching frame
                    // state was found.
                    if (dispatchUpdate = (pixelDataInfo != null))
                    {
                        AppendPixelDataChunkToDicomHeader(documentInfo.DicomFile, pixelDataInfo.Index, completedArg.PixelData);
                    }
                }
            }
            if (dispatchUpdate)
            {
                // Percent is Current / Total * 100 in double, truncated to int; e.g. chunk 2 of 4
                // gives 50.
                request.InvokeProgressChanged(new StreamDicomFileFromDatasourceProgressChangedEventArgs((int)(((double)(pixelDataInfo.Current) / (double)(pixelDataInfo.Total))*100), e.UserState, documentInfo.DicomFile, pixelDataInfo.Index, pixelDataInfo.Current, pixelDataInfo.Total));
                lock (documentInfo)
                {
                    if (documentInfo.IsCancelled)
                    {
                        failRequest = true;
                    }
                    else if (!RequestNextPixelDataChunk(request, pixelDataInfo) && IsAboutToCompleteDownload(request))
                    {
                        failRequest = true;
                    }
                }
            }
            if (failRequest)
            {
                lock (documentInfo)
                {
                    // Any frame still holding a request blocks completion, which is left to the
                    // callback that finds nothing outstanding.
                    foreach (PixelDataChunkState info in documentInfo.Chunks)
                    {
                        if (info.Request != null)
                        {
                            failRequest = false;
                            break;
                        }
                    }
                }
                if (failRequest)
                {
                    FailDocumentRequest(request, e.Error, documentInfo.IsCancelled, e.UserState);
                }
            }
        }

        /// <summary>
        /// Register as document processor.
        /// </summary>
        protected override void RegisterServices()
        {
            // Registers this component under the streaming request processor interface.
            RegisterServiceInterface(typeof(IStreamDicomFileFromDatasourceRequestProcessorService));
        }

        /// <summary>
        /// Obtain original request from underlying file request.
        /// </summary>
        /// <param name="request">Underlying file request</param>
        /// <returns>Document request</returns>
        private DicomFileFromDatasourceRequest GetRequest(DicomFileFromDatasourceRequest request)
        {
            DicomFileFromDatasourceRequest origRequest = null;

            lock (DocumentInformation)
            {
                // Linear search comparing each state's inner request by reference; returns null
                // when nothing matches.
                foreach (DicomFileFromDatasourceRequest key in DocumentInformation.Keys)
                {
                    if (DocumentInformation[key].Request == request)
                    {
                        origRequest = key;
                        break;
                    }
                }
            }
            return origRequest;
        }

        /// <summary>
        /// Obtain original request from pixel-data chunk
        /// </summary>
        /// <param name="request">Pixel-data chunk request</param>
        /// <returns>Document request</returns>
        private DicomFileFromDatasourceRequest GetRequest(StreamDicomFilePixelDataChunkRequest request)
        {
            DicomFileFromDatasourceRequest origRequest = null;

            lock (DocumentInformation)
            {
                // Searches every frame state of every entry for the chunk request, breaking out of
                // both loops on the first match.
                foreach (DicomFileFromDatasourceRequest key in DocumentInformation.Keys)
                {
                    if (DocumentInformation[key].Chunks != null)
                    {
                        foreach (var item in DocumentInformation[key].Chunks)
                        {
                            if (item.Request == request)
                            {
                                origRequest = key;
                                break;
                            }
                        }
                        if (origRequest != null)
                        {
                            break;
                        }
                    }
                }
            }
            return origRequest;
        }

        /// <summary>
        /// Determine if we've retrieved the dicom headers
        /// </summary>
        /// <param name="file">DICOM File</param>
        /// <returns>True if we have DICOM headers</returns>
        private bool HaveDICOMHeaders(DicomFile file)
        {
            // The chunk counts (NR_NUMBER_OF_EXTRA_CHUNKS) are read before GetListOfFramesToRetrieve
            // removes them from the dataset, so this check has to run first.
            Element element = file.DataSet.Get((VrDictionary.Tags)PrivateDictionary.Tags.NR_NUMBER_OF_EXTRA_CHUNKS);
            // True only when the chunk-count element exists and holds at least one value.
            return element != null && element.VM > 0;
        }

        /// <summary>
        /// Set the frames the pixel-data....
        /// </summary>
        /// <param name="docInfo">Document request</param>
        private void SetPixelDataChunkFrames(RequestState docInfo)
        {
            // One count per frame, in element order. Index is numbered 0, 1, 2 and so on; e.g.
            // counts [4, 2] give frame 0 Total 4 and frame 1 Total 2.
            IEnumerable<uint> readOnlyFrameNumbers = GetListOfFramesToRetrieve(docInfo.DicomFile);
            uint tempFrameCounter = 0;
            docInfo.Chunks = new List<PixelDataChunkState>();

            foreach (uint totalChunks in readOnlyFrameNumbers)
            {
                List<PixelDataChunkState> pixelDataInfo = docInfo.Chunks;
                pixelDataInfo.Add(new PixelDataChunkState() { Index = tempFrameCounter++, Current = 0, Total = totalChunks});
            }
        }

        /// <summary>
        /// Determine the chunk count of each frame we need to retrieve.
        /// </summary>
        /// <param name="file">DICOM File</param>
        /// <returns>Chunk count per frame</returns>
        private IEnumerable<uint> GetListOfFramesToRetrieve(DicomFile file)
        {
            List<uint> frameNumbers = new List<uint>();
            Element element = file.DataSet.Get((VrDictionary.Tags)PrivateDictionary.Tags.NR_NUMBER_OF_EXTRA_CHUNKS);
            if (element != null)
            {
                for (int value = 0; value < element.VM; value++)
                {
                    // Each value is read as a ushort and widened to uint.
                    frameNumbers.Add((uint)(ushort)element.GetValue(value));
                }
                // The element is removed, so it does not appear in the file delivered to the
                // caller.
                file.DataSet.Remove(element.Tag);
            }
            return frameNumbers;
        }

        /// <summary>
        /// Determine if we're nearing the completion of the document.
        /// </summary>
        /// <param name="request">Document request</param>
        /// <returns>True if about to complete.</returns>
        private bool IsAboutToCompleteDownload(DicomFileFromDatasourceRequest request)
        {
            bool pixelDataDone;

            // Starts true, so an entry with no chunk states counts as done.
            pixelDataDone = true;
            lock (DocumentInformation)
            {
                RequestState info = DocumentInformation[request];
                if (info != null && info.Chunks != null && info.Chunks.Count > 0)
                {
                    foreach (PixelDataChunkState i in info.Chunks)
                    {
                        // RequestNextPixelDataChunk moves Current past Total once a frame is
                        // exhausted; e.g. with Total 3, Current becomes 4 after chunk 3, so
                        // Current <= Total means more chunks remain.
                        if (i.Current <= i.Total)
                        {
                            pixelDataDone = false;
                            break;
                        }
                        else if (i.Request != null)
                        {
                            pixelDataDone = false;
                            break;
                        }
                    }
                }
            }
            return pixelDataDone;
        }

        /// <summary>
        /// Append pixel chunk to dicom header.
        /// </summary>
        /// <param name="dicomFile">DICOM file</param>
        /// <param name="frame">Target frame</param>
        /// <param name="pixelData">PixelData</param>
        private void AppendPixelDataChunkToDicomHeader(DicomFile dicomFile, uint frame, byte[] pixelData)
        {
            Element pixelDataElement = dicomFile.DataSet.Get(VrDictionary.Tags.PixelData);
            // Each frame's value in the PixelData element is a Stream; the whole existing stream
            // is read back from position 0.
            System.IO.Stream existingData = (System.IO.Stream)pixelDataElement.GetValue((int)frame);
            byte[] buffer = new byte[existingData.Length];
            existingData.Position = 0;
            existingData.Read(buffer, 0, buffer.Length);
            // Existing bytes followed by the new chunk; e.g. 1000 existing bytes and a 500-byte
            // chunk give 1500 bytes.
            byte[] newData = new byte[buffer.Length + pixelData.Length];
            unsafe
            {
                fixed (byte* ptr = newData)
                {
                    // Copies the old bytes to offset 0 and the chunk right after them, at offset
                    // buffer.Length.
                    System.Runtime.InteropServices.Marshal.Copy(buffer, 0, (IntPtr)ptr, buffer.Length);
                    System.Runtime.InteropServices.Marshal.Copy(pixelData, 0, (IntPtr)(ptr + buffer.Length), pixelData.Length);
                }
            }
            // Replaces the frame's stream with a non-writable MemoryStream whose buffer is
            // publicly visible.
            pixelDataElement.SetValue((int)frame, new System.IO.MemoryStream(newData, 0, newData.Length, false, true));
        }

        /// <summary>
        /// Request another pixel-data chunk
        /// </summary>
        /// <param name="documentRequest">Document request</param>
        /// <param name="pixelDataInfo">Pixel-data chunk info</param>
        private bool RequestNextPixelDataChunk(DicomFileFromDatasourceRequest documentRequest, PixelDataChunkState pixelDataInfo)
        {
            bool requested = false; 
            // Incremented before the check, so chunk numbers start at 1 and an exhausted frame
            // ends with Current = Total + 1.
            pixelDataInfo.Current += 1;
            if (pixelDataInfo.Current <= pixelDataInfo.Total)
            {
                // Assignment inside the condition; a request is made only while the document entry
                // still exists, and the result tells the caller whether one was issued.
                if (requested = this.DocumentInformation.ContainsKey(documentRequest))
                {
                    pixelDataInfo.Request = CreateChunkRequest(documentRequest, pixelDataInfo.Current, pixelDataInfo.Index);
                    // The new request's completion is routed to
                    // HandleChunkRequestCompletedCallback.
                    pixelDataInfo.Request.Completed += new AsyncCompletedEventHandler(HandleChunkRequestCompletedCallback);
                }
                if (requested)
                {
                    Trace("RequestNextPixelDataChunk", string.Format("Requesting next pixel-data chunk: {0}:{1}/{2}.", pixelDataInfo.Request, pixelDataInfo.Current, pixelDataInfo.Total));
                    s_pixelDataChunkRequestProcessorService.SubmitRequest(pixelDataInfo.Request);
                }
            }
            return requested;
        }

        /// <summary>
        /// Create Pixel-data chunk request
        /// </summary>
        /// <param name="docRequest">Document request</param>
        /// <param name="chunk">Current chunk</param>
        /// <param name="frame">Current frame</param>
        /// <returns>Pixel-data chunk request</returns>
        private StreamDicomFilePixelDataChunkRequest CreateChunkRequest(DicomFileFromDatasourceRequest docRequest, uint chunk, uint frame)
        {
            // Copies the document identifiers onto the chunk request; SeriesInstanceUID and
            // StudyInstanceUID map to SeriesUID and StudyUID.
            return new StreamDicomFilePixelDataChunkRequest() 
            { 
                Chunk = chunk, 
                Frame = frame, 
                Datasource = docRequest.Datasource, 
                SOPInstanceUID = docRequest.SOPInstanceUID, 
                InstanceNumber = docRequest.InstanceNumber, 
                Modality = docRequest.Modality, 
                PatientGroup = docRequest.PatientGroup, 
                PatientID = docRequest.PatientID, 
                SeriesUID = docRequest.SeriesInstanceUID, 
                StudyUID = docRequest.StudyInstanceUID 
            };
        }

        /// <summary>
        /// Complete request callback
        /// </summary>
        /// <param name="request">Document request</param>
        /// <param name="error">Document error</param>
        /// <param name="wasCancelled">Was the request cancelled</param>
        /// <param name="userSuppliedState">User supplied state</param>
        private void FailDocumentRequest(DicomFileFromDatasourceRequest request, Exception error, bool wasCancelled, object userSuppliedState)
        {
            try
            {
                // Raises Completed on the caller's request; the finally block releases the entry
                // even if a handler throws.
                request.InvokeCompleted(new AsyncCompletedEventArgs(error, wasCancelled, userSuppliedState));
            }
            finally
            {
                ReleaseRequest(request);
            }
        }

        /// <summary>
        /// Release the document request
        /// </summary>
        /// <param name="request">Document request</param>
        private void ReleaseRequest(DicomFileFromDatasourceRequest request)
        {
            RequestState info = null;
            lock (DocumentInformation)
            {
                // The entry is removed under the dictionary lock, then its references are cleared
                // under the state's own lock.
                info = DocumentInformation[request];
                DocumentInformation.Remove(request);
            }
            lock (info)
            {
                info.DicomFile = null;
                info.Request = null;
                info.Chunks = null;
            }
        }

        /// <summary>
        /// Private document information
        /// </summary>
        private class RequestState
        {
            /// <summary>
            /// Request is the inner header request, null once it completes. Chunks stays null until
            /// headers with chunk counts arrive. Access is guarded by locking the instance.
            /// </summary>
            private DicomFileFromDatasourceRequest _request;
            private List<PixelDataChunkState> _chunks;
            private DicomFile _file;
            private bool _cancelled;

            public DicomFileFromDatasourceRequest Request { get { return _request; } set { _request = value; } }
            public List<PixelDataChunkState> Chunks { get { return _chunks; } set { _chunks = value; } }
            public DicomFile DicomFile { get { return _file; } set { _file = value; } }
            public bool IsCancelled { get { return _cancelled; } set { _cancelled = value; } }
        }

        /// <summary>
        /// Pixel-data information
        /// </summary>
        private class PixelDataChunkState
        {
            /// <summary>
            /// Index is the frame number, Current is the last chunk number requested (1-based),
            /// Total is the frame's chunk count, and the chunk request is the one in flight or
            /// null.
            /// </summary>
            private uint _index;
            private uint _current;
            private uint _total;
            private StreamDicomFilePixelDataChunkRequest _chunkRequest;

            public uint Index { get { return _index; } set { _index = value; } }
            public uint Current { get { return _current; } set { _current = value; } }
            public uint Total { get { return _total; } set { _total = value; } }
            public StreamDicomFilePixelDataChunkRequest Request { get { return _chunkRequest; } set { _chunkRequest = value; } }
        }
    }
}
