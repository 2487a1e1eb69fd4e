using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;

using Meltavex.Libraries.Configuration;
using Meltavex.Utilities;

namespace Meltavex.Libraries
{
    /// <summary>
    /// Represents the shared Dicom file system used by both the client and server.
    /// </summary>
    /// <remarks>
    /// The Dicom files are stored in the file system by DICOM Series, so even though a set of
    /// Dicom files may belong to one study, they are individually stored by Series within the
    /// store well defined folder hierarchy.
    /// The file structure is as follows:
    /// \DicomFileSystem
    ///     \Archive
    ///         Patient1
    ///             Stuy1
    ///                 Series1.instance1.dcm
    ///                 series1.instance2.dcm
    ///             Study2
    ///                 Series2.instance1.dcm
    ///                 series2.instance2.dcm
    ///     \Cache
    ///         Patient1
    ///             Stuy1
    ///                 Series1.instance1.dcm
    ///                 series1.instance2.dcm
    ///             Study2
    ///                 Series2.instance1.dcm
    /// </remarks>
    public class DicomFileSystem
    {
        #region Static instances and properties

        /// <summary>
        /// Process-wide default instance, built once by the static constructor; Instance falls back
        /// to it when the calling thread has none of its own.
        /// </summary>
        private static DicomFileSystem sInstance;

        /// <summary>
        /// A thread can give itself its own instance by storing one in the named data slot
        /// "DicomFileSystem"; that per-thread instance then wins over the shared one for every call
        /// made on that thread.
        /// </summary>
        public static DicomFileSystem Instance
        {
            get
            {
                DicomFileSystem threadInstance = (DicomFileSystem)Thread.GetData(Thread.GetNamedDataSlot("DicomFileSystem"));
                if (threadInstance != null)
                {
                    return threadInstance;
                }
                return sInstance;
            }
        }

        static DicomFileSystem()
        {
            if (sInstance == null)
            {
                sInstance = new DicomFileSystem();
            }
        }

        #endregion

        #region Members

		/// <summary>
		/// Must be set before BaseDirectory is assigned, because SetSubDirectories reads it to
		/// choose between the single server-cache archive and the "Archive?" folders.
		/// </summary>
		public bool TemporaryImageStore = false;
        public string[] ArchiveDirectories;

        public string CacheDirectory;
        public string RawImagesDirectory;
        public string DeletedImagesDirectory;
        public string TempDirectory;
        public string DownloadDirectory;
        public string RoutedDirectory;

        public const string DefaultArchiveDirectoryName = "Archive";
        public const string ServerCacheDirectoryName = "Server Cache";
        public const string CacheDirectoryName = "Cache";
        public const string RawImagesDirectoryName = "Raw Images";
        public const string DeletedImagesDirectoryName = "Deleted Images";
        public const string TempDirectoryName = "Temp";
        public const string DownloadDirectoryName = "Download";
        public const string RoutedDirectoryName = "Routed";

        private StringCollection _VacantArchiveFolders;
        
        private string _BaseDirectory = "";
        /// <summary>
        /// Fixed seed, so every instance draws the same sequence of numbers; temp names stay apart
        /// only through the time and thread parts of the name.
        /// </summary>
        private readonly Random _random = new Random(1234);

		private string _ServerCacheBaseDirectory;

        #endregion

        #region ctors

