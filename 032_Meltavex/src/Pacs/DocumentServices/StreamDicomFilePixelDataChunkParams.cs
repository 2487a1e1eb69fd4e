using Meltavex.Pacs.ComponentModel;
using Meltavex.PACS.Data;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Provides information used by the <see cref="StreamDicomFilePixelDataChunk"/> service.
    /// </summary>
    public sealed class StreamDicomFilePixelDataChunkParams : ExecutableParams<byte[]>
    {
        /// <summary>
        /// These identifiers form the same dataset key fields that the file load builds from its
        /// parameters.
        /// </summary>
        private string _studyUID;
        private string _seriesUID;
        private string _modality;
        private string _patientID;
        private string _patientGroup;
        private int _instanceNumber;
        private string _sopInstanceUID;
        /// <summary>
        /// Frame and chunk are unsigned, so negative indexes cannot be expressed.
        /// </summary>
        private uint _frame;
        /// <summary>
        /// This is the index of the pixel data chunk to fetch within the selected frame.
        /// </summary>
        private uint _chunk;
        /// <summary>
        /// Data source read for this chunk; unlike the file load, there is no cache data source
        /// alternative.
        /// </summary>
        private DataSource _ds;

        /// <summary>
        /// Gets or sets a value indicating the study unique identifier.
        /// </summary>
        /// <value>The study unique identifier.</value>
        public string StudyUID
        {
            get { return _studyUID; }
            set { _studyUID = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the series unique identifier.
        /// </summary>
        /// <value>The series unique identifier.</value>
        public string SeriesUID
        {
            get { return _seriesUID; }
            set { _seriesUID = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the modality of the image.
        /// </summary>
        /// <value>The modality.</value>
        public string Modality
        {
            get { return _modality; }
            set { _modality = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the patient identifier.
        /// </summary>
        /// <value>The patient identifier.</value>
        public string PatientID
        {
            get { return _patientID; }
            set { _patientID = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating patient group.
        /// </summary>
        /// <value>The patient group.</value>
        public string PatientGroup
        {
            get { return _patientGroup; }
            set { _patientGroup = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating instance number (aka image number).
        /// </summary>
        /// <value>The instance number.</value>
        public int InstanceNumber
        {
            get { return _instanceNumber; }
            set { _instanceNumber = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the SOP instance unique identifier.
        /// </summary>
        /// <value>The SOP instance unique identifier.</value>
        public string SOPInstanceUID
        {
            get { return _sopInstanceUID; }
            set { _sopInstanceUID = value; }
        }

        /// <summary>
        /// Gets or sets the frame.
        /// </summary>
        /// <value>The frame.</value>
        public uint Frame
        {
            get { return _frame; }
            set { _frame = value; }
        }
        
        /// <summary>
        /// Gets or sets the chunk.
        /// </summary>
        /// <value>The chunk.</value>
        public uint Chunk
        {
            get { return _chunk; }
            set { _chunk = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the data source from which to retrieve the image.
        /// </summary>
        /// <value>The data source.</value>
        public DataSource Datasource
        {
            get { return _ds; }
            set { _ds = value; }
        }
    }
}
