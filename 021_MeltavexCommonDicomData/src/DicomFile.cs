namespace Meltavex.Common.DicomData {
    using System;
    using System.IO;
    using System.ComponentModel;
    using Meltavex.Common.ComponentModel;
    using Meltavex.Common.DicomData.Iod;

    /// <summary>
    /// This class represents a dicom file containing meta infomration and dataset.
    /// </summary>
    public sealed partial class DicomFile : IDisposable, INotifyPropertyChanged, ILockable {
        private static CharacterSet s_characterSet;
        private static readonly string s_tempFolder;

        private FileStream m_fileStream;
        private MetaDataIod m_metaData;
        private ElementList m_dataSet;
        private bool m_datasetOwned = true;
        private uint m_dataSetStartTag;
        private uint m_dataSetEndTag = uint.MaxValue;
        private bool m_enforceEvenByteSize;
        private bool m_vrToggle;
        private string m_fileName = string.Empty;
        private IVrDictionary m_privateDictionary;
        private LockState m_lockState;

        static DicomFile() {
            s_characterSet = new CharacterSet();

            s_tempFolder = string.Empty;
            s_tempFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Meltavex\Temp");
            if (!Directory.Exists(s_tempFolder)) {
                try {
                    Directory.CreateDirectory(s_tempFolder);
                }
                catch {
                    s_tempFolder = string.Empty;
                }
            }
        }

        #region Construction/Tear Down
        /// <summary>
        ///  Construct an empty dicom file
        /// </summary>
        public DicomFile() {
            PrivateDictionary = Dicom.NRDictionary;
            m_lockState = new LockState();
            m_lockState.PropertyChanged += this.OnSelfPropertyChanged;
            m_metaData = new MetaDataIod();
            m_metaData.Tsn = WellKnownTSNs.ImplicitVrLittleEndian;
            m_dataSet = new ElementList();
        }

        /// <summary>
        /// Construct a dicom file from the byte stream
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="useDeferredStreams"></param>
        /// <param name="dataSetStartTag"></param>
        /// <param name="dataSetEndTag"></param>
        public DicomFile(string filename, bool useDeferredStreams, uint dataSetStartTag, uint dataSetEndTag) {
            PrivateDictionary = Dicom.NRDictionary;
            m_lockState = new LockState();
            m_lockState.PropertyChanged += this.OnSelfPropertyChanged;
            m_dataSetStartTag = dataSetStartTag;
            m_dataSetEndTag = dataSetEndTag;
            this.Open(filename, useDeferredStreams);
        }

        /// <summary>
        /// Construct a dicom file using the given lead in meta header
        /// </summary>
        /// <param name="meta"></param>
        public DicomFile(MetaDataIod meta) {
            PrivateDictionary = Dicom.NRDictionary;
            m_lockState = new LockState();
            m_lockState.PropertyChanged += this.OnSelfPropertyChanged;
            m_metaData = meta;
        }

        public DicomFile(MetaDataIod meta, string fname) {
            if (meta == null) {
                throw new ArgumentNullException("meta");
            }
            PrivateDictionary = Dicom.NRDictionary;
            m_lockState = new LockState();
            m_lockState.PropertyChanged += this.OnSelfPropertyChanged;
            m_metaData = meta;
            FileStream = new FileStream(fname, FileMode.CreateNew, FileAccess.ReadWrite);
            StreamWriter writer = new StreamWriter (FileStream, WellKnownTSNs.ExplicitVrLittleEndian);
            writer.Write (m_metaData.Preamble.ToArray());
            writer.Write ("DICM");
            writer.Write (m_metaData.BaseElementList);
            m_fileName = fname;
        }

        /// <summary>
        /// Deserialize from the file specifed by 'filename'
        /// </summary>
        /// <param name="filename"></param>
        public DicomFile(string filename) {
            m_lockState = new LockState();
            m_lockState.PropertyChanged += this.OnSelfPropertyChanged;
            PrivateDictionary = Dicom.NRDictionary;
            Open(filename);
        }
        #endregion // Construction/Tear Down

        #region Properties
        /// <summary>
        /// Gets a read/write reference to the underlying FileStream.
        /// </summary>
        public FileStream FileStream {
            get { return m_fileStream; }
            private set {
                if (value != m_fileStream) {
                    m_fileName = string.Empty;
                    if ((m_fileStream = value) != null) {
                        m_fileName = m_fileStream.Name;
                    }
                    OnPropertyChanged("BaseStream");
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets the data set.
        /// </summary>
        public ElementList DataSet {
            get { return m_dataSet; }
            set {
                if (value != m_dataSet) {
                    if (value == null) {
                        Element instanceUidElement = m_dataSet.Get(0x00080018u);
                        if (instanceUidElement != null) {
                            object instanceUid = instanceUidElement.GetValue(0);
                            if (instanceUid != null) {
                                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                                System.Diagnostics.Trace.WriteLine(string.Format("Dataset is being set to null. InstanceUID = {0}\r\nStack: {1}", instanceUid.ToString(), st.ToString()));
                            }
                        }
                    }

                    if (m_dataSet != null) {
                        if (DatasetOwned) {
                            m_dataSet.Dispose();
                        }
                        m_dataSet = null;
                    }
                    if ((m_dataSet = value) != null) {
                        m_dataSet.Sort();
                    }
                    OnPropertyChanged("DataSet");
                }
            }
        }

        public bool DatasetOwned {
            get { return m_datasetOwned; }
            set {
                if (value != m_datasetOwned) {
                    m_datasetOwned = value;
                    OnPropertyChanged("DatasetOwned");
                }
            }
        }

        /// <summary>
        /// Gets or sets the start tag from which the data set was read.
        /// </summary>
        public uint DataSetStartTag {
            get { return m_dataSetStartTag; }
            set {
                if (value != m_dataSetStartTag) {
                    m_dataSetStartTag = value;
                    OnPropertyChanged("DataSetStartTag");
                }
            }
        }

        /// <summary>
        /// Gets or sets the last tag read from the stream.
        /// </summary>
        public uint DataSetEndTag {
            get { return m_dataSetEndTag; }
            set {
                if (value != m_dataSetEndTag) {
                    m_dataSetEndTag = value;
                    OnPropertyChanged("DataSetEndTag");
                }
            }
        }

        /// <summary>
        /// Gets or sets the even byte size element enforcement.
        /// </summary>
        public bool EnforceEvenByteSize {
            get { return m_enforceEvenByteSize; }
            set {
                if (value != m_enforceEvenByteSize) {
                    m_enforceEvenByteSize = value;
                    OnPropertyChanged("EnforceEvenByteSize");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Meta Header information.
        /// </summary>
        public MetaDataIod MetaData {
            get { return m_metaData; }
            set {
                if (value != m_metaData) {
                    m_metaData = value;
                    OnPropertyChanged("MetaData");
                }
            }
        }

        /// <summary>
        /// Gets the name of the source file this dicom file represents.
        /// </summary>
        public string Name {
            get { return (FileStream != null) ? FileStream.Name : string.Empty; }
        }

        /// <summary>
        /// Gets or sets the private dictionary this dicom file uses when deserializing.
        /// </summary>
        public IVrDictionary PrivateDictionary {
            get { return m_privateDictionary; }
            set {
                if (value != m_privateDictionary) {
                    m_privateDictionary = value;
                    OnPropertyChanged("PrivateDictionary");
                }
            }
        }

        public bool VRToggle {
            get { return m_vrToggle; }
            set {
                if (value != m_vrToggle) {
                    m_vrToggle = value;
                    OnPropertyChanged("VRToggle");
                }
            }
        }

        /// <summary>
        /// Gets whether the data set has been moved out to a temporary file.
        /// </summary>
        public bool IsUnloaded {
            get { return DataSet != null && DataSet.IsUnloaded; }
        }
        #endregion // Properties

        #region Events
        public event EventHandler Closed;

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion // Events

        #region IDisposable Members

        /// <summary>
        /// Disposes of this file and closes the underlying FileStream.
        /// </summary>
        public void Dispose() {
            Dispose (true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing) {
            if (disposing) {
                Close();
            }
        }
        #endregion // IDisposable Members

        #region Methods

        #region Public Methods

        /// <summary>
        /// Closes the file and underlying stream.
        /// </summary>
        public void Close() {
            FreeMembers();
            OnClosed();
        }

        /// <summary>
        /// Opens the underlying file stream for reading.
        /// </summary>
        /// <param name="s">A stream from which to read.</param>
        public void Open(Stream s) {
            if (s == null) {
                throw new ArgumentNullException("s");
            }

            FreeMembers();
            Deserialize(s, false, int.MaxValue, PrivateDictionary, EnforceEvenByteSize);
        }

        public void Open(string filename) {
            Open(filename, true);
        }
        /// <summary>
        /// Opens the specified name dicom file.
        /// </summary>
        /// <param name="filename">A dicom file path.</param>
        public void Open(string filename, bool useDeferredStreams) {
            FreeMembers();
            FileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            Deserialize(FileStream, useDeferredStreams, PrivateDictionary, EnforceEvenByteSize);
            m_fileName = filename;
        }

        /// <summary>
        /// Saves the underlying data to the specified stream.  The underlying
        /// FileStream, if any, is not altered.
        /// </summary>
        /// <param name="s">A stream to which to serialize the dicom file meta header and dataset.</param>
        public void Save(Stream s) {
            if (MetaData == null) {
                throw new SystemException ("Missing required meta header");
            }

            if (DataSet == null) {
                throw new SystemException ("Missing required data set");
            }

            StreamWriter writer = new StreamWriter (s, WellKnownTSNs.ExplicitVrLittleEndian);
            writer.Write (MetaData.Preamble.ToArray());
            writer.Write ("DICM");
            MetaData.BaseElementList.Sort();
            writer.Write (MetaData.BaseElementList);

            DataSet.Sort();
            StreamWriter streamWriter;
            if (MetaData.Tsn == WellKnownTSNs.DeflatedExplicitVRLittleEndian) {
                streamWriter = new StreamWriter(new System.IO.Compression.DeflateStream(s, System.IO.Compression.CompressionMode.Compress, true), MetaData.Tsn);
            } else
                streamWriter = new StreamWriter(s, MetaData.Tsn);
            streamWriter.EmitExplicitGroupLength = false;
            streamWriter.EmitExplicitSequenceLength = false;
            streamWriter.EmitExplicitSequenceItemLength = false;
            streamWriter.EmitPixelDataOffsetTable = !MetaData.Tsn.Compressed;
            streamWriter.Write (DataSet);
        }

        public void Save() {
            if (string.IsNullOrEmpty(Name)) {
                throw new ApplicationException("Unable to Save new file");
            }
            else if (FileStream.Name.Length == 0) {
                throw new ApplicationException("Unable to Save new file");
            }
            else {
                string tempFileName = "";
                string origFileName = Name;

                // This function assumes the file is being saved to the same place
                // that it was opened from.  For this reason this function can't use
                // the base SaveAs/Save functions that take in a filename as a parameter.
                // When using the base SaveAs/Save functions internally the function
                // assumes that this DicomFile object is now pointing to the new saved file.
                try {
                    // Get the name of a temporary file to save to. This will create an empty
                    // 0 byte file as well
                    tempFileName = Path.GetTempFileName();
                    // Delete the 0 byte file
                    File.Delete(tempFileName);

                    // Call SaveAs so that this dicom object contains the right dicom data
                    SaveAs(tempFileName);
                    // Close the file so we can perform file manipulation on it
                    Close();
                    // Delete the old file
                    File.Delete(origFileName);
                    // Move the temporary file to the place of the file spot that the old file lived
                    File.Move(tempFileName, origFileName);
                    // set tempFileName to an empty string because the file doesn't exist anymore, so there is no need to delete it
                    tempFileName = "";

                    // Open the file and restore the dicom object to the state that it was in when save was called
                    Open(origFileName);

                }
                catch (Exception) {
                    // check to see if the temporary file exists, and delete it if it does
                    if (tempFileName.Length > 0 && File.Exists(tempFileName)) {
                        File.Delete(tempFileName);
                    }

                    // Rethrow the errors that were found
                    throw;
                }
            }
        }

    public void SaveAs(string filename) {
        SaveAs(filename, false, true);
    }
    public void SaveAs(string filename, bool emitExplicitSequenceLength, bool emitPixelDataOffsetTable) {
            if (MetaData == null) {
                throw new SystemException ("Missing required meta header");
            }

            if (DataSet == null) {
                throw new SystemException ("Missing required data set");
            }
            Stream fileStream = null;
            try {
                fileStream = new FileStream (filename, FileMode.Create, FileAccess.ReadWrite);
                StreamWriter writer = new StreamWriter (fileStream, WellKnownTSNs.ExplicitVrLittleEndian);
                writer.Write (MetaData.Preamble.ToArray());
                writer.Write ("DICM");
                MetaData.BaseElementList.Sort();
                writer.Write (MetaData.BaseElementList);

                DataSet.Sort();
                StreamWriter streamWriter;
                if (m_metaData.Tsn == WellKnownTSNs.DeflatedExplicitVRLittleEndian) {
                    fileStream = new System.IO.Compression.DeflateStream(fileStream, System.IO.Compression.CompressionMode.Compress, false);
                    streamWriter = new StreamWriter (fileStream, MetaData.Tsn);
                } else {
                    streamWriter = new StreamWriter (fileStream, MetaData.Tsn);
                }
                streamWriter.EmitExplicitSequenceLength = emitExplicitSequenceLength;
                streamWriter.EmitPixelDataOffsetTable = emitPixelDataOffsetTable;
                streamWriter.Write (DataSet);
                fileStream.Close();
                fileStream = null;
            }
            catch (Exception) {
                if (fileStream != null) {
                    fileStream.Close();
                    fileStream = null;
                    File.Delete(filename);
                }
                throw;
            }
        }

        public void SaveAsSecondaryCapture(string filename) {
            FixupForSecondaryCapture (DataSet);
            SaveAs (filename);
        }

        public void SaveAsSecondaryCapture(Stream stream) {
            FixupForSecondaryCapture (DataSet);
            Save (stream);
        }

        public void Lock() {
            m_lockState.Lock();
        }

        public void Unlock() {
            m_lockState.Unlock();
        }

        /// <summary>
        /// Moves the data set out to a temporary file.
        /// </summary>
        public void Unload() {
            if (IsUnloaded) {
                throw new InvalidOperationException("DicomFile has already been unloaded.");
            }
            if (!string.IsNullOrEmpty(s_tempFolder)) {
                SOPCommonModuleIOD sopCommon = new SOPCommonModuleIOD(DataSet);
                Stream tempStream = File.Open(Path.Combine(s_tempFolder, string.Format("{0}.dft", sopCommon.SOPInstanceUID.AsString)), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
                ((IUnloadable)DataSet).Unload(tempStream);
            }
        }

        #endregion // Public Methods

        #region Private Methods
        private void OnClosed() {
            if (Closed != null) {
                Closed(this, EventArgs.Empty);
            }
        }

        private void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnSelfPropertyChanged(object sender, PropertyChangedEventArgs e) {
            OnPropertyChanged("IsLocked");
        }
        #endregion // Private Methods

        #endregion // Methods
    }
}