		/// <summary>
		/// Set up the Dicom file system, and pass the type of application executing.  This parameter will
		/// determine whether a duplicate set of folders will be used for the 'Archive' folder.  The client 
		/// program will use multiple archive folders (that can be 'Opened' and 'Closed' by active clients.)
		/// The server program will not need to use multiple folders.
		/// </summary>
		public DicomFileSystem(string baseDirectory = null)
        {
			try
			{
            // Any failure while checking the license, including a missing license, leaves the
            // store in temporary mode.
            TemporaryImageStore = Meltavex.Common.Configuration.License.Current.IsAuthorized(Configuration.ServerFeatures.ViewerTemporaryServer);
			}
			catch(Exception)
			{
				TemporaryImageStore = true;
			}
			
			// BaseDirectory is assigned last so that its setter sees the final TemporaryImageStore
			// value.
			BaseDirectory = string.IsNullOrEmpty(baseDirectory) ? NovaPacsSettings.ImageRoot : baseDirectory;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the base directory.
        /// </summary>
        /// <value>The base directory.</value>
        public string BaseDirectory
        {
            set
            {
                _BaseDirectory = value;
                // Every subfolder path and the vacant-archive list are rebuilt on each assignment,
                // so folders closed earlier become vacant again.
                SetSubDirectories();
            }
            get
            {
                return _BaseDirectory;
            }
        } // BaseDirectory

		public string ServerCacheBaseDirectory
		{
			get
			{
                // Read once from settings and kept; later changes to the setting are not seen by
                // this instance.
                return _ServerCacheBaseDirectory ?? (_ServerCacheBaseDirectory = NovaPacsSettings.ServerCacheImageRoot);
			}
		}

        /// <summary>
        /// Sets the sub directories that are under the { _BaseDirectory }.  (Cache, Archive, Deleted)... 
        /// will do this if the base directory is being changed.
        /// </summary>
        private void SetSubDirectories()
        {
            // Only the base folder is created here; Cache, Archive and the other subfolders are
            // created when files are first written to them.
            Directory.CreateDirectory(_BaseDirectory);

            CacheDirectory = Path.Combine(_BaseDirectory, CacheDirectoryName);
            RawImagesDirectory = Path.Combine(_BaseDirectory, RawImagesDirectoryName);
            DeletedImagesDirectory = Path.Combine(_BaseDirectory, DeletedImagesDirectoryName);
            TempDirectory = Path.Combine(_BaseDirectory, TempDirectoryName);
            DownloadDirectory = Path.Combine(_BaseDirectory, DownloadDirectoryName);
            RoutedDirectory = Path.Combine(_BaseDirectory, RoutedDirectoryName);
			
			if(TemporaryImageStore)
			{
				// In temporary mode there is exactly one archive, "Server Cache" under the base
				// folder, and the "Archive?" folders are ignored.
				ArchiveDirectories = new[]{ Path.Combine(_BaseDirectory, ServerCacheDirectoryName) };
			}
			else
			{
				    //  determine what the 'Archive' folders in the filesystem are...
					//  there can be multiple archive folders in use on a workstation (to
					//  facilitate multiple clients.  There is one 'Cache' folder under the base folder.
				if (Directory.Exists(BaseDirectory))
				{
					// The "?" matches exactly one character, so "Archive1" and "ArchiveA" are
					// found, while a plain "Archive" or "Archive12" is not.
					ArchiveDirectories = Directory.GetDirectories( BaseDirectory, "Archive?" );
				}

				    //  If there are no pre-defined 'Archive' folders, then we are most likely
					//  running on a server (standard configuration is to have a single 'Archive' folder.
				if (ArchiveDirectories.Length == 0)
				{
					// The base folder was created above, so the Exists check always passes and
					// ArchiveDirectories is set before its Length is read.
					ArchiveDirectories = new []{ Path.Combine(_BaseDirectory, DefaultArchiveDirectoryName) };
				}

				// Sorting by name fixes the index order used by CreateArchiveFolderPath, where
				// index 0 is the fallback archive.
				Array.Sort(ArchiveDirectories);
			}
            // Every archive starts out vacant; a new collection is swapped in so that callers
            // locked on the old one are not disturbed.
            StringCollection vacantFolders = new StringCollection();
            vacantFolders.AddRange(ArchiveDirectories);
            _VacantArchiveFolders = vacantFolders;
        }

        public string[] VacantArchiveDirectories
        {
            get
            {
                // Returns a copy, so callers can loop over it while other threads open or close
                // folders.
                lock( _VacantArchiveFolders )
                {
                    return (string[])new ArrayList(_VacantArchiveFolders).ToArray(typeof(string));
                }
            }
        }

        public void CloseArchiveDirectory(string achiveDirectory)
        {
            lock( _VacantArchiveFolders )
            {
                // Removing a path that is not in the list does nothing.
                _VacantArchiveFolders.Remove(achiveDirectory);
            }
        }

        public void OpenArchiveDirectory(string achiveDirectory)
        {
            lock( _VacantArchiveFolders )
            {
                // Avoids duplicates, so opening the same folder twice leaves a single entry.
                if (!_VacantArchiveFolders.Contains(achiveDirectory))
                {
                    _VacantArchiveFolders.Add(achiveDirectory);
                }
            }
        }

        #endregion

        #region Functions- Related to manipulation of file names

        /// <summary>
        /// Name combines local time to the millisecond, the thread hash and a random number below
        /// 9999, e.g. time "03-14-24, 09-05-07-123", thread 12 and 4711 with the given extension.
        /// </summary>
        public string CreateTempFileName(string extension)
        {
            DateTime date = DateTime.Now;

            return string.Format(Strings.DicomFileSystem0001,
                    date.ToString("MM-dd-yy, HH-mm-ss-fff"),
                    Thread.CurrentThread.GetHashCode(),
                    _random.Next(9999),
                    extension
                    );
        }

        /// <summary>
        /// Creates a file name given the DICOM series/modality name and series ID and instance number.
        /// </summary>
        /// <param name="seriesModality"></param>
        /// <param name="seriesUID"></param>
        /// <param name="instanceNumber"></param>
        /// <returns></returns>
        public string CreateFileName(string seriesModality, string seriesUID, int instanceNumber)
        {
			seriesModality = seriesModality.EncodeForDiskIO();
			seriesUID = seriesUID.EncodeForDiskIO();
			
            // Instance number is zero-padded to at least three digits: "CT", "1.2.3" and 7 give
            // "CT.1.2.3.007.dcm"; numbers of 1000 or more keep all their digits.
            return  string.Format("{0}.{1}.{2,3:D3}.{3}",
                seriesModality, seriesUID, instanceNumber, DicomFileExtension);
        }
        #endregion // "Functions- Related to manipulation of file names"

        #region Functions- Related to manipulation of folders

        /// <summary>
        /// Returns only the patient folders that exist, in ArchiveDirectories order; the result is
        /// empty when none exist.
        /// </summary>
        public string[] FindExistingArchivePatientFolders(string patientGroup, string patientID)
        {
            ArrayList existingFolders = new ArrayList();
            foreach(string archivePath in ArchiveDirectories)
            {
                string testPath = CreatePatientFolderName( archivePath, patientGroup, patientID );
                if (Directory.Exists(testPath))
                {
                    existingFolders.Add(testPath);
                }
            }
            return (string[])existingFolders.ToArray(typeof(string));
        }

		/// <summary>
		/// Lists study folders at exactly three levels below each archive (group, patient, study);
		/// the folders are not filtered.
		/// </summary>
		public List<string> FindExistingArchiveStudyFolders()
		{
			var existingFolders = new List<string>();
			foreach(var archivePath in ArchiveDirectories)
			{
				foreach(var patientGroupPath in Directory.GetDirectories(archivePath))
				{
					foreach(var patientPath in Directory.GetDirectories(patientGroupPath))
					{
						existingFolders.AddRange(Directory.GetDirectories(patientPath));
					}
				}
			}
			return existingFolders;
		}

        /// <summary>
        /// This is a generallized locator for files in the archive.  It allow the archie to be traversed at the
        /// 'group' level, or the 'patient' level or the 'study' level or even the 'disk image' level.
        /// The optional parameters may be passed as null.
        /// </summary>
        /// <param name="groupFilter"></param>
        /// <param name="groupAction"></param>
        /// <param name="patientFilter"></param>
        /// <param name="patientAction"></param>
        /// <param name="studyFilter"></param>
        /// <param name="studyAction"></param>
        /// <param name="fileFilter"></param>
        /// <param name="fileAction"></param>
        public void ForAllItemsInArchive(
            WaitHandle quit,
            GroupPredicate groupFilter, ItemAction groupAction,
            PatientPredicate patientFilter, ItemAction patientAction,
            StudyPredicate studyFilter, ItemAction studyAction,
            DatasetPredicate fileFilter, ItemAction fileAction
            )
        {
            // All four filters are called without null checks, so each must be a real delegate; an
            // action is needed only where its filter can return true.
            foreach(string test in ArchiveDirectories)
            {
                foreach(string groupDirectory in Directory.EnumerateDirectories(test))
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(groupDirectory);

                    // ignore system folders and folders whose name contains 'Object'
                    if ((dirInfo.Attributes & FileAttributes.System) == FileAttributes.System ||
                        groupDirectory.IndexOf("Object", 0, StringComparison.InvariantCultureIgnoreCase) > 0)
                        continue;

                    // Group and patient names are decoded before they reach the filters, while
                    // study names are passed as stored on disk.
                    string groupName = StringHelper.DecodeString(Path.GetFileName(groupDirectory));

                    if (groupFilter(groupName))
                    {
                        groupAction(groupDirectory);
                    }

                    // heck, the directory could have been deleted inside the groupAction.
                    if (!Directory.Exists(groupDirectory))
                        continue;

                    foreach (string patientDirectory in Directory.EnumerateDirectories(groupDirectory))
                    {
                        // ignore folders whose name contains 'Object'
                        if (patientDirectory.IndexOf("Object", 0, StringComparison.InvariantCultureIgnoreCase) > 0)
                            continue;

                        // The quit handle is polled without waiting, once per patient folder, so a
                        // stop takes effect only between patients.
                        if (quit.WaitOne(0))
                            return;

                        string patientID = StringHelper.DecodeString(Path.GetFileName(patientDirectory));
                        if (patientFilter(groupName, patientID))
                        {
                            patientAction(patientDirectory);
                        }

                        // heck, the directory could have been deleted inside the patientAction.
                        if (!Directory.Exists(patientDirectory))
                            continue;

                        foreach (string studyDirectory in Directory.EnumerateDirectories(patientDirectory))
                        {
                            // ignore folders whose name contains 'Object'
                            if (studyDirectory.IndexOf("Object", 0, StringComparison.InvariantCultureIgnoreCase) > 0)
                                continue;

                            string studyKeyName = Path.GetFileName(studyDirectory);
                            if (studyFilter(groupName, patientID, studyKeyName))
                            {
                                studyAction(studyDirectory);
                            }

                            // heck, the directory could have been deleted inside the studyAction.
                            if (!Directory.Exists(studyDirectory))
                                continue;

                            foreach (string datasetFile in Directory.EnumerateFiles(studyDirectory))
                            {
                                string filename = Path.GetFileNameWithoutExtension(datasetFile);
                                int first = filename.IndexOf('.');
                                int last = filename.LastIndexOf('.');
                                // File names must have the form modality.seriesUID.instance with
                                // non-empty text before the first dot; e.g. "CT.1.2.3.007" gives
                                // series "1.2.3" and instance 7.
                                if (first < 1 || last < 1 || first == last) continue;
                                string seriesUID = filename.Substring(first + 1, last - (first + 1));
                                int instance = 0;
                                // Files whose last part is not a whole number are skipped without
                                // calling the filter.
                                if (int.TryParse(filename.Substring(last + 1), out instance) &&
                                    fileFilter(groupName, patientID, studyKeyName, seriesUID, instance))
                                {
                                    // Add the dataset information
                                    fileAction(datasetFile);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the "old" directories, i.e. those that haven't been modified in a given amount
        /// of time.  For example, the Cache folders should be emptied after some period of time
        /// since the arrival of the image.
        /// </summary>
        /// <param name="parentDirectory"></param>
        /// <param name="age"></param>
        /// <param name="deletedCount"></param>
        public void DeleteOldDirectories(string parentDirectory, TimeSpan age, out int deletedCount)
        {
            deletedCount = 0;
            if (!Directory.Exists(parentDirectory)) return; // nothing for us to do here

            // Age is measured from the folder's last write time, which changes only when entries
            // are added, removed or renamed directly inside it.
            DateTime cutoffTime = DateTime.Now - age;
            // Only direct child folders are checked, and each old one is deleted with everything
            // below it.
            foreach (string subdirectory in Directory.GetDirectories(parentDirectory))
            {
                if (Directory.GetLastWriteTime(subdirectory) < cutoffTime)
                {
                    Directory.Delete(subdirectory, true);
                    deletedCount++;
                }
            }
        }

        /// <summary>
        /// Deletes the unaccessed folders that are older than a certain age. The main goal of this is to delete 
        /// sub-working folders that the server creates when load reporting.
        /// </summary>
        /// <param name="parentDirectory"></param>
        /// <param name="age"></param>
        /// <param name="deletedCount"></param>
        public void DeleteUnAccessedSubDirectories(string parentDirectory, TimeSpan age, out int deletedCount)
        {
            deletedCount = 0;
            if (!Directory.Exists(parentDirectory)) return; // nothing for us to do here

            DateTime cutoffTime = DateTime.Now - age;
            // The full list of folders is read up front, so deleting one can leave later entries
            // that no longer exist.
            foreach (string subdirectory in Directory.GetDirectories(parentDirectory, "*", SearchOption.AllDirectories))
            {
                // Only leaf folders are removed; a parent emptied this way stays until a later
                // call finds it with no children.
                if (Directory.GetDirectories(subdirectory).Length == 0 
                    && Directory.GetLastAccessTime(subdirectory) < cutoffTime)
                {
                    Directory.Delete(subdirectory, true);
                    deletedCount++;
                }
            }
        }

        public string CreateServerCacheFolderPathForStudy(string patientGroup, string patientID, string studyUID)
        {
            return CreateStudyFolderName(ServerCacheBaseDirectory, patientGroup, patientID, studyUID);
        }

        /// <summary>
        /// Determine the archive folder in the selected archive index to use at this time.  Typically the
        /// rule that we try to keep to is that the first archive (index 0) is filled prior to continuing
        /// with the next selected archive.
        /// </summary>
        /// <param name="patientGroup"></param>
        /// <param name="patientID"></param>
        /// <param name="studyUID"></param>
        /// <returns></returns>
        public string CreateArchiveFolderPath(string patientGroup, string patientID, string studyUID)
        {
            // Falls back to the first archive when every folder has been closed.
            string folderName = ArchiveDirectories[0];

            lock (_VacantArchiveFolders)
            {
                if (_VacantArchiveFolders.Count > 0)
                {
                    // The most recently added vacant folder is used; after sorting, this is the
                    // last archive by name until folders are closed and reopened.
                    folderName = _VacantArchiveFolders[_VacantArchiveFolders.Count - 1];
                }
            }

            string folderPath = CreateStudyFolderName(folderName, patientGroup, patientID, studyUID);
            
            //check to see if this is an existing study folder, and if so, use it as folder name
            foreach (string archivePath in ArchiveDirectories)
            {
                string testPath = CreateStudyFolderName(archivePath, patientGroup, patientID, studyUID);
                if (Directory.Exists(testPath))
                {
                    return testPath;
                }
            }

            return folderPath;
        }

        /// <summary>
        /// Returns a path to where the dicom file should be locally
        /// cached or archived
        /// </summary>
        public string CreateStudyFolderName(string patientGroup, string patientID, string studyUID)
        {
            // Returns a relative group\patient\study path; the archive overloads below return a
            // full path.
            studyUID = studyUID.EncodeForDiskIO();
            patientID = patientID.EncodeForDiskIO();
            patientGroup = patientGroup.EncodeForDiskIO();

            // Make sure that the encoded values do not generate bad folder names
            VerifyPathName(patientGroup, patientID);
            // Each encoded part is checked apart from the others, so an empty part or one starting
            // or ending with a dot throws.
            VerifyPathName(studyUID);

            return Path.Combine(Path.Combine(patientGroup, patientID), studyUID);
        }

        public string CreateCachePatientFolderName(string patientGroup, string patientID)
        {
            return CreatePatientFolderName(CacheDirectory, patientGroup, patientID);
        }

        public string CreateCacheFolderName(string patientGroup, string patientID, string studyUID)
        {
			return CreateStudyFolderName(CacheDirectory, patientGroup, patientID, studyUID);
		}

		public string CreatePatientFolderName(string archive, string patientGroup, string patientID)
        {
            patientID = patientID.EncodeForDiskIO();
            patientGroup = patientGroup.EncodeForDiskIO();
            VerifyPathName(patientGroup, patientID);

            // GetFullPath resolves a relative archive path against the process's current
            // directory.
            return Path.GetFullPath(Path.Combine(Path.Combine(archive, patientGroup), patientID));
        }

        public string CreateStudyFolderName(string archive, string patientGroup, string patientID, string studyUID)
        {
            studyUID = studyUID.EncodeForDiskIO();
            VerifyPathName(studyUID);

            return Path.GetFullPath(Path.Combine(CreatePatientFolderName(archive, patientGroup, patientID), studyUID));
        }

        #endregion

        #region File IO

        /// <summary>
        /// Moves a disk file from one location to the dicom file system
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="folder"></param>
        /// <param name="fileName"></param>
        /// <returns>the full path name of the new file, or null if there was a failure</returns>
        public string MoveFileToFileSystem(string sourceFile, string folder, string fileName)
        {
            try
            {
                Directory.CreateDirectory(folder);

                // We first delete any file that is already in the folder
                string testFile = Path.Combine(folder, fileName);
                // Any earlier file of the same name goes to the deleted folder first, so it can
                // still be recovered after being replaced.
                if (File.Exists(testFile))
                    DeleteFile(testFile, true);

                File.Move(sourceFile, testFile);
                return testFile;
            }
            catch (Exception e)
            {
                // Every failure, including a missing source file, is wrapped in an
                // ApplicationException; this method never returns null.
                throw new ApplicationException(Strings.DicomFileSystem0002, e);
            }
        }

        /// <summary>
        /// Copies a file to the Dicom file system
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="folder"></param>
        /// <param name="fileName"></param>
        /// <returns> the full path name of the new file, or null if there was a failure</returns>
        public string CopyFileToFileSystem(string sourceFile, string folder, string fileName)
        {
            try
            {
                Directory.CreateDirectory(folder);

                // We first delete any file that is already in the folder
                string testFile = Path.Combine(folder, fileName);
                if (File.Exists(testFile))
                {
                    DeleteFile(testFile, true);
                }

                // The overwrite flag still covers a file that appears between the delete and the
                // copy.
                File.Copy(sourceFile, testFile, true);
                return testFile;
            }
            catch (IOException ioE)
            {
                // Only IO errors are wrapped here; other exceptions, such as access denied, pass
                // through unchanged.
                throw new ApplicationException(Strings.DicomFileSystem0003, ioE);
            }
        }

        /// <summary>
        /// Copy a file from the Dicom file system
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="fileName"></param>
        /// <param name="destFile"></param>
        public void CopyFileFromFileSystem(string folder, string fileName, string destFile)
        {
            try
            {
                string testFile = Path.Combine(folder, fileName);
                File.Copy(testFile, destFile, true);
            }
            catch (IOException ioE)
            {
                throw new ApplicationException(Strings.DicomFileSystem0004, ioE);
            }
        }

        /// <summary>
        /// Saves a file to the archive given a folder, file name and data
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="fileName"></param>
        /// <param name="fileData"></param>
        /// <returns></returns>
        public string SaveFile(string folder, string fileName, byte[] fileData)
        {
            string fullName = Path.Combine(folder, fileName);
            try
            {
                Directory.CreateDirectory(folder);

                // File.Create truncates any existing file with the same name; nothing is moved to
                // the deleted folder.
                using (Stream file = File.Create(fullName))
                {
                    file.Write(fileData, 0, fileData.Length);
                }

                return fullName;
            }
            catch (Exception e)
            {
                // A null fileData would throw again here, inside the catch, while building the
                // message.
                throw new ApplicationException(string.Format(Strings.DicomFileSystem0005, fullName, fileData.Length), e);
            }
        }

        /// <summary>
        /// Returns the file modified date
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public DateTime GetModifiedDate(string folder, string fileName)
        {
            try
            {
                FileInfo info = new FileInfo(Path.Combine(folder, fileName));
                // For a missing file FileInfo returns the default time of 1601-01-01 instead of
                // throwing.
                return info.LastWriteTime;
            }
            catch (Exception e)
            {
                throw new ApplicationException(string.Format(Strings.DicomFileSystem0006, Path.Combine(folder, fileName)), e);
            }
        }

        /// <summary>
        /// Gets the file from the archive
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public byte[] GetDicomFileData(string folder, string fileName)
        {
            string fullName = Path.Combine(folder, fileName);
            try
            {
                return File.ReadAllBytes(fullName);
            }
            catch (Exception e)
            {
                throw new ApplicationException(string.Format(Strings.DicomFileSystem0007, fullName), e);
            }
        }

        /// <summary>
        /// Gets the file from the archive
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public byte[] GetDicomFileData(string folder, string fileName, int offset, int size)
        {
            string fullName = Path.Combine(folder, fileName);
            try
            {
                using (FileStream stream = File.OpenRead(fullName))
                {
                    // Returns fewer than size bytes near the end of the file; e.g. a 1000-byte
                    // file with offset 900 and size 500 gives 100 bytes.
                    byte[] data = new byte[Math.Min(size, stream.Length - offset)];
                    stream.Seek(offset, SeekOrigin.Begin);
                    stream.Read(data, 0, data.Length);
                    return data;
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException(string.Format(Strings.DicomFileSystem0007, fullName), e);
            }
        }

        public Stream GetDicomFileStream(string folder, string fileName)
        {
            // The caller owns the returned stream and must dispose of it.
            return File.OpenRead(Path.Combine(folder, fileName));
        }

        public string[] GetDeletedFiles(string path)
        {
            // Searches for files ending in ".deleted" in the given folder and every folder below
            // it.
            return Directory.GetFiles(path, string.Format(Strings.DicomFileSystem0010, "deleted"), SearchOption.AllDirectories);
        }

        /// <summary>
        /// Gets an array of Strings representing the names (not full path) of all
        /// sub-directories of the deleted images folder.
        /// </summary>
        /// <returns> An array of Strings containing the folders </returns>
        public string[] GetDeletedDirectories()
        {
            List<string> directories = new List<string>();

            // Only day folders that hold at least one file directly are returned, as full paths
            // rather than bare names.
            foreach (string subDir in Directory.GetDirectories(this.DeletedImagesDirectory))
            {
                foreach (string file in Directory.EnumerateFiles(subDir))
                {
                    directories.Add(subDir);
                    break;
                }
            }
            return directories.ToArray();
        }

        /// <summary>
        /// Deletes a disk file
        /// </summary>
        /// <param name="file"></param>
        /// <param name="recoverable"></param>
        public void DeleteFile(string file, bool recoverable)
        {
            // Deletion that cannot be undone throws any IO error directly, without wrapping.
            if (!recoverable)
            {
                File.Delete(file);
                return;
            }

            try
            {
                if (File.Exists(file))
                {
                    // Create a sub-directory in the deleted folder with a name equal to todayʼs date
                    string subFolder = Path.Combine(DeletedImagesDirectory, DateTime.Now.ToString("MM-dd-yy"));
                    Directory.CreateDirectory(subFolder);

                    // Create a destination filename with the same name only with the ".deleted" extension
                    string dest = Path.Combine(subFolder, Path.GetFileName(Path.ChangeExtension(file, "deleted")));

                    // Make sure the destination file doesn't exist, if so then delete it
                    if (File.Exists(dest))
                    {
                        File.Delete(dest);
                    }

                    // Move the source file to the destination directory, setting the extension to ".deleted"
                    File.Move(file, dest);
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException(string.Format(Strings.DicomFileSystem0009, file), e);
            }
        }

        /// <summary>
        /// Deletes a directory
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="recoverable"></param>
        public void DeleteDirectory(string directory, bool recoverable)
        {
            if (!Directory.Exists(directory))
                return;

            if (!recoverable)
            {
                Directory.Delete(directory, true);
                return;
            }

            try
            {
                // Only .dcm files are kept for recovery; every other file under the folder is lost
                // by the recursive delete that follows.
                foreach (string r in Directory.GetFiles(directory, string.Format(Strings.DicomFileSystem0010, DicomFileExtension), SearchOption.AllDirectories))
                {
                    DeleteFile(r,recoverable);
                }
                Directory.Delete(directory, true);
            }
            catch (Exception e)
            {
                throw new ApplicationException(string.Format(Strings.DicomFileSystem0011, directory), e);
            }
        }

        #endregion

        #region Validation

        private void VerifyPathName(params string[] names)
        {
            foreach (string folder in names)
            {
                bool safe = true;

                // Null and empty names fail, as do names such as "." and "..", which could point
                // outside the intended folder.
                if (folder == null || folder.Length == 0)
                {
                    safe = false;
                }
                else if ((folder.StartsWith(".")) || folder.EndsWith(".")) // "." and ".." are bad folder names!
                {
                    safe = false;
                }
                
                if(!safe)
                    throw new ApplicationException("This information ("+folder+") cannot be safely used as a folder " +
                        "name for storing images. Please contact customer support.");
            }
        }

        #endregion

        #region Delegates

        public delegate bool GroupPredicate(string groupName);
        public delegate bool PatientPredicate(string groupName, string patientID);
        public delegate bool StudyPredicate(string groupName, string patientID, string studyUID);
        public delegate bool DatasetPredicate(string groupName, string patientID, string studyUID, string seriesUID,
                                              int instance);
        public delegate void ItemAction(string itemPath);

        #endregion Delegates

        /// <summary>
        /// Dicom File Extension.
        /// </summary>
        public string DicomFileExtension = "dcm";
    }
}
