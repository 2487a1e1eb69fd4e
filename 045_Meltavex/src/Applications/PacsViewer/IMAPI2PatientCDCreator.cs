using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using IMAPI2.Interop;

using Meltavex.Instrumentation;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Performs the steps necessary to create a patient cd on windows vista machines (and machines upgraded to support image burning.
    /// This class uses the IMAPI2 software program to work with CD/DVD burners.
    /// This class works much more smoothly than IMAPI1.
    /// </summary>
    internal class IMAPI2PatientCDCreator : PatientCDCreator
    {
        #region PrivateData

        /// <summary>
        /// IMAPI2 error code reported while the recorder's media is becoming ready.
        /// </summary>
        private const int E_IMAPI_RECORDER_MEDIA_BECOMING_READY = unchecked((int)0xC0AA0205);

        /// <summary>
        /// IMAPI2 error code reported when there is no media in the recorder.
        /// </summary>
        private const int E_IMAPI_RECORDER_MEDIA_NO_MEDIA = unchecked((int)0xC0AA0202);

        /// <summary>
        /// IMAPI2 master control object.
        /// </summary>
        private MsftDiscMaster2 _discMaster;

        /// <summary>
        /// IMAPI data writer interface object.
        /// </summary>
        private MsftDiscFormat2Data _dataWriter;

        /// <summary>
        /// The IMAPI2 representation of the patient CD.
        /// </summary>
        private MsftFileSystemImage _fileSystemImage;

        /// <summary>
        /// Interface object for erasing a CD/DVD.
        /// </summary>
        private MsftDiscFormat2Erase _discFormatErase;

        /// <summary>
        /// Temp directory for holding the image building artifacts.
        /// </summary>
        private string _tempImageDir;
        #endregion

        #region ConstructorsAndDestructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IMAPI2PatientCDCreator"/> class.
        /// </summary>
        /// <exception cref="InvalidOperationException"> if IMAPI2 is not supported. </exception>
        public IMAPI2PatientCDCreator()
        {
            try
            {
                _discMaster = new MsftDiscMaster2Class();
                _dataWriter = new MsftDiscFormat2DataClass();
                _dataWriter.Update += OnDataWriterUpdate;
                // Creating the image here makes construction fail early when the file system image
                // class cannot be created. It is released at once and rebuilt for each disc in
                // CheckForDisc.
                _fileSystemImage = new MsftFileSystemImageClass();

                // Remove the image, we'll recreate it later during the settting up of the file hierarchy.
                if (Marshal.IsComObject(_fileSystemImage)) Marshal.ReleaseComObject(_fileSystemImage);
                _fileSystemImage = null;

                if (!_discMaster.IsSupportedEnvironment)
                {
                    throw new InvalidOperationException(Strings.XPPatientCDCreator0004);
                }
            }
            catch (Exception)
            {
                // Releases whichever COM objects were created before the failure.
                // CleanUpComObjects skips the null ones, so a partial construction is fine.
                Dispose();
                throw;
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
            CleanUpComObjects();
        }
        #endregion

        #region PublicMethods
        /// <summary>
        /// Initializes the CD creator.
        /// </summary>
        /// <exception cref="InvalidOperationException"> if IMAPI2 is not supported. </exception>
        public override void Initialize()
        {
            try
            {
                // The objects from the constructor are reused. After EndCDCreation has released
                // them, they are recreated here. The file system image is not created here;
                // CheckForDisc creates it.
                if (_discMaster == null)
                {
                    _discMaster = new MsftDiscMaster2Class();
                }

                if (_dataWriter == null)
                {
                    _dataWriter = new MsftDiscFormat2DataClass();
                    _dataWriter.Update += OnDataWriterUpdate;
                }

                if (!_discMaster.IsSupportedEnvironment)
                {
                    throw new InvalidOperationException(Strings.XPPatientCDCreator0004);
                }

                // The first recorder that supports data writing is kept. The client name is set
                // only when a recorder is chosen.
                if (_dataWriter.Recorder == null)
                {
                    foreach (string uniqueRecorderId in _discMaster)
                    {
                        MsftDiscRecorder2 discRecorder = new MsftDiscRecorder2Class();
                        discRecorder.InitializeDiscRecorder(uniqueRecorderId);
                        if (_dataWriter.IsRecorderSupported(discRecorder))
                        {
                            _dataWriter.Recorder = discRecorder;
                            _dataWriter.ClientName = Strings.R_IMAPI2PatientCDCreator0001;
                            break;
                        }
                    }
                }

                // Reached when the machine has no recorder, or none that supports data writing.
                if (_dataWriter.Recorder == null)
                {
                    throw new Exception(Strings.XPPatientCDCreator0004);
                }

                // The erase object must be created after a recorder is chosen, because it shares
                // that recorder and the client name.
                if (_discFormatErase == null)
                {
                    _discFormatErase = new MsftDiscFormat2EraseClass();
                    _discFormatErase.Recorder = _dataWriter.Recorder;
                    _discFormatErase.ClientName = _dataWriter.ClientName;
                    _discFormatErase.Update += OnDiscFormatEraseUpdate;
                }
            }
            catch (COMException e)
            {
                // Only COM failures are reported as IMAPI2 not being installed. Other exceptions,
                // such as the missing-recorder one above, pass through unchanged.
                throw new Exception(Strings.PatientCDCreator_IMAPI2NotInstalled, e);
            }
        }

        /// <summary>
        /// Helper method called in during construction.
        /// Creates and prepares a temporary directory.
        /// </summary>
        protected override void CreateTempDirectory()
        {
            // Delete the old template directory if it exists
            _tempImageDir = Path.Combine(_stagingDir, "ImageTemp");
            if (Directory.Exists(_tempImageDir))
            {
                // Read-only attributes are cleared first because a recursive Directory.Delete
                // fails on read-only files.
                foreach (string fileName in Directory.GetFiles(_tempImageDir, "*", SearchOption.AllDirectories))
                {
                    File.SetAttributes(fileName, FileAttributes.Normal);
                }

                Directory.Delete(_tempImageDir, true);
            }

            Directory.CreateDirectory(_tempImageDir);
        }

        /// <summary>
        /// Waits until a blank disc is inserted.
        /// When a blank disc is loaded, calculates an estimate for the maximum number of bytes that will be required
        /// to store the DICOM data.
        /// </summary>
        protected override void CheckForDisc()
        {
            int retry = 0;

            UpdateStatusText(Strings.R_PatientCDCreator0021);

            // This allows at most 29 attempts, with retry running from 1 to 29. The no-disc
            // countdown therefore shows 29 down to 1.
            while (++retry < 30)
            {
                try
                {
                    IMAPI_MEDIA_PHYSICAL_TYPE mediaType = _dataWriter.CurrentPhysicalMediaType;

                    // OperationCanceledException is not a COMException, so unsupported media
                    // leaves the loop at once instead of being retried.
                    if (!_dataWriter.IsCurrentMediaSupported(_dataWriter.Recorder))
                    {
                        throw new OperationCanceledException(Strings.PatientCDUnsupportedMedia);
                    }

                    // Many non-empty discs may be considered heuristically blank (ie, will be written as if they were empty).
                    if (!_dataWriter.MediaHeuristicallyBlank && IsCurrentMediaErasable(mediaType))
                    {
                        // FormatDisc blocks until the erase finishes. If the user answers No, the
                        // check below rejects the disc.
                        if (MessageBox.Show(Strings.PatientCDPromptForFormatText, Strings.PatientCDPromptForFormatCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                        {
                            FormatDisc();
                        }
                    }

                    // The blank state is read again here, so the check sees the result of the
                    // erase, or the lack of one.
                    if (!_dataWriter.MediaHeuristicallyBlank)
                    {
                        throw new OperationCanceledException(Strings.PatientCDIMAPI2NotEmptyMedia);
                    }

                    // The image is created only once per Initialize cycle. Its defaults are
                    // reapplied for the current media type on every pass.
                    if (_fileSystemImage == null)
                    {
                        _fileSystemImage = new MsftFileSystemImageClass();
                        _fileSystemImage.Update += OnFileSystemImageUpdate;
                    }

                    _fileSystemImage.ChooseImageDefaultsForMediaType(mediaType);

                    IMAPI_FORMAT2_DATA_MEDIA_STATE mediaStatus = _dataWriter.CurrentMediaStatus;

                    // Check if there are any free blocks (space) on the disc.  Otherwise increment retry count and wait    for new disc to be loaded.
                    if (_fileSystemImage.FreeMediaBlocks > 0)
                    {
                        // The disc is accepted when it is blank or appendable, but never when it
                        // is finalized.
                        if ((mediaStatus & IMAPI_FORMAT2_DATA_MEDIA_STATE.APPENDABLE) ==
                            IMAPI_FORMAT2_DATA_MEDIA_STATE.APPENDABLE ||
                            (mediaStatus & IMAPI_FORMAT2_DATA_MEDIA_STATE.BLANK) == IMAPI_FORMAT2_DATA_MEDIA_STATE.BLANK)
                        {
                            if ((mediaStatus & IMAPI_FORMAT2_DATA_MEDIA_STATE.FINALIZED) != IMAPI_FORMAT2_DATA_MEDIA_STATE.FINALIZED)
                            {
                                UpdateStatusText(Strings.R_PatientCDCreator0024);
                                // Free space in bytes, at 2048 bytes per block. For example,
                                // 300,000 free blocks give 614,400,000 bytes.
                                _mediaSize = 2048 * _fileSystemImage.FreeMediaBlocks;
                                return;
                            }
                        }
                    }
                }
                catch (COMException e)
                {
                    // Cancellation is checked before the error is classified, so a cancel returns
                    // without setting _mediaSize. The one-second wait also spaces out the COM
                    // retries.
                    if (_cancelEvent.WaitOne(1000, false))
                    {
                        return;
                    }

                    // The drive is still spinning up, so the loop tries again instead of failing.
                    if (e.ErrorCode == E_IMAPI_RECORDER_MEDIA_BECOMING_READY)
                    {
                        UpdateStatusText(Strings.PatientCDCreator_DriveNotReadyYet);
                    }
                    else if (e.ErrorCode == E_IMAPI_RECORDER_MEDIA_NO_MEDIA)
                    {
                        UpdateStatusText(string.Format(CultureInfo.CurrentCulture, Strings.PatientCDCreator_NoBlankDisc, 30 - retry));
                    }
                    else
                    {
                        // Any COM error other than "becoming ready" and "no media" ends the wait
                        // at once, with an IMAPI2Exception that carries the original HRESULT.
                        throw new IMAPI2Exception(e.GetBaseException() as COMException);
                    }
                }
            }

            throw new Exception(Strings.XPPatientCDCreator0002);
        }

        /// <summary>
        /// Returns true if the media is erasable.
        /// </summary>
        /// <param name="mediaType">The type of media.</param>
        /// <returns>True if the media is erasable.</returns>
        private bool IsCurrentMediaErasable(IMAPI_MEDIA_PHYSICAL_TYPE mediaType)
        {
            // Returns false when Initialize has not created the erase object.
            if (_discFormatErase != null && _discFormatErase.IsCurrentMediaSupported(_dataWriter.Recorder))
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Formats the disc so it may be written to.
        /// </summary>
        private void FormatDisc()
        {
            try
            {
                // Exclusive access is held only for the erase, so the data writer can acquire it
                // again later.
                _discFormatErase.Recorder.AcquireExclusiveAccess(true, _dataWriter.ClientName);

                // Quick erase of the media
                _discFormatErase.FullErase = false;
                _discFormatErase.EraseMedia();

                _discFormatErase.Recorder.ReleaseExclusiveAccess();

                // Cycling the tray makes the drive reload the erased disc before CheckForDisc
                // reads its blank state again.
                _discFormatErase.Recorder.EjectMedia();
                _discFormatErase.Recorder.CloseTray();
            }
            catch (COMException e)
            {
                // Exclusive access is released on failure so the recorder is not left locked for
                // later attempts.
                if (_discFormatErase != null && _discFormatErase.Recorder != null)
                {
                    _discFormatErase.Recorder.ReleaseExclusiveAccess();
                }

                throw new IMAPI2Exception(e.GetBaseException() as COMException);
            }
        }

        /// <summary>
        /// This function is here to satify the base class.  Since IMAPI2 deals with an inmemory disc image
        /// instead of a a directory location, files are added to the image when burning.
        /// </summary>
        /// <param name="fileOnHD">file on the hard drive to add.</param>
        /// <param name="fileOnCD">name of file on cd once burned.</param>
        /// <param name="isImageFile">true if this is an image file.</param>
        protected override void AddFile(string fileOnHD, string fileOnCD, bool isImageFile)
        {
        }

        /// <summary>
        /// This function is here to satify the base class for some sanity checks before burning the cd.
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
                // Exclusive access is held for the whole write and released on both the success
                // and the failure path.
                _dataWriter.Recorder.AcquireExclusiveAccess(true, _dataWriter.ClientName);
                // The disc is closed after this session, so it cannot be appended to later.
                // CheckForDisc rejects finalized discs in the same way.
                _dataWriter.ForceMediaToBeClosed = true;

                ((IBurnVerification)_dataWriter).BurnVerificationLevel = IMAPI_BURN_VERIFICATION_LEVEL.IMAPI_BURN_VERIFICATION_NONE;
                // Files are added to the image here, which is why AddFile does nothing.
                AddDirectory(_stagingDir, true);

                // This requires CheckForDisc to have created _fileSystemImage first.
                System.Runtime.InteropServices.ComTypes.IStream dataStream = _fileSystemImage.CreateResultImage().ImageStream;

                _dataWriter.Write(dataStream);

                _dataWriter.Recorder.ReleaseExclusiveAccess();
                _dataWriter.Recorder.EjectMedia();
            }
            catch (Exception e)
            {
                if (_dataWriter != null && _dataWriter.Recorder != null)
                {
                    _dataWriter.Recorder.ReleaseExclusiveAccess();
                }

                // COM errors are translated into localized messages; other exceptions are rethrown
                // with their stack intact.
                if (e is COMException)
                {
                    throw new IMAPI2Exception(e.GetBaseException() as COMException);
                }

                throw;
            }
        }

        /// <summary>
        /// Adds the contents of a directory to the root of the disc image.
        /// </summary>
        /// <param name="path">The directory to add.</param>
        /// <param name="recurse">If true, the subdirectories are added as well.</param>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)", Justification = "StatusTextUpdate does not require params in PatientCDCreator")]
        [SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "CalbeTro.Applications.StudyBrowserView.IMAPIPatientCDCreator.UpdateStatusText(System.String)", Justification = "This method calls a function in PatientCDCreator that builds a string from a localized source using String.Format")]
        public void AddDirectory(string path, bool recurse)
        {
            try
            {
                if (recurse)
                {
                    // AddTree is called with recurse as its second argument. With recurse true,
                    // each subdirectory appears as a folder at the disc root. The staging folder's
                    // own name never appears on the disc.
                    foreach (string directory in Directory.GetDirectories(path))
                    {
                        _fileSystemImage.Root.AddTree(directory, recurse);
                    }
                }

                foreach (string file in Directory.GetFiles(path))
                {
                    // Each file stays open through its stream after this returns. EndCDCreation
                    // hands the image root to ReleaseFileLocks.
                    _fileSystemImage.Root.AddFile(Path.GetFileName(file), AStream.ToIStream(File.OpenRead(file)));
                }
            }
            catch (Exception e)
            {
                if (e is COMException)
                {
                    throw new IMAPI2Exception(e.GetBaseException() as COMException);
                }

                throw;
            }
        }

        /// <summary>
        /// This function is here to satisfy the base class.  This is the last chance for clean up
        /// operations.
        /// </summary>
        protected override void EndCDCreation()
        {
            // The image is null when CheckForDisc never reached a usable disc.
            if (_fileSystemImage != null)
            {
                ReleaseFileLocks(_fileSystemImage.Root);
            }

            // After this, Initialize must run again before the creator is reused.
            CleanUpComObjects();
        }

        /// <summary>
        /// Cleans up IMAPI2 com objects.
        /// </summary>
        protected void CleanUpComObjects()
        {
            if (_dataWriter != null)
            {
                // The event is detached before the release, so no further updates arrive on a
                // released object.
                _dataWriter.Update -= OnDataWriterUpdate;

                if (Marshal.IsComObject(_dataWriter)) Marshal.ReleaseComObject(_dataWriter);
                _dataWriter = null;
            }

            if (_fileSystemImage != null)
            {
                if (Marshal.IsComObject(_fileSystemImage)) Marshal.ReleaseComObject(_fileSystemImage);
                _fileSystemImage = null;
            }

            if (_discFormatErase != null)
            {
                if (Marshal.IsComObject(_discFormatErase)) Marshal.ReleaseComObject(_discFormatErase);
                _discFormatErase = null;
            }

            if (_discMaster != null)
            {
                if (Marshal.IsComObject(_discMaster)) Marshal.ReleaseComObject(_discMaster);
                _discMaster = null;
            }
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// IMAP2 event handler for the format erasing progress.
        /// </summary>
        /// <param name="sender">The IDiscFormat2Erase object firing the event.</param>
        /// <param name="elapsedSeconds">The elapsed number of seconds since the formatting began.</param>
        /// <param name="estimatedTotalSeconds">The estimated total of seconds required to format the media.</param>
        private void OnDiscFormatEraseUpdate(object sender, int elapsedSeconds, int estimatedTotalSeconds)
        {
            try
            {
                IDiscFormat2Erase discFormatErase = (IDiscFormat2Erase)sender;

                // For example, 30 of 120 estimated seconds gives 25 percent, with 90 seconds
                // remaining.
                int percentComplete = (elapsedSeconds * 100) / estimatedTotalSeconds;

                UpdateStatusText(string.Format(CultureInfo.CurrentCulture, Strings.PatientCDFormatUpdate, percentComplete, estimatedTotalSeconds - elapsedSeconds));
            }
            catch (Exception e)
            {
                // Reporting failures are logged and never interrupt the erase.
                Logging.Default.Verbose("Unable to update erase status.", e);
            }
        }

        /// <summary>
        /// Handles invocation of the BurnProgressChanged event.  This event will be invoked on the UI thread.
        /// </summary>
        /// <param name="data">The arguments for the event.</param>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)", Justification = "BurnProgress does not require params")]
        private void OnBurnProgressChanged(object data)
        {
            try
            {
                BurnData progress = (BurnData)data;

                IMAPI_FORMAT2_DATA_WRITE_ACTION writeAction = progress.CurrentAction;
                // Actions not listed here leave the status text unchanged.
                switch (writeAction)
                {
                    case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_VALIDATING_MEDIA:
                        UpdateStatusText(Strings.PatientCDCreator_ValidatingMedia);
                        break;
                    case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_FORMATTING_MEDIA:
                        UpdateStatusText(Strings.PatientCDCreator_FormattingMedia);
                        break;
                    case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_INITIALIZING_HARDWARE:
                        UpdateStatusText(Strings.PatientCDCreator_InitializingHardware);
                        break;
                    case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_CALIBRATING_POWER:
                        UpdateStatusText(Strings.PatientCDCreator_OptimizingLaser);
                        break;
                    case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_WRITING_DATA:
                        long numberOfWriitenSectors = progress.LastWrittenLba - progress.StartLba;
                        if (progress.SectorCount > 0)
                        {
                            // The product is computed in long. For example, StartLba 0,
                            // LastWrittenLba 150,000 and SectorCount 300,000 give 50. A
                            // SectorCount of zero skips the update.
                            int percentageCompleted = (int)(100 * numberOfWriitenSectors / progress.SectorCount);
                            UpdateStatusText(string.Format(CultureInfo.CurrentCulture, Strings.PatientCDCreator_BurnProgress, percentageCompleted));
                        }

                        break;
                    case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_FINALIZATION:
                        UpdateStatusText(Strings.PatientCDCreator_Finalizing);
                        break;
                    case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_COMPLETED:
                        UpdateStatusText(Strings.PatientCDCreator_BurnComplete);
                        break;
                    case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_VERIFYING:
                        UpdateStatusText(Strings.PatientCDCreator_VerifiyingData);
                        break;
                }
            }
            catch (Exception e)
            {
                Logging.Default.Verbose("Unable to update progress", e);
            }
        }

        /// <summary>
        /// Handler for IMAPI2 notification events notifying that files have been added to the recording queue.
        /// </summary>
        /// <param name="sender">The IFileSystemImage object firing the event.</param>
        /// <param name="currentFile">The currentFile currently being added.</param>
        /// <param name="copiedSectors">The number of sectors copied.</param>
        /// <param name="totalSectors">The total number of sectors that will be copied.</param>
        private void OnFileSystemImageUpdate([In, MarshalAs(UnmanagedType.IDispatch)] object sender,
                                             [In, MarshalAs(UnmanagedType.BStr)] string currentFile,
                                             [In] int copiedSectors,
                                             [In] int totalSectors)
        {
            try
            {
                // Updates without a file name are not reported.
                if (!string.IsNullOrEmpty(currentFile))
                {
                    UpdateStatusText(string.Format(CultureInfo.CurrentCulture, Strings.PatientCDCreator_AddFile, currentFile));
                }
            }
            catch (Exception e)
            {
                Logging.Default.Verbose("Unable to report file system image update", e);
            }
        }

        /// <summary>
        /// Handler for IMAPI2 notification events notifying that files have been added to the image to burn.
        /// </summary>
        /// <param name="sender">The IDiscFormat2Data object firing the event.</param>
        /// <param name="progress">Estimated progress for the burn operation.</param>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)", Justification = "This method calls a function in PatientCDCreator that builds a string from a localized source using String.Format")]
        private void OnDataWriterUpdate([In, MarshalAs(UnmanagedType.IDispatch)] object sender,
                                        [In, MarshalAs(UnmanagedType.IDispatch)] object progress)
        {
            try
            {
                // The event data is copied into a BurnData so the progress switch works on plain
                // values.
                IDiscFormat2DataEventArgs args = (IDiscFormat2DataEventArgs)progress;
                BurnData data = new BurnData
                {
                    Task = BURN_MEDIA_TASK.WRITING,
                    ElapsedTime = args.ElapsedTime,
                    RemainingTime = args.RemainingTime,
                    TotalTime = args.TotalTime,
                    CurrentAction = args.CurrentAction,
                    StartLba = args.StartLba,
                    SectorCount = args.SectorCount,
                    LastReadLba = args.LastReadLba,
                    LastWrittenLba = args.LastWrittenLba,
                    TotalSystemBuffer = args.TotalSystemBuffer,
                    UsedSystemBuffer = args.UsedSystemBuffer,
                    FreeSystemBuffer = args.FreeSystemBuffer
                };

                OnBurnProgressChanged(data);
            }
            catch (Exception e)
            {
                // Failures are only logged, so a reporting error never propagates back into the
                // IMAPI2 write.
                Logging.Default.Verbose("Unable to report data writer update", e);
            }
        }
        #endregion

        #region NestedTypes

        #region BurnData
        /// <summary>
        /// General structure for holding burn information for report back to the UI layer.
        /// </summary>
        protected sealed class BurnData
        {
            /// <summary>
            /// Unique recorder identifier for the burner.
            /// </summary>
            public string UniqueRecorderId;

            /// <summary>
            /// An update status message.
            /// Only applies to state where there is no active burn action.
            /// </summary>
            public string StatusMessage;

            /// <summary>
            /// The task that the burner is processing.
            /// </summary>
            public BURN_MEDIA_TASK Task;

            /// <summary>
            /// The elapsed number of seconds since the format began.
            /// </summary>
            public long ElapsedTime;

            /// <summary>
            /// The remaining number of seconds until formatting is complete.
            /// </summary>
            public long RemainingTime;

            /// <summary>
            /// The total time (in seconds) to format the media.
            /// </summary>
            public long TotalTime;

            // The following elements apply to the package burning step of the burn process.
            /// <summary>
            /// The write action.
            /// Used when <paramref name="Task"/> is WRITING.
            /// </summary>
            public IMAPI_FORMAT2_DATA_WRITE_ACTION CurrentAction;

            /// <summary>
            /// The starting block of the write.
            /// Used when <paramref name="Task"/> is WRITING.
            /// </summary>
            public long StartLba;

            /// <summary>
            /// The number of sectors to write.
            /// Used when <paramref name="Task"/> is WRITING.
            /// </summary>
            public long SectorCount;

            /// <summary>
            /// The last block read.
            /// Used when <paramref name="Task"/> is WRITING.
            /// </summary>
            public long LastReadLba;

            /// <summary>
            /// The last block written.
            /// Used when <paramref name="Task"/> is WRITING.
            /// </summary>
            public long LastWrittenLba;

            /// <summary>
            /// The total number of 2048-byte buffer positions available in the burner.
            /// Used when <paramref name="Task"/> is WRITING.
            /// </summary>
            public long TotalSystemBuffer;

            /// <summary>
            /// The number of 2048-byte buffer positions that are filled with the data to be recorded.
            /// Used when <paramref name="Task"/> is WRITING.
            /// </summary>
            public long UsedSystemBuffer;

            /// <summary>
            /// The number of 2048-byte buffer positions that are available in the target hardware system buffer.
            /// Used when <paramref name="Task"/> is WRITING.
            /// </summary>
            public long FreeSystemBuffer;
        }
        #endregion

        #region IMAPI2Exception
        /// <summary>
        /// The wrapper keeps the original HRESULT as its ErrorCode and replaces only the message.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1064:ExceptionsShouldBePublic", Justification = "Only the application should be building these, not 3rd-party code.")]
        public class IMAPI2Exception : COMException
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="IMAPI2Exception"/> class.
            /// </summary>
            /// <param name="innerException">Exception representing the source of the error.</param>
            public IMAPI2Exception(COMException innerException)
                :
                    base(DeriveImapiErrorMessage(innerException.ErrorCode, innerException.Message), 
                             innerException.ErrorCode)
            {
            }
            
            /// <summary>
            /// Maps an IMAPI2 exception's hresult into a localized error message.
            /// </summary>
            /// <param name="hResult">The result used to generate the error message.</param>
            /// <param name="defaultMessage">Message to use if a better one cannot be derived.</param>
            /// <returns>Returns a localized error message dictated from the hresult or the passed default message</returns>
            private static string DeriveImapiErrorMessage(int hResult, string defaultMessage)
            {
                // The COM message is kept when the HRESULT has no entry in IMAPI2ExceptionCodes.
                string errorMessage = defaultMessage;

                // Skipping facility code, since we already know this type of exception
                if (Enum.IsDefined(typeof(IMAPI2ExceptionCodes), (uint)hResult))
                {
                    // The HRESULT is cast to uint to match the enum. The name of the enum member
                    // is the resource key.
                    errorMessage = IMAPI2ErrorStrings.ResourceManager.GetString(((IMAPI2ExceptionCodes)(uint)hResult).ToString(), CultureInfo.InvariantCulture);
                }

                return errorMessage;
            }
        }
        #endregion

        #region BURN_MEDIA_TASK
        /// <summary>
        /// Enumeration indicating what task the burner is processing.
        /// </summary>
        protected enum BURN_MEDIA_TASK
        {
            /// <summary>
            /// Constant indicating the burner is building the disc image.
            /// </summary>
            FILE_SYSTEM = 0,

            /// <summary>
            /// Constant indicating the burner is burning the disc.
            /// </summary>
            WRITING = 1,
        }
        #endregion
        #endregion
    }
}
