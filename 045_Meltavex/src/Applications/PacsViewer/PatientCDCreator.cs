/*
 * Stages and writes a patient disc (CD/DVD or USB): this abstract base collects DICOM images,
 * offline cache link files, reports, viewer binaries and preferences in a local folder, and passes
 * each staged file to derived-class hooks that write the media. BeginCDBurning runs BurnCD through
 * an asynchronous delegate call. BurnCD resets per-run state, and Work then runs DoCDBurnWork and
 * always runs FinishCDBurnWork afterwards. DoCDBurnWork runs its steps in a fixed order and polls
 * the shared cancel event between them, and it calls the abstract BurnCD only if every step
 * completes. Files added through _AddFile are counted into _stageSize, which is checked against
 * _mediaSize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Runtime;
using System.Text;
using System.Threading;
using System.Windows;

using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Libraries.Dicom;
using Meltavex.Utilities;
using Meltavex.Dicom;
using Meltavex.Instrumentation;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Derived classes supply Initialize plus the abstract hooks (dependency check, temp folder,
    /// disc check, per-file add, burn, end). This class decides what gets staged and in what order
    /// those hooks are called.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance",
        "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", 
        Justification="Offline data has a resource that needs to be released.")]
    public abstract class PatientCDCreator : Model
    {
        /// <summary>
        /// Describes one study to put on the disc, together with the DataSource used to read its
        /// series, datasets, DICOM files and report.
        /// </summary>
        public class StudyToBurn
        {   public DataSource DataSource;
            public PatientStudyInfo StudyRow;
            /// <summary>
            /// When this is null, CopyImagesToStagingArea reads every series of the study from
            /// DataSource.
            /// </summary>
            public List<SeriesStudyInfo> SeriesRows;
            public String PatientID;
            public StudyToBurn(DataSource dataSource, PatientStudyInfo studyRow) {
                DataSource = dataSource;
                StudyRow = studyRow;
            }
            public StudyToBurn() {
            }
        }

        /// <summary>
        /// BeginCDBurning keeps the delegate and its async result in these fields so that
        /// EndCDBurning can wait on the call and end it. EndCDBurning therefore requires an earlier
        /// call to BeginCDBurning.
        /// </summary>
        private delegate void BurnCDDelegate(IEnumerable<StudyToBurn> list);
        private BurnCDDelegate _del = null;
        private IAsyncResult _ar = null;

        /// <summary>
        /// CancelCDBurning sets this event. The work polls it with a zero timeout between steps and
        /// before each dataset. BurnCD resets it at the start of a run and FinishCDBurnWork resets
        /// it at the end.
        /// </summary>
        protected ManualResetEvent _cancelEvent = new ManualResetEvent(false);
        
        /// <summary>
        /// A new instance is created for each run. Every saved image is fed to it, it writes the
        /// cache datasets in GenerateOfflineDatasets, and it is disposed as ClientPatientData when
        /// the run finishes.
        /// </summary>
        private OfflinePatientData _offlineData;
       
        /// <summary>
        /// Starts each run as false. It becomes true once any saved image reports
        /// NonJPEG2000Compressed, and together with the compression level it picks the DICOMDIR
        /// tool.
        /// </summary>
        private bool _jpegImagesExist;
        /// <summary>
        /// A value of 0 makes every image be decompressed before it is saved; any other value is
        /// passed unchanged to DicomFile.Compress.
        /// </summary>
        private int _compressionLevel;

        /// <summary>
        /// Only BeginCDBurning assigns this, from BurnCDDVDParams. A direct call to BurnCD keeps
        /// whatever value the previous run left, which starts as true.
        /// </summary>
        private bool _includeReports = true;
        private long _stageSize = 0;     // Total number of bytes written.
        /// <summary>
        /// A value of 0 turns off the capacity check in _AddFile. This class never assigns it.
        /// </summary>
        protected long _mediaSize = 0;   // Maximum capacity of media.

        /// <summary>
        /// DoCDBurnWork clears these label values, the first study fills them, and they switch to
        /// multi-study or multi-patient placeholders as later studies are processed.
        /// </summary>
        protected   String  _patientID = String.Empty;
        protected   String  _patientName = String.Empty;
        protected   String  _patientDOB = String.Empty;
        protected String _examInfo = String.Empty;
        protected String _examDate = String.Empty;

        /// <summary>
        /// Work root folder, which is either under the local user folder or on the drive root on
        /// older Windows. DoCDBurnWork deletes it through FinishCDBurnWork.
        /// </summary>
        protected string _patientCDDir;
        /// <summary>
        /// The Prep folder under the work root. Every name given to AddFile is a path relative to
        /// this folder.
        /// </summary>
        protected string _stagingDir;
        /// <summary>
        /// DeleteDirectories assigns these three paths (DICOM, Cache and Reports under the staging
        /// folder). They are unset until PrepStagingDir has run.
        /// </summary>
        protected string _dicomDir;
        protected string _novapacsDir;
        protected string _reportDir;
        /// <summary>
        /// Source folder holding the burning software, copied from cdPath at the start of each run.
        /// </summary>
        protected string _exePatientCDDir;

        /// <summary>
        /// Relative subfolders of the staging folder that receive the two viewer copies and their
        /// preferences.
        /// </summary>
        protected readonly string _normalViewerCDPath = "Viewer\\Normal";
        protected readonly string _miniViewerCDPath = "Viewer\\Mini";
        /// <summary>
        /// Resolved lazily by the cdPath getter and cached for the process, because the field is
        /// static.
        /// </summary>
        private static string _cdPath;
        /// <summary>
        /// Defaults to the desktop folder and can be changed through FilePath. Being static, the
        /// value is shared by every instance.
        /// </summary>
        protected static string _filePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

        public PatientCDCreator()
        {
        }

        public int CompressionLevel
        {
            get { return _compressionLevel; }
            set { _compressionLevel = value; }
        }
        // Any class that is going to use PatientCDCreator must call Initialize
        // before BurnCD or any other operations.
        public abstract void Initialize();

        /// <summary>
        /// Runs the whole job synchronously on the calling thread, or on the delegate's worker
        /// thread when BeginCDBurning started it. It resets the cancel flag, the offline data and
        /// the JPEG flag so that nothing carries over from a previous run.
        /// </summary>
        public void BurnCD(IEnumerable<StudyToBurn> list)
        {
            _cancelEvent.Reset();

            _offlineData = new OfflinePatientData();

            _jpegImagesExist = false;

            Work(list);
        }

        public static string cdPath
        {
            get
            {
                // For now we need to adjust this to work on the client.
                if (String.IsNullOrEmpty(_cdPath))
                {
                    // GetEntryAssembly can return null, for example when the process was started
                    // from unmanaged code. In that case the folder of the assembly holding this
                    // class is used. Either way the result is the assembly's folder with "CD"
                    // appended.
                    Assembly mainAssembly = Assembly.GetEntryAssembly();
                    if (mainAssembly != null)
                    {
                        _cdPath = Path.Combine(Path.GetDirectoryName(mainAssembly.Location), "CD");                                      
                    }
                    else
                    {
                        _cdPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),"CD");
                    }
                }

                return _cdPath;
            }
            // An explicit value overrides the default. Assigning null or an empty string makes the
            // next read compute the default again.
            set { _cdPath = value; }
        }

        public static string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        /// <summary>
        /// The include-reports flag is copied before the worker starts, so the run sees it. The
        /// returned handle is signalled when BurnCD finishes, including when it fails or is
        /// cancelled.
        /// </summary>
        public WaitHandle BeginCDBurning(BurnCDDVDParams execParams)
        {

            _includeReports = execParams.IncludeReports;
            _del = new BurnCDDelegate(BurnCD);
            _ar = _del.BeginInvoke(execParams.StudyList, null, null);
            return _ar.AsyncWaitHandle;
        }
        public void CancelCDBurning()
        {
            // Only signals the event. The worker notices it at its next check, skips the remaining
            // steps and the burn hook, and still runs FinishCDBurnWork.
            _cancelEvent.Set();
        }
        public void EndCDBurning()
        {
            // Blocks until the worker finishes. EndInvoke then rethrows any exception the worker
            // raised on this caller's thread.
            _ar.AsyncWaitHandle.WaitOne();
            _del.EndInvoke(_ar);
        }

        private void Work(IEnumerable<StudyToBurn> studies)
        {
            _exePatientCDDir = cdPath;

            try
            {
                DoCDBurnWork(studies);
            }
            finally
            {
                // Runs on success, cancellation and exception alike, so EndCDCreation, disposal of
                // the offline data and deletion of the work folder always happen.
                FinishCDBurnWork();
            }
        }

        private void DoCDBurnWork(IEnumerable<StudyToBurn> studies)
        {
            // Dependencies are checked before any status updates or file work.
            CheckDependencies();

            UpdateStatusText("Retrieving required files");
            // These groups are downloaded before CopyViewerFiles copies files from the application
            // folder, including its DirectX subfolder.
            Meltavex.Pacs.PacsViewer.App.Instance.DownloadClickOnceGroup("DirectX64", false);
            Meltavex.Pacs.PacsViewer.App.Instance.DownloadClickOnceGroup("DirectX", false);
            Meltavex.Pacs.PacsViewer.App.Instance.DownloadClickOnceGroup("64Bit", false);

            // The labels are cleared here because CopyImagesToStagingArea fills each one only
            // while it is still empty.
            _patientID =    "";
            _patientName = "";
            _patientDOB = "";
            _examInfo = "";
            _examDate = "";

            // create temporary client data cache dir, e.g. C:\temp\<pacs>
            _patientCDDir = Path.Combine(Meltavex.Common.Configuration.Settings.LocalUserFolder, "CD");
			// Major version 5 or lower is Windows XP/Server 2003 and earlier. On those systems the
			// work folder becomes temp\MeltavexCD on the root of the drive holding the burning
			// software.
			if (Environment.OSVersion.Version.Major <= 5) {
				_patientCDDir = System.IO.Path.Combine(
					System.IO.Path.Combine (
						System.IO.Path.GetPathRoot(_exePatientCDDir),
                       "temp"
						),
					"MeltavexCD");
			}
			try
			{
                System.IO.Directory.CreateDirectory(_patientCDDir);
            }
            catch (Exception e)
            {
            	// Any failure to create the folder is rethrown with the folder path added to the
            	// message, and the original exception is kept as the inner exception.
            	throw new Exception(String.Format(Strings.R_PatientCDCreator0032, _patientCDDir), e);
            }

            // Both _patientCDDir and _stagingDir are assigned before Initialize, so a derived
            // Initialize can use them.
            _stagingDir = Path.Combine(_patientCDDir, "Prep");

            AutomationHelper.SendMessage("Initializing CD Burn");
            // Create the application to burn the CD.
            Initialize(); 

            UpdateStatusText(Strings.StatusMessage_PrepCDFolder);

            // Delete the temp directory if it exists.
            CreateTempDirectory();

            // Copy the burning software to the temp directory.
            Meltavex.Utilities.xDirectory.Copy(_exePatientCDDir, _patientCDDir, true);
            // Runs after the folder copy. dcmgpdir, dcmmkdir and the Mini folder, which later
            // steps take from _patientCDDir, come from this copy or from this archive.
            new Meltavex.Libraries.Compression.NZip().UnZipContents(
                Path.Combine(_patientCDDir, "CD.nzip"),
                _patientCDDir);
            
            // Wait for the user to insert a blank CD.
            CheckForDisc();

            if (!Directory.Exists(_exePatientCDDir)) throw new Exception(Strings.PatientCDCreator0001);

            PrepStagingDir();
            // Each step is followed by a non-blocking cancel check. Returning early skips the
            // later steps and the burn hook, and Work's finally block still cleans up.
            if (_cancelEvent.WaitOne(0, false)) return;

            SaveSitePreferences();
            if (_cancelEvent.WaitOne(0, false)) return;

            // At this point the DICOM, Cache and Reports folders were just recreated empty, so
            // this adds only the viewer files and preferences. Images, cache files, reports and
            // DICOMDIR are each added later by their own steps.
            AddFilesToCD(_stagingDir);
            if (_cancelEvent.WaitOne(0, false)) return;

            CopyImagesToStagingArea(studies);
            if (_cancelEvent.WaitOne(0, false)) return;

            // Runs only after every image has gone through the offline data, so modalities reflect
            // all staged series.
            UpdateModalities();
            if (_cancelEvent.WaitOne(0, false)) return;

            GenerateOfflineDatasets();
            if (_cancelEvent.WaitOne(0, false)) return;

            // Runs after all images are saved, because the tool scans the finished DICOM folder.
            CreateDICOMDir();
            if (_cancelEvent.WaitOne(0, false)) return;

            // When the storage preference matches neither value, no status message is shown, but
            // the burn hook still runs.
            if (Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.SaveToStorageMedium.Equals("CD/DVD"))
                UpdateStatusText(Strings.R_PatientCDCreator0022);
            else if (Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.SaveToStorageMedium.Equals("USB/Drive"))
                UpdateStatusText(Strings.R_PatientUSBCreator0001);

            BurnCD();
        }

        private void FinishCDBurnWork()
        {
            // End CD creation.
            EndCDCreation();
            // Clears a cancel request so that it cannot stop the next run.
            _cancelEvent.Reset();
            ((ClientPatientData)_offlineData).Dispose();
            // A deletion failure is only logged, so a cleanup problem does not replace an
            // exception already propagating from the work.
            try
            {
                DeleteDirectory(_patientCDDir);
            }
            catch
            {
                Logging.Default.Warning(Strings.R_PatientCDCreator0035);
            }
        }

        // Deletes all directories that are going to get recreated during CD  creation.
        private void DeleteDirectories()
        {
            UpdateStatusText(Strings.R_PatientCDCreator0023);
            // Besides deleting folders, this method assigns _dicomDir, _novapacsDir and
            // _reportDir, which PrepStagingDir then recreates.
            _dicomDir = Path.Combine(_stagingDir, "DICOM");
            DeleteDirectory(_dicomDir);

            _novapacsDir = Path.Combine(_stagingDir, "Cache");
            DeleteDirectory(_novapacsDir);

            _reportDir = Path.Combine(_stagingDir, "Reports");
            DeleteDirectory(_reportDir);

            string dicomDirPath = Path.Combine(_stagingDir, "DICOMDIR");
            if (File.Exists(dicomDirPath))
            {
                // Clearing attributes first lets the delete succeed when DICOMDIR is read-only.
                File.SetAttributes(dicomDirPath, FileAttributes.Normal);
                File.Delete(dicomDirPath);
            }
        }

        private void CopyViewerFiles()
        {
            string fileName;
            string targetPath;

            // Normal Viewer
            targetPath = Path.Combine(_stagingDir, _normalViewerCDPath);
            // Both viewer copies are taken from the folder of the assembly that contains this
            // class.
            string sourcePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            Directory.CreateDirectory(targetPath);
            foreach (string f in Directory.GetFiles(sourcePath))
            {
                fileName = Path.GetFileName(f);

                if (IncludeFileForCD(fileName))
                {
                    fileName = Path.Combine(targetPath, fileName);
                    if (File.Exists(fileName))
                    {
                        // Clearing attributes lets the copy overwrite a read-only file left from
                        // an earlier run.
                        File.SetAttributes(fileName, FileAttributes.Normal);
                    }
                    File.Copy(f, fileName, true);
                }

            }
            // Only the DLLs from the DirectX subfolder are copied.
            Meltavex.Utilities.xDirectory.Copy(Path.Combine(sourcePath, "DirectX"), Path.Combine(targetPath, "DirectX"), "*.dll", true);

            // Mini Viewer
            targetPath = Path.Combine(_stagingDir, _miniViewerCDPath);

            Directory.CreateDirectory(targetPath);
            foreach (string f in Directory.GetFiles(sourcePath))
            {
                fileName = Path.GetFileName(f);

                if (IncludeFileForCD(fileName))
                {
                    fileName = Path.Combine(targetPath, fileName);
                    if (File.Exists(fileName))
                    {
                        File.SetAttributes(fileName, FileAttributes.Normal);
                    }

                    File.Copy(f, fileName, true);
                }
            }
            Meltavex.Utilities.xDirectory.Copy(Path.Combine(sourcePath, "DirectX"), Path.Combine(targetPath, "DirectX"), "*.dll", true);
            // The Mini folder from the work root is copied over the generic files last, so its
            // versions replace any files with the same names.
            Meltavex.Utilities.xDirectory.Copy(Path.Combine(_patientCDDir,"Mini"),targetPath,true);

        }

        private bool IncludeFileForCD(string fileName)
        {
            // The suffix test is case-sensitive. For example, Viewer.exe.config is included
            // through ".config", while Tool.DLL and Viewer.pdb are left out.
            return (fileName.EndsWith(".dll")
                || fileName.EndsWith(".exe")
                || fileName.EndsWith(".config")
                || fileName.EndsWith(".NET.lic"));
        }
        // Creates the staging directory and copies over the viewer files.
        private void PrepStagingDir()
        {
            UpdateStatusText(Strings.R_PatientCDCreator0024);

            DeleteDirectories();

            // The size counter is reset here, before the first _AddFile call of the run.
            _stageSize = 0;
            CopyViewerFiles();

            // Create the DICOM directory.
            Directory.CreateDirectory(_dicomDir);

            // Create the cache directory.
            Directory.CreateDirectory(_novapacsDir);

            // Create the report directory.
            Directory.CreateDirectory(_reportDir);
        }
        // Saves the current site preferences in the viewer directories.
        private void SaveSitePreferences() 
        {
            string prefFile = Strings.R_PatientCDCreator0033;
            UpdateStatusText(Strings.R_PatientCDCreator0025);
            // Save preferences
            try
            {
                // Preferences come from the profile named by the resource string. The data source
                // list is set to null before anything is written.
                Meltavex.Applications.PacsViewer.AppCore.Options.AllPreferences pref = Meltavex.Pacs.PacsViewer.App.Instance.Preferences.ReadPrefsForProfile(Strings.R_PatientCDCreator0034);
                //Clear datasource value so we don't send PII onto CD.
                pref.DataSourcePrefs.DataSources = null;

                string pathForViewer = Path.Combine(_stagingDir, _normalViewerCDPath); ;

                AutomationHelper.SendMessage("Saving preferences to CD for Normal Viewer");
                // The same preferences object and DICOM labels are written into both viewer
                // folders.
                Meltavex.Pacs.PacsViewer.App.Instance.Preferences.SaveToFile(Path.Combine(pathForViewer, prefFile), pref);

                AutomationHelper.SendMessage("Saving Dicom Labels to CD for Normal Viewer");
                Meltavex.Pacs.PacsViewer.App.Instance.SaveDicomLabelsToDir(pathForViewer);

                pathForViewer = Path.Combine(_stagingDir, _miniViewerCDPath);

                AutomationHelper.SendMessage("Saving preferences to CD for Mini Viewer");
                Meltavex.Pacs.PacsViewer.App.Instance.Preferences.SaveToFile(Path.Combine(pathForViewer, prefFile), pref);

                AutomationHelper.SendMessage("Saving Dicom Labels to CD for Mini Viewer");
                Meltavex.Pacs.PacsViewer.App.Instance.SaveDicomLabelsToDir(pathForViewer);
            }
            catch (Exception e)
            {
                // A failure is logged and the run continues, so the disc can end up without
                // preferences or labels.
                Logging.Default.Error(Strings.PatientCDCreator0002, e);
            }
        }

        // Copies all images from the Prefetch folder to the staging area.
        private void CopyImagesToStagingArea(IEnumerable<StudyToBurn> studies) 
        {
            // study holds the last patient ID seen, studyDirCount numbers the per-patient DICOM
            // folders, and studyCount numbers the studies within the current patient.
            string study = string.Empty;
            int studyCount = 0, 
                studyDirCount = 0;
            string destinationDir = string.Empty;
            string studyDir = string.Empty;
            string imageFile = string.Empty;      

            foreach (StudyToBurn studyToBurn in studies)
            {
                
                PatientStudyInfo studyRow = studyToBurn.StudyRow;

                // The first study fills each empty label. Later studies change labels only through
                // the branches below.
                if (_patientID.Length == 0) _patientID = studyRow.PatientID;
                if (_patientName.Length == 0) _patientName = string.Format(Strings.PatientCDCreator0003, studyRow.FirstName, studyRow.LastName);
                if (_patientDOB.Length == 0)
                {
                    if (studyRow.BirthTime != null)
                    {
                        _patientDOB = ((DateTime)studyRow.BirthTime).ToShortDateString();
                    }
                }
                // studyCount here is the count before this study. For two studies of one patient
                // with area CHEST, the first sets CHEST, and the second, with studyCount 1,
                // replaces it with the multi-study text. If the first study has no area, the label
                // stays empty until a study that has one.
                if (_examInfo.Length == 0 && studyRow.AnatomicalArea != null)
                {
                    _examInfo = studyRow.AnatomicalArea;
                }
                else if (studyCount > 0)
                {
                    _examInfo = Strings.R_PatientCDCreator0031;
                }
                // Same pattern: the first study sets date and time, and any later study with
                // studyCount above 0 sets a single space.
                if (_examDate.Length == 0)
                {
                    _examDate = string.Format(Strings.PatientCDCreator0004, studyRow.StudyDate.ToShortDateString(), studyRow.StudyDate.ToShortTimeString());
                }
                else if (studyCount > 0) _examDate = " ";

                // Create a DICOM<n> directory for each patient, where "n" is a number.
                if (studyRow.PatientID != study)
                {
                    // A new patient folder starts whenever the patient ID differs from the
                    // previous study's ID. Patients A, A, B give DICOM folder 1 with studies 1 and
                    // 2, then folder 2 with study 1. A, B, A gives three folders.
                    destinationDir = Path.Combine(_dicomDir, string.Format(Strings.PatientCDCreator0005, ++studyDirCount));
                    study = studyRow.PatientID;
                    studyCount = 0;   // Reset study count so that STUDY<n> folder IDs repeat for each different patient
                    // From the second patient on, every label is a placeholder. Since none is
                    // empty, no later study refills them.
                    if (studyDirCount > 1)
                    {
                        _patientID = " "; // Nulls may not work with the printing service, so no nulls.
                        _patientName =  Strings.R_PatientCDCreator0026;
                        _patientDOB = " ";
                        _examInfo = Strings.R_PatientCDCreator0031;
                        _examDate = " ";
                    }
                }

                // Create a cache directory
                string sourceStudyDir = Meltavex.Libraries.DicomFileSystem.Instance.CreateCacheFolderName(studyRow.PatientGroup,studyRow.PatientID,studyRow.StudyUID);
                // Keeps the part of the cache path after "Cache" and its separator and puts it
                // under the staging Cache folder. For example, …\Cache\G\P\S becomes
                // <staging>\Cache\G\P\S.
                string targetStudyDir = Path.Combine(
                    _novapacsDir, 
                    sourceStudyDir.Substring(
                        sourceStudyDir.IndexOf("Cache") + "Cache".Length + 1));

                // Studies are numbered consecutevely
                studyDir = Path.Combine(destinationDir, string.Format(Strings.PatientCDCreator0007, ++studyCount));
                Directory.CreateDirectory(targetStudyDir);

                List<SeriesStudyInfo> seriesList = studyToBurn.SeriesRows;
                if (seriesList == null)
                {
                    // A null series list means every series of the study is burned.
                    seriesList = new List<SeriesStudyInfo>(studyToBurn.DataSource.PatientData.ReadSeriesForStudy(studyRow.StudyUID));
                }

                HandleSeriesToBurn(seriesList, studyToBurn, studyDir, sourceStudyDir);
                
                // Reports are downloaded per study into the report folder. The files are then
                // added all at once after the loop.
                if (_includeReports)
                {
                    //Download Report
                    DownloadReport(studyToBurn);
                }
            }

            // Copy the report files to the disk.
            AddFilesToCD(_reportDir);
        }

        /// <summary>
        /// Gives each series a consecutively numbered folder under the study folder, orders its
        /// datasets by instance number, and passes them to AddSeriesFiles.
        /// </summary>
        private void HandleSeriesToBurn(List<SeriesStudyInfo> seriesToBurn, StudyToBurn studyToBurn, string dicomStudyDir, string sourceStudyDir)
        {
            int seriesCount = 0;
            foreach (SeriesStudyInfo series in seriesToBurn)
            {
                // Series also are numbered consecutively.
                string dicomSeriesDir = Path.Combine(dicomStudyDir, string.Format(Strings.PatientCDCreator0009, ++seriesCount));
                Directory.CreateDirectory(dicomSeriesDir);

                /////////////////////////////////////////////////////////////////////////////
                // This sort can be taken out.  The order of the images doesn't matter
                // It is sorting the images into order so when the viewer reads the dicom files,
                // starting from the 0th image, the images will be shown in order.
                // Get list of DatasetRows
                List<DatasetsSeriesInfo> instanesToBurn = studyToBurn.DataSource.PatientData.ReadDatasets(series.SeriesUID);
                DatasetsSeriesInfo[]  datasets = new DatasetsSeriesInfo[instanesToBurn.Count];

                // Sort images by instance numers.
                int i = 0, lastInstanceNum = -1;
                // A selection sort: each pass picks the smallest instance number greater than the
                // last one picked, so 3, 1, 2 becomes 1, 2, 3. Instance numbers must be distinct
                // and non-negative; otherwise a pass finds no candidate and indexing with -1
                // throws.
                while (i < datasets.Length)
                {
                    int lowestImageIndex = -1, lowestInstanceNum = int.MaxValue;
                    for (int j = 0; j < datasets.Length; j++)
                    {
                        int instanceNum = instanesToBurn[j].InstanceNumber;

                        if (instanceNum > lastInstanceNum && instanceNum < lowestInstanceNum)
                        {
                            lowestInstanceNum = instanceNum;
                            lowestImageIndex = j;
                        }
                    }
                    datasets[i] = instanesToBurn[lowestImageIndex];
                    lastInstanceNum = lowestInstanceNum;
                    ++i;
                }
                ///////////////////////////////////////////////////////////////////////////////

                // burn datasets into CD    
                AddSeriesFiles(studyToBurn, datasets, series, sourceStudyDir, dicomSeriesDir);
            }
        }

        /// <summary>
        /// For each dataset, retrieves the file, fixes the patient group, can merge separately
        /// stored frames into one multiframe file, applies compression, saves it into the series
        /// folder, and writes a cache link file pointing at it.
        /// </summary>
        private void AddSeriesFiles(StudyToBurn studyToBurn, DatasetsSeriesInfo[] sortedRows,
            SeriesStudyInfo series, string sourceStudyDir, string dicomSeriesDir) {  
		    // Starts at 1. Once the first dataset turns out to be a multiframe that absorbed every
		    // row, the check below ends the loop on the next dataset.
		    int numFrames = 1;
            PatientStudyInfo studyInfo = studyToBurn.StudyRow;
            string targetStudyDir = Path.Combine(
                        _novapacsDir, 
                        sourceStudyDir.Substring(
                        sourceStudyDir.IndexOf("Cache") + "Cache".Length + 1));

            // burn datasets into CD    
            foreach (DatasetsSeriesInfo dataset in sortedRows)
            {
                // Returning ends only this series. Later series and studies still call this method
                // and return here, and DoCDBurnWork stops after the image step.
                if (_cancelEvent.WaitOne(0,false)) return;

                if (numFrames > 1) break;

			    string groupID = "";
                string seriesUID= series.SeriesUID;
                int imageNum=dataset.InstanceNumber;
                string sourceFileName = Path.Combine(sourceStudyDir,
                    Meltavex.Libraries.DicomFileSystem.Instance.CreateFileName(series.Modality,series.SeriesUID,imageNum));
			    string destFileName = Path.Combine(dicomSeriesDir, string.Format(Strings.PatientCDCreator0011, imageNum));

                // Retrieval is requested before sourceFileName, which is built by the same cache
                // naming scheme, is opened.
                studyToBurn.DataSource.PatientData.RetrieveDicomFile(new DicomDatasetIdentifier()
                {
                    PatientGroup = studyInfo.PatientGroup,
                    PatientID = studyInfo.PatientID,
                    StudyUID = studyInfo.StudyUID,
                    SeriesModality = series.Modality,
                    SeriesUID = series.SeriesUID,
                    ImageNum = imageNum,                    
                    InstanceUID = dataset.InstanceUID
                }, dataset.Version);

                using (DicomFile source = new DicomFile(sourceFileName, RequiredTags.Dataset, true, true))
                {
                    // An empty or missing patient group tag is filled from the study row, so the
                    // saved copy always carries a group.
                    source.GetString(DicomDataset.Tag.NR_PATIENT_GROUP, ref groupID);
                    if (groupID == null || groupID=="")
                    {
				        source.SetString(DicomDataset.Tag.NR_PATIENT_GROUP, studyInfo.PatientGroup);
			        }

                    // Process possible multiframe
                    source.GetInteger(DicomDataset.Tag.NUMBER_OF_FRAMES, ref numFrames);
                    // Summary series and key-image series keep their frames as stored. For other
                    // series, a dataset reporting more than one frame means that the rows are its
                    // frames, saved as separate images.
                    if (numFrames > 1 && series.Description.IndexOf("Stenosis Summary") < 0
                        && series.Description.IndexOf("EF Summary") < 0 && series.IsKeyImages==false)
                    {
                        // Every row must be one frame. NUMBER_OF_FRAMES 10 with 10 rows is merged,
                        // while 10 with 9 rows throws.
                        if (numFrames != sortedRows.Length) 
                        {
                            throw new Exception(string.Format(Strings.PatientCDCreator0013,numFrames,sortedRows.Length));
                        }
 					    // This is a multiframe dataset saved as separate images.
					    // Reset the number of frames.
                        source.GetString(DicomDataset.Tag.SOP_INSTANCE_UID, ref seriesUID);
                        source.GetInteger(DicomDataset.Tag.INSTANCE_NUMBER, ref imageNum);
                        destFileName = Path.Combine(dicomSeriesDir, 
                            string.Format(Strings.PatientCDCreator0014, imageNum));

    					// Restore values in first image that would have been overwritten
                        source.RestoreMultiframeImageFields();
                        // The SOP instance UID was read before RestoreMultiframeImageFields, so
                        // writing it back keeps the first image's UID.
                        source.SetString(DicomDataset.Tag.SOP_INSTANCE_UID, seriesUID);

                        // Set new series instance UID.
					    seriesUID= DicomFile.GenerateUID();
                        // The merged file gets a freshly generated series UID. The cache link file
                        // name below is built from this new UID.
                        source.SetString(DicomDataset.Tag.SERIES_INSTANCE_UID, seriesUID);
					
					    // Pull frames from source dataset.
					    for (int i = 1; i < numFrames; i++)
                        {
                            // Frame 0 is the source file's own pixel data. Row i of the sorted
                            // array supplies frame i, so the merge depends on the instance-number
                            // sort above.
                            DatasetsSeriesInfo frameRow = sortedRows[i];
						    string sourceFrameName = Path.Combine(sourceStudyDir,
                                Meltavex.Libraries.DicomFileSystem.Instance.CreateFileName(series.Modality,series.SeriesUID,frameRow.InstanceNumber));
                            studyToBurn.DataSource.PatientData.RetrieveDicomFile(new DicomDatasetIdentifier()
                            {
                                PatientGroup = studyInfo.PatientGroup,
                                PatientID = studyInfo.PatientID,
                                StudyUID = studyInfo.StudyUID,
                                SeriesModality = series.Modality,
                                SeriesUID = series.SeriesUID,
                                ImageNum = frameRow.InstanceNumber,                                
                                InstanceUID = frameRow.InstanceUID
                            }, frameRow.Version);
                            using(DicomFile frameDataset = new DicomFile(sourceFrameName))
                            {                                
                                byte[] frameBuf = frameDataset.GetPixelDataBuffer(0, true);
                                source.SetPixelDataBuffer(i, frameBuf);
                            }
					    }
				    }

                    //compress processing
                    if (CompressionLevel == 0)                    
                        source.Decompress();
                    else
                        source.Compress(CompressionLevel);

                    // Compression is applied before saving: level 0 decompresses, and any other
                    // level compresses at that level.
                    source.SaveAs(destFileName);
                    
                    // The flag stays true once any image in the run reports it.
                    _jpegImagesExist = _jpegImagesExist || source.NonJPEG2000Compressed;
                }

                // The link file sits in the staging Cache tree, and its name ends in the offline
                // link extension. For a merged multiframe, seriesUID and imageNum hold the values
                // set during the merge.
                string cdFileName = Path.Combine(targetStudyDir,
                    Meltavex.Libraries.DicomFileSystem.Instance.CreateFileName(series.Modality,seriesUID,imageNum)) + Meltavex.PACS.Data.OfflinePatientData.FileLinkExtension;

                // The substring skips the staging path plus six characters (a separator and
                // "DICOM"), so the status shows the rest of the path from the separator after the
                // DICOM folder.
                UpdateStatusText(Strings.R_PatientCDCreator0027 + destFileName.Substring(_stagingDir.Length+6));
                GC.Collect();
                _offlineData.ProcessFile(destFileName);
                GC.Collect();
                // Destination names are relative to staging, for example DICOM\…, and the image
                // goes through the size check.
                _AddFile(destFileName, destFileName.Substring(_stagingDir.Length+1),true /*imageFile*/);

                using (StreamWriter sw = new StreamWriter(cdFileName, false, System.Text.Encoding.ASCII))
                {
                    // The link file holds a single ASCII line: the image path starting at the
                    // first "DICOM" in it.
                    sw.WriteLine(destFileName.Substring(destFileName.IndexOf("DICOM")));
                }
                _AddFile(cdFileName, cdFileName.Substring(_stagingDir.Length+1),false /*imageFile*/);
            }
        }

        private void UpdateModalities()
        {
            // update modalites
            UpdateStatusText("Updating study modalities.");
            _offlineData.UpdateStudyModalities();
        }

        private void GenerateOfflineDatasets()
        {
            UpdateStatusText(Strings.R_PatientCDCreator0028);
            // generate offline datasets (contained in Cache dir)
            Array.ForEach<string>(_offlineData.Save(_novapacsDir), file => _AddFile(file, file.Substring(_stagingDir.Length + 1), false /*imageFile*/));
        }

        // Runs DCMMKDIR on the contents of the staging directory.
        private void CreateDICOMDir()
        {
            UpdateStatusText(Strings.R_PatientCDCreator0029);
            
            const string CD_DICOM_DIR = "DICOM";

            ProcessStartInfo startInfo;

            // dcmgpdir is used only when compression is off and no image reported
            // NonJPEG2000Compressed. Otherwise dcmmkdir runs with the extra -Pno argument.
            if (_compressionLevel == 0 && ! _jpegImagesExist)
            {
                startInfo = new ProcessStartInfo(Path.Combine(_patientCDDir, "dcmgpdir"), 
                    "+r +I -v " + CD_DICOM_DIR + " +D " + "DICOMDIR");
            }
            else
            {
                startInfo = new ProcessStartInfo(Path.Combine(_patientCDDir, "dcmmkdir"), 
                    "-Pno +r +I -v " + CD_DICOM_DIR + " +D " + "DICOMDIR");
            }
            // With staging as the working directory, the relative DICOM input folder and the
            // DICOMDIR output resolve inside staging.
            startInfo.WorkingDirectory = _stagingDir;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // Blocks until the tool exits, so DICOMDIR is added only after the tool has finished.
            Process.Start(startInfo).WaitForExit();

            string dicomDirPath = Path.Combine(_stagingDir, "DICOMDIR");
            _AddFile(dicomDirPath, dicomDirPath.Substring(_stagingDir.Length + 1), false /*imageFile*/);
        }

        // This may add too many files on the CD.  It would be more proper to call "AddFile" explicitly for each file.
        private void AddFilesToCD(string root)
        {
            UpdateStatusText(Strings.R_PatientCDCreator0030);
            // Walks depth-first, adding files from subfolders before the folder's own files, and
            // names each file relative to staging.
            foreach (string dir in Directory.GetDirectories(root))
            {
                AddFilesToCD(dir);
            }
            foreach (string file in Directory.GetFiles(root))
            {
                _AddFile(file, file.Substring(_stagingDir.Length + 1), false /*imageFile*/);
            }
        }

        private void DownloadReport(StudyToBurn studyToBurn)
        {
            PatientStudyInfo studyInfo = studyToBurn.StudyRow;

            // Read report and build Report.html file.
            try
            {
				// The report URL is built from the study's patient, accession, date, UID and
				// group.
				string reportURL =studyToBurn.DataSource.CreateStudyReportURL(studyInfo.PatientID, studyInfo.Accession,
					studyInfo.StudyDate, studyInfo.StudyUID, true, 
                    studyInfo.PatientGroup);
                // The downloaded bytes are decoded as UTF-8 into a single string.
                string report = (new StreamReader(URLDownloadHelper.GetBytesFromWebServer(reportURL,false),Encoding.UTF8)).ReadToEnd();
                // A report containing the marker string in Strings.PatientCDCreator0021 is
                // skipped: no file is written and the study's report status is left unchanged.
                if (!report.Contains(Strings.PatientCDCreator0021))
                {
                    string localReportFilename = Path.Combine(_reportDir, string.Format(Strings.PatientCDCreator0018, studyInfo.StudyUID));
                    // The report is passed by ref so that the helper can change its text before it
                    // is saved. The status is marked only after the file is written.
                    DownloadFilesForReport(studyToBurn, ref report, reportURL);
                    File.WriteAllText(localReportFilename, report, System.Text.Encoding.UTF8);
                    _offlineData.UpdateReportStatusForStudy(studyInfo.StudyUID, true);
                }
            }
            catch (Exception e)
            {
                // ApplicationException is logged only at verbose level and anything else as an
                // error. In both cases the burn continues without this report.
                if (e is ApplicationException)
                {
                    // We are not going to show the horrible message for an expected exception on a new install
                    Logging.Default.Verbose(string.Format(Strings.PatientCDCreator0019,
                       studyInfo.FirstName, studyInfo.LastName, studyInfo.StudyDate), e);
                }
                else
                    Logging.Default.Error(string.Format(Strings.PatientCDCreator0019,
                       studyInfo.FirstName, studyInfo.LastName, studyInfo.StudyDate), e);
            }
        }

        private void DownloadFilesForReport(StudyToBurn studyToBurn, ref string report, string reportURL)
        {
            // Each call handles one extension into the report folder, in a fixed order, and every
            // call receives the same report text by ref.
            PatientStudyInfo studyInfo = studyToBurn.StudyRow;

            // Download JPEGs
            URLDownloadHelper.DownloadFilesByExtension(studyInfo, ref report, reportURL, _reportDir, ".JPG", null);
            URLDownloadHelper.DownloadFilesByExtension(studyInfo, ref report, reportURL, _reportDir, ".GIF", null);
            URLDownloadHelper.DownloadFilesByExtension(studyInfo, ref report, reportURL, _reportDir, ".PNG", null);
            URLDownloadHelper.DownloadFilesByExtension(studyInfo, ref report, reportURL, _reportDir, ".JS", null);
            URLDownloadHelper.DownloadFilesByExtension(studyInfo, ref report, reportURL, _reportDir, ".jpg", ".ASHX");
        }

        /// <summary>
        /// Adds an existing non-empty file's length to _stageSize before checking capacity. With
        /// _mediaSize 700 and 699 already staged, a 2-byte file makes 701 and throws before
        /// AddFile. Missing or empty files add 0 and are still passed on.
        /// </summary>
        private void _AddFile(string source, string dest, bool imageFile)
        {
            FileInfo fi = new FileInfo(source);

            if (fi.Exists && fi.Length > 0)
                _stageSize += fi.Length;
            if (_mediaSize != 0 && _stageSize > _mediaSize)
                throw new Exception(Strings.R_PatientCDCreator0036);

            AddFile(source, dest, imageFile);
        }

        protected void UpdateStatusText(string text)
        {
            // Progress is always reported as 0 with a null user state; only the text carries
            // information.
            OnProgressChanged(new BurnCDDVDProgressChangedEventArgs(
                0, 
                null, 
                text));
            AutomationHelper.SendMessage(text);
            
        }

        protected virtual void OnProgressChanged(BurnCDDVDProgressChangedEventArgs e)
        {
       		DispatchEvent(ProgressChanged, e);
        }
        public event System.ComponentModel.ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Retries for about 20 seconds, pausing 100 ms per pass, clearing attributes and deleting
        /// each file. Any failure triggers another pass. On timeout the remaining files are logged,
        /// and the final recursive Directory.Delete may throw.
        /// </summary>
        protected void DeleteDirectory(string path)
        {
            if (!Directory.Exists(path)) return;
            UpdateStatusText(Strings.R_PatientCDCreator0023);
            DateTime start=DateTime.Now;
            TimeSpan elapsed = new TimeSpan();
            bool doDeleteAgain = true;
            while (doDeleteAgain && elapsed.TotalSeconds<20)
            {
                doDeleteAgain = false;
                foreach (string file in Directory.GetFiles(path, 
                    "*", SearchOption.AllDirectories))
                {
                    try
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                        File.Delete(file);
                    }
                    catch
                    {
                        doDeleteAgain=true;
                    }
                }
                Thread.Sleep(100);
                elapsed = DateTime.Now - start;
            }
            if (doDeleteAgain)
            {
                Logging.Default.Verbose("Patient CD File Deletion Timeout:", Directory.GetFiles(path, "*", SearchOption.AllDirectories));
            }
            Directory.Delete(path, true);
        }

        /// <summary>
        /// Adds up file lengths recursively. If listing a folder throws, that folder's whole total
        /// becomes 0, and a missing path also returns 0.
        /// </summary>
        protected long DirectorySize(string path)
        {
            long size = 0;
            try
            {
                if (!Directory.Exists(path)) return 0;
                // calculate size for directores
                foreach (string dir in Directory.GetDirectories(path))
                {
                    size += DirectorySize(dir);
                }

                // calculate size for files
                DirectoryInfo di = new DirectoryInfo(path);
                foreach (FileInfo file in di.GetFiles())
                {
                    size += file.Length;
                }
            }
            catch (Exception ex)
            {
                Logging.Default.Verbose("Error calculating directory size.  Returning 0", ex);
                return 0;
            }
            return size;
        }

        /// <summary>
        /// Releasing the file locks.  the garbage collector is a bit delayed at times when we are dealing with a lot of data 
        /// so we need to force the file object to release its locks.
        /// </summary>
        /// <param name="rootItem"></param>
        protected void ReleaseFileLocks(IMAPI2.Interop.IFsiDirectoryItem rootItem)
        {

            // Walks the IMAPI2 image tree, handling subfolders before files. For each file's data
            // stream it takes an IUnknown pointer and adds a reference, then releases until the
            // count reaches 0, closes the stream if it is a FileStream, and does a final COM
            // release unless it is an AStream.
            if (rootItem == null) return;

            var enumerator = rootItem.GetEnumerator();
            var fileItems = new List<IMAPI2.Interop.IFsiFileItem>();
            var dirItems = new List<IMAPI2.Interop.IFsiDirectoryItem>();

            while (enumerator.MoveNext())
            {
                var item = enumerator.Current as IMAPI2.Interop.IFsiItem;
                var file = item as IMAPI2.Interop.IFsiFileItem;
                var dir = item as IMAPI2.Interop.IFsiDirectoryItem;

                if (file != null)
                    fileItems.Add(file);
                else if (dir != null)
                    dirItems.Add(dir);
            }

            foreach (var item in dirItems)
            {
                ReleaseFileLocks(item);
            }

            foreach (var item in fileItems)
            {
                try
                {
                    var stream = item.Data;
                    var pUnk = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(stream);
                    var cRef = System.Runtime.InteropServices.Marshal.AddRef(pUnk);

                    while (cRef > 0)
                        cRef = System.Runtime.InteropServices.Marshal.Release(pUnk);


                    var fs = stream as System.IO.FileStream;
                    if (fs != null) 
                        fs.Close();

                    if (!(item.Data is IMAPI2.Interop.AStream))
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(stream);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                }
                catch (Exception e)
                {
                    Logging.Default.Error("Error Releasing.", ErrorSeverity.Important, e);
                }
            }
        }

        /// <summary>
        /// This is a test function to test the burning service.  It steps into over functions to 
        /// be able to trace into the burn function here for debugging purposes.
        /// </summary>
        /// <param name="list"></param>
        public void TestBurnCDStart(IEnumerable<StudyToBurn> list)
        {
            // Repeats BurnCD's setup and the work without Work's try/finally, so the caller must
            // call TestBurnCDEnd to end creation and clean up.
            _cancelEvent.Reset();

            _offlineData = new OfflinePatientData();

            _jpegImagesExist = false;

            _exePatientCDDir = cdPath;

            DoCDBurnWork(list);
        }

        public void TestBurnCDEnd()
        {
            // The same steps as FinishCDBurnWork, except that a folder deletion failure propagates
            // instead of being logged.
            EndCDCreation();
            _cancelEvent.Reset();
            ((ClientPatientData)_offlineData).Dispose();
            DeleteDirectory(_patientCDDir);
        }

        /// <summary>
        /// Called after Initialize and before the burning software is copied into the work folder.
        /// </summary>
        protected abstract void CreateTempDirectory();

		/// <summary>
		/// Called after the burning software is unpacked and before staging starts.
		/// </summary>
		protected abstract void CheckForDisc();

		/// <summary>
		/// Receives every file that passes through _AddFile, with its path on disk and its
		/// staging-relative destination.
		/// </summary>
		protected abstract void AddFile(string fileOnHD, string fileOnCD, bool isImageFile);

        /// <summary>
        /// The first call of each run, made before any folder is created.
        /// </summary>
        protected abstract void CheckDependencies();

		/// <summary>
		/// The last step, reached only if no step was cancelled or threw.
		/// </summary>
		protected abstract void BurnCD();

		/// <summary>
		/// Called from the cleanup path on every run, whether it succeeded, failed or was
		/// cancelled.
		/// </summary>
		protected abstract void EndCDCreation();
	}
}
