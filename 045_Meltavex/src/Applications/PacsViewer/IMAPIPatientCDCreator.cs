namespace Meltavex.Applications.PacsViewer
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using ImapiWrapper;

    /// <summary>
    /// Performs the steps necessary to create a patient cd on windows xp machines.
    /// </summary>
    class IMAPIPatientCDCreator : PatientCDCreator
    {
        #region PrivateData

        /// <summary>
        /// IMAPI master object.
        /// </summary>
        ImapiWrapper.DiscMaster _discMaster;

        /// <summary>
        /// IMAPI object for the current CD.
        /// </summary>
        JolietDiscMaster _jolietDiscMaster;

        /// <summary>
        /// Signaled when the burn has completed.
        /// </summary>
        ManualResetEvent _burnCompletionEvent = new ManualResetEvent(false);

        /// <summary>
        /// Temp directory for holding the image.
        /// </summary>
        string _tempImageDir;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IMAPIPatientCDCreator"/> class.
        /// </summary>
        public IMAPIPatientCDCreator()
        {
        }

        #endregion
        #region NestedTypes

        /// <summary>
        /// Error Code Constant Values for IMAPI exceptions.
        /// Check msdn for full list of constants
        /// http://msdn.microsoft.com/en-us/library/bb774083(VS.85).aspx
        /// </summary>
        public static class ErrorCodes
        {
            /// <summary>
            /// The device is not accessible.
            /// </summary>
            public const uint IMAPI_E_DEVICE_NOTACCESSIBLE = 0x80040212; 
            
            /// <summary>
            /// The device is not present.
            /// </summary>
            public const uint IMAPI_E_DEVICE_NOTPRESENT = 0x80040213; 
            
            /// <summary>
            /// The object has not been initialized.
            /// </summary>
            public const uint IMAPI_E_NOTINITIALIZED = 0x8004020C;

            /// <summary>
            /// An unexpected error occurred.
            /// </summary>
            public const uint IMAPI_E_GENERIC = 0x8004020E;
        }
        #endregion

        #region PublicMethods

        /// <summary>
        /// Initializes the IMAPI disc master and its event handlers.
        /// </summary>
        /// <exception cref="Exception"> if IMAPI cannot be initialized or no recorder is present. </exception>
        public override void Initialize()
        {
            try
            {
                // Calling Initialize again releases the previous objects before creating new ones.
                if (_discMaster != null)
                {
                    Dispose();
                }

                _discMaster = new ImapiWrapper.DiscMaster();
                // All handlers are attached before the Joliet object is taken from this master.
                _discMaster.AddProgress += discMaster_AddProgress;
                _discMaster.BlockProgress += discMaster_BlockProgress;
                _discMaster.BurnComplete += discMaster_BurnComplete;
                _discMaster.ClosingDisc += discMaster_ClosingDisc;
                _discMaster.EraseComplete += discMaster_EraseComplete;
                _discMaster.PnPActivity += discMaster_PnPActivity;
                _discMaster.PreparingBurn += discMaster_PreparingBurn;
                _discMaster.QueryCancel += discMaster_QueryCancel;
                _discMaster.TrackProgress += discMaster_TrackProgress;

                // The Joliet object supplies both the disc size in CheckForDisc and the content in
                // BurnCD.
                _jolietDiscMaster = _discMaster.JolietDiscMaster();
            }
            catch (Exception e)
            {
                // Any setup failure is reported with the unsupported message, and the cause is
                // kept as the inner exception.
                Dispose();
                throw new Exception(Strings.XPPatientCDCreator0004, e);
            }

            // A machine without recorders is treated like one without IMAPI.
            if (_discMaster.DiscRecorders.Count < 1)
            {
                Dispose();
                throw new Exception(Strings.XPPatientCDCreator0004);
            }
        }

        /// <summary>
        /// Helper method called in during construction.
        /// Creates and prepares a directory for creating the local image.
        /// </summary>
        protected override void CreateTempDirectory()
        {
            // Delete the old template directory if it exists
            _tempImageDir = Path.Combine(_stagingDir, "ImageTemp");
            if (Directory.Exists(_tempImageDir))
            {
                foreach (string fileName in Directory.GetFiles(_tempImageDir, "*", SearchOption.AllDirectories))
                {
                    File.SetAttributes(fileName, FileAttributes.Normal);
                }

                Directory.Delete(_tempImageDir, true);
            }

            Directory.CreateDirectory(_tempImageDir);
        }

        /// <summary>
        /// Wait until a blank disc is inserted and calculates the maximum number
        /// of bytes that will be that will be needed to store DICOM data.
        /// </summary>
        /// <exception cref="IMAPIException"> if an IMAPI failure occurs. </exception>
        /// <exception cref="Exception"> if no blank disc is inserted in time. </exception>
        protected override void CheckForDisc()
        {
            int retry = 0;

            UpdateStatusText(Strings.R_PatientCDCreator0021);

            while (++retry < 30)
            {
                // The first five passes repeat the waiting message. Later passes show the
                // countdown instead.
                if (retry <= 5)
                {
                    UpdateStatusText(Strings.R_PatientCDCreator0021);
                }

                // Every recorder is checked on each pass. The first acceptable one becomes the
                // active recorder.
                foreach (DiscRecorder disc in _discMaster.DiscRecorders)
                {
                    try
                    {
                        // Exclusive access is held only while the media details are read.
                        disc.OpenExclusive();
                        ImapiWrapper.MediaDetails media = disc.GetMediaDetails();
                        disc.CloseExclusive();

                        // A disc must be present, have free blocks, have exactly one session and
                        // be writable.
                        if (media.MediaPresent 
                            && media.FreeBlocks > 0 
                            && media.Sessions == 1 
                            && (media.MediaFlags & ImapiWrapper.MediaFlags.Writable) == ImapiWrapper.MediaFlags.Writable)
                        {
                            _discMaster.DiscRecorders.ActiveDiscRecorder = disc;
                            UpdateStatusText(Strings.R_PatientCDCreator0024);

                            // Both factors are cast to long before multiplying. For example,
                            // 300,000 blocks of 2048 bytes give 614,400,000 bytes.
                            _mediaSize = (long)_jolietDiscMaster.TotalDataBlocks * (long)_jolietDiscMaster.DataBlockSize;
                            return;
                        }
                        else
                        {
                            if (retry > 5)
                            {
                                UpdateStatusText(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.PatientCDCreator_NoBlankDisc, 30 - retry));
                            }
                        }
                    }
                    catch (COMException e)
                    {
                        // This close is best effort and its errors are ignored, so the original
                        // COM error is the one reported.
                        try
                        {
                            disc.CloseExclusive();
                        }
                        catch (Exception)
                        {
                        }

                        // After any IMAPI failure, Initialize must run again before another
                        // attempt.
                        Dispose();
                        throw new IMAPIException(e.GetBaseException() as COMException);
                    }
                }

                // Each pass waits one second. A cancel returns without setting _mediaSize.
                if (_cancelEvent.WaitOne(1000, false))
                {
                    return;
                }
            }

            throw new Exception(Strings.XPPatientCDCreator0002);
        }

        /// <summary>
        /// Placeholder method to satisfy base class.
        /// </summary>
        /// <param name="fileOnHD">file on the hard drive to add.</param>
        /// <param name="fileOnCD">name of file on cd once burned.</param>
        /// <param name="isImageFile">true if this is an image file.</param>
        protected override void AddFile(string fileOnHD, string fileOnCD, bool isImageFile)
        {
        }

        /// <summary>
        /// Placeholder method to satisfy base class.
        /// Check for any external dependencies.
        /// </summary>
        protected override void CheckDependencies()
        {
        }

        /// <summary>
        /// Burns the data to a cd.
        /// </summary>
        protected override void BurnCD()
        {
            try
            {
                // The completion handler signals the event that the wait below depends on.
                _discMaster.BurnComplete += OnIMAPIBurnComplete;
                // Clears content left from an earlier burn before the staging folder is added
                // again.
                _discMaster.ClearFormatContent();

                AddDirectory(_stagingDir, true);
               
                _jolietDiscMaster.AddData(true);

                _discMaster.RecordDisc(false, true);

                // Blocks until the burn completes or the user cancels. There is no timeout.
                WaitHandle.WaitAny(new WaitHandle[] { _burnCompletionEvent, _cancelEvent });
            }
            catch (COMException e)
            {
                Dispose();
                throw new IMAPIException(e.GetBaseException() as COMException);
            }
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// IMAPI BurnComplete event handler.
        /// </summary>
        /// <param name="sender">event source.</param>
        /// <param name="args">event arguments.</param>
        private void OnIMAPIBurnComplete(object sender, CompletionStatusEventArgs args)
        {
            _burnCompletionEvent.Set();
        }
        #endregion

        /// <summary>
        /// Adds the contents of a directory to the root storage of the disc.
        /// </summary>
        /// <param name="path">The directory to add.</param>
        /// <param name="recurse">If true, the subdirectories are added as well.</param>
        public void AddDirectory(string path, bool recurse)
        {
            ImapiWrapper.JolietDiscMasterStorage rootStorage = _jolietDiscMaster.RootStorage;
            AddFilesToStorage(rootStorage, path, recurse);
        }

        /// <summary>
        /// The staging folder's structure is mirrored recursively. Each file is added by its full
        /// path under its bare name.
        /// </summary>
        private void AddFilesToStorage(ImapiWrapper.JolietDiscMasterStorage storage, string startPath, bool recurse)
        {
            if (recurse)
            {
                foreach (string directory in Directory.GetDirectories(startPath))
                {
                    ImapiWrapper.JolietDiscMasterStorage subFolder = storage.CreateSubFolder(Path.GetFileName(directory));
                    AddFilesToStorage(subFolder, directory, recurse);
                }
            }

            foreach (string file in Directory.GetFiles(startPath))
            {
                storage.AddFile(file, Path.GetFileName(file));
            }
        }

        /// <summary>
        /// Resets the burn completion event and releases the IMAPI objects.
        /// This is a last chance opportunity for clean up operations.
        /// </summary>
        protected override void EndCDCreation()
        {
            try
            {
                // Resetting lets the next BurnCD wait for its own completion.
                _burnCompletionEvent.Reset();
            }
            finally
            {
                // The IMAPI objects are released even if the reset throws.
                CleanUpResources();
            }
        }

        #region EventHandlers
        void discMaster_AddProgress(object sender, ProgressEventArgs e)
        {
        }

        void discMaster_BlockProgress(object sender, ProgressEventArgs e)
        {
            // Dividing in double avoids integer truncation. For example, 500 of 2000 blocks shows
            // 25.
            UpdateStatusText(string.Format(Strings.R_IMAPIPatientCDCreator0001, (int)((double)e.Completed / (double)e.Total * 100) ) );
        }

        void discMaster_BurnComplete(object sender, CompletionStatusEventArgs e)
        {
        }

        void discMaster_ClosingDisc(object sender, EstimatedTimeOperationEventArgs e)
        {
            UpdateStatusText(Strings.R_IMAPIPatientCDCreator0002);
        }

        void discMaster_EraseComplete(object sender, CompletionStatusEventArgs e)
        {
        }

        void discMaster_PnPActivity(object sender, EventArgs e)
        {
        }

        void discMaster_PreparingBurn(object sender, EstimatedTimeOperationEventArgs e)
        {
        }

        void discMaster_QueryCancel(object sender, QueryCancelEventArgs e)
        {
        }

        void discMaster_TrackProgress(object sender, ProgressEventArgs e)
        {
        }
        #endregion



        /// <summary>
        /// Release unmanaged objects.
        /// </summary>
        void CleanUpResources()
        {
            if (_jolietDiscMaster != null)
            {
                _jolietDiscMaster.Dispose();
                _jolietDiscMaster = null;
            }

            if (_discMaster != null)
            {
                _discMaster.Dispose();
                _discMaster = null;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to
        /// release only unmanaged resources.
        /// </param> 
        protected override void Dispose(bool disposing)
        {
            // The wrapper objects are released only when called with disposing set to true.
            if(disposing)
            {
                CleanUpResources();
            }
        }
    }
}
