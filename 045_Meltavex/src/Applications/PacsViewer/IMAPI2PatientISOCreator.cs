/*
 * Builds a Joliet and ISO 9660 disc image of the staging directory with the Windows IMAPI2
 * file-system-image COM object and writes it to an .iso file. Initialize or CheckForDisc creates
 * the shared MsftFileSystemImage. BurnCD adds the staging tree and copies the finished image
 * stream to FilePath plus FileName. EndCDCreation releases file locks and the COM object. COM
 * failures while adding content are rethrown as IMAPI2Exception, with a message looked up by
 * HRESULT.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using IMAPI2;
using IMAPI2.Interop;

namespace Meltavex.Applications.PacsViewer
{
    internal class IMAPI2PatientISOCreator : PatientCDCreator
    {
        #region Nested Classes

        /// <summary>
        /// Wraps a COMException from IMAPI2, keeping its HRESULT as the error code and swapping the
        /// message for a resource string when the code is a known IMAPI2 error.
        /// </summary>
        public class IMAPI2Exception : COMException
        {
            public IMAPI2Exception(COMException innerException)
                : base(DeriveImapiErrorMessage(innerException.ErrorCode, innerException.Message), innerException.ErrorCode)
            {
            }

            /// <summary>
            /// Returns the resource string named after the IMAPI2ExceptionCodes member matching
            /// hResult, or defaultMessage when no member matches; the signed HRESULT bits are
            /// reinterpreted as uint to compare against the enum values.
            /// </summary>
            private static string DeriveImapiErrorMessage(int hResult, string defaultMessage)
            {
                var result = defaultMessage;
                if (Enum.IsDefined(typeof (IMAPI2ExceptionCodes), (uint) hResult))
                {
                    // The lookup uses the invariant culture, and ResourceManager.GetString returns
                    // null when no resource has that name.
                    result = IMAPI2ErrorStrings.ResourceManager.GetString(((IMAPI2ExceptionCodes)(uint) hResult).ToString(), System.Globalization.CultureInfo.InvariantCulture);
                }

                return result;
            }
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// The one image object every step shares; it is created lazily and set back to null when
        /// released, so null means no live COM object.
        /// </summary>
        private IMAPI2.Interop.MsftFileSystemImage _fileSystemImage;
        private String tempImageDir;
        private bool _cancel = false;
        /// <summary>
        /// Output file name joined to FilePath in BurnCD; the burn service replaces it with the
        /// name picked in its save dialog.
        /// </summary>
        private string _fileName = "PatientCD.iso";
        #endregion

        #region Properties

        public bool Cancel
        {
            get { return _cancel; }
            set { lock (this) { _cancel = value; } }
        }

        public string FileName
        {
            set { _fileName = value; }
            get { return _fileName; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates and immediately releases an MsftFileSystemImage only to learn whether the IMAPI2
        /// COM class can be instantiated; on failure the instance is disposed and the exception
        /// reaches the caller.
        /// </summary>
        public IMAPI2PatientISOCreator()
        {
            try
            {
                // Intentionally just testing for a COM exception if the class can't be created.
                _fileSystemImage = new MsftFileSystemImage();
                if (Marshal.IsComObject(_fileSystemImage)) Marshal.ReleaseComObject(_fileSystemImage);
                _fileSystemImage = null;
            }
            catch (Exception )
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Releases the COM image object regardless of the disposing flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            CleanUpComObjects();
        }

        #endregion

        #region Method Overrides

        /// <summary>
        /// Reuses an image already created by CheckForDisc; defaults are chosen for the disk media
        /// type, then Joliet and ISO 9660 are both requested and the volume label is fixed.
        /// </summary>
        public override void Initialize()
        {
            if (_fileSystemImage == null)
            {
                _fileSystemImage = new MsftFileSystemImage();
            }

            _fileSystemImage.ChooseImageDefaultsForMediaType(IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DISK);
            _fileSystemImage.FileSystemsToCreate = FsiFileSystems.FsiFileSystemJoliet | FsiFileSystems.FsiFileSystemISO9660;
            _fileSystemImage.VolumeName = "PatientISO";
        }

        protected override void AddFile(string fileOnHD, string fileOnCD, bool isImageFile)
        {

        }

        protected override void CheckDependencies()
        {

        }

        /// <summary>
        /// Recreates an empty ImageTemp folder; attributes are reset first because Directory.Delete
        /// fails on read-only files.
        /// </summary>
        protected override void CreateTempDirectory()
        {
            tempImageDir = Path.Combine(_stagingDir, "ImageTemp");
            if (Directory.Exists(tempImageDir))
            {
                foreach (string file in Directory.GetFiles(tempImageDir, "*", SearchOption.AllDirectories))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }
                Directory.Delete(tempImageDir, true);
            }
            
            Directory.CreateDirectory(tempImageDir);
        }

        /// <summary>
        /// Opens a file as a COM IStream and returns an HRESULT, where 0 is S_OK.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        static extern uint SHCreateStreamOnFile(string pszFile, uint grfMode, out IStream ppstm);

        /// <summary>
        /// Creates the image object when Initialize has not; only in this case is
        /// OnFileSystemImageUpdate subscribed to its Update event.
        /// </summary>
        protected override void CheckForDisc()
        {
            if (_fileSystemImage == null)
            {
                _fileSystemImage = new MsftFileSystemImage();
                _fileSystemImage.Update += OnFileSystemImageUpdate;
            }
        }

        /// <summary>
        /// _fileSystemImage must exist before this runs, since it is dereferenced without a check.
        /// </summary>
        protected override void BurnCD()
        {
            AddDirectory(_stagingDir, true);
            string fileName = Path.Combine(_filePath, _fileName);
            IStream resultStream = _fileSystemImage.CreateResultImage().ImageStream;

            if (resultStream != null)
            {
                System.Runtime.InteropServices.ComTypes.STATSTG stat;
                // Stat is called only for cbSize, the image length in bytes, which becomes the
                // copy count; STATFLAG_NONAME skips allocating the name.
                resultStream.Stat(out stat, (int)STATFLAG.STATFLAG_NONAME);
                
                IStream newfileStream;
                // STGM_CREATE with STGM_WRITE creates the file or truncates an existing one; if
                // the call does not return 0, the method returns without writing.
                if (SHCreateStreamOnFile(fileName, (uint)(STGM.STGM_CREATE | STGM.STGM_WRITE), out newfileStream) == 0 && newfileStream != null)
                {
                    // CopyTo writes the byte counts read and written through these pointers, so
                    // each needs room for a 64-bit value.
                    IntPtr pcbWritten=Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Int64)));
                    IntPtr pcbRead=Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Int64)));
                    try
                    {
                        resultStream.CopyTo(newfileStream, stat.cbSize, pcbRead, pcbWritten);
                        // Releasing and nulling the source inside the try means the finally block
                        // releases it only if an exception came first, never twice.
                        Marshal.ReleaseComObject(resultStream);
                        resultStream = null;
                        newfileStream.Commit((int)STGC.STGC_DEFAULT);
                    }
                    finally
                    {
                        Marshal.ReleaseComObject(newfileStream);
                        Marshal.FreeHGlobal(pcbWritten);
                        Marshal.FreeHGlobal(pcbRead);

                        if (resultStream != null)
                            Marshal.ReleaseComObject(resultStream);
                    }
                }
            }
        }

        /// <summary>
        /// Adds path's contents at the image root, so the folder itself is not on the image. With
        /// recurse, each subdirectory is added as a tree under its own name. Files directly in path
        /// are added whatever recurse is.
        /// </summary>
        public void AddDirectory(string path, bool recurse)
        {
            try
            {
                if (recurse)
                {
                    // Recursively add subdirectories
                    foreach (string directory in Directory.GetDirectories(path))
                    {
                        _fileSystemImage.Root.AddTree(directory, recurse);
                    }
                }

                // Add each file from the current directory
                foreach (string fileName in Directory.GetFiles(path))
                {
                    // Each file is opened for reading and passed to IMAPI2 as an IStream without
                    // being closed here.
                    _fileSystemImage.Root.AddFile(Path.GetFileName(fileName), AStream.ToIStream(File.OpenRead(fileName)));
                }
            }
            catch (Exception e)
            {
                if (e is COMException)
                {
                    throw new IMAPI2Exception((COMException)e.GetBaseException());
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// File locks are released through Root before CleanUpComObjects, because Root is
        /// unreachable once the field is null.
        /// </summary>
        protected override void EndCDCreation()
        {
            if (_fileSystemImage != null)
            {
                ReleaseFileLocks(_fileSystemImage.Root);
            }

            CleanUpComObjects();
        }

        /// <summary>
        /// FinalReleaseComObject drops all wrapper references at once; nulling the field makes a
        /// repeat call do nothing and lets Initialize or CheckForDisc create a new object.
        /// </summary>
        protected void CleanUpComObjects()
        {
            if (_fileSystemImage != null)
            {
                if (Marshal.IsComObject(_fileSystemImage)) Marshal.FinalReleaseComObject(_fileSystemImage);
                _fileSystemImage = null;
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Shows the current file name in the status text; any exception is logged at verbose level
        /// and swallowed rather than passed back to the COM event source.
        /// </summary>
        private void OnFileSystemImageUpdate([In, MarshalAs(UnmanagedType.IDispatch)] object sender, [In, MarshalAs(UnmanagedType.BStr)] string currentFile, [In] int copiedSectors, [In] int totalSectors)
        {
            try
            {
                if (!string.IsNullOrEmpty(currentFile))
                {
                    UpdateStatusText(String.Format(Strings.PatientCDCreator_AddFile, currentFile));
                }
            }
            catch (Exception e)
            {
                Meltavex.Instrumentation.Logging.Default.Verbose("Unable to report file system image update", e);
            }
        }

        #endregion
    }
}
