using Meltavex.Pacs.ComponentModel;
using Meltavex.PACS.Data;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// A <see cref="Request"/> to the <see cref="StreamDicomFilePixelDataChunk"/> service to retreive a pixel data chunk from 
    /// a specifc DicomFile.
    /// </summary>
    public sealed class StreamDicomFilePixelDataChunkRequest : Request
    {
        /// <summary>
        /// All request state lives in this params object.
        /// </summary>
        private StreamDicomFilePixelDataChunkParams _p;

        /// <summary>
        /// Default constructor
        /// </summary>
        public StreamDicomFilePixelDataChunkRequest()
            : base()
        {
            // The params are created here so the forwarding properties never meet a null.
            _p = new StreamDicomFilePixelDataChunkParams();
        }

        /// <summary>
        /// Gets or sets the UID for the study containing the image to retrieve.
        /// </summary>
        /// <value>The study UID.</value>
        public string StudyUID
        {
            get { return _p.StudyUID; }
            set { _p.StudyUID = value; }
        }

        /// <summary>
        /// Gets or sets the UID for the series reference by the image to retrieve.
        /// </summary>
        /// <value>The series UID.</value>
        public string SeriesUID
        {
            get { return _p.SeriesUID; }
            set { _p.SeriesUID = value; }
        }

        /// <summary>
        /// Gets or sets Modality.
        /// </summary>
        /// <value>The modality.</value>
        public string Modality
        {
            get { return _p.Modality; }
            set { _p.Modality = value; }
        }

        /// <summary>
        /// Gets or sets the PatientID for which to retrieve the image.
        /// </summary>
        /// <value>The patient ID.</value>
        public string PatientID
        {
            get { return _p.PatientID; }
            set { _p.PatientID = value; }
        }
         
        /// <summary>
        /// Gets or sets the PatientGroup for which to retrieve the image.
        /// </summary>
        /// <value>The patient group.</value>
        public string PatientGroup
        {
            get { return _p.PatientGroup; }
            set { _p.PatientGroup = value; }
        }

        /// <summary>
        /// Gets or sets the instance number of the image to retrieve.
        /// </summary>
        /// <value>The instance number.</value>
        public int InstanceNumber
        {
            get { return _p.InstanceNumber; }
            set { _p.InstanceNumber = value; }
        }

        /// <summary>
        /// Gets or sets the UID for the specfic DICOM file.
        /// </summary>
        /// <value>The SOP instance UID.</value>
        public string SOPInstanceUID
        {
            get { return _p.SOPInstanceUID; }
            set { _p.SOPInstanceUID = value; }
        }
      
        /// <summary>
        /// Gets or sets the image frame to retrieve.
        /// </summary>
        /// <value>The frame.</value>
        public uint Frame
        {
            // Frame and Chunk together pick one pixel data piece of the image.
            get { return _p.Frame; }
            set { _p.Frame = value; }
        }

        /// <summary>
        /// Gets or sets the chunk to retrieve.
        /// </summary>
        /// <value>The chunk.</value>
        public uint Chunk
        {
            get { return _p.Chunk; }
            set { _p.Chunk = value; }
        }
        /// <summary>
        /// Gets or sets the DataSource.
        /// </summary>
        public DataSource Datasource
        {
            get { return _p.Datasource; }
            set { _p.Datasource = value; }
        }

        /// <summary>
        /// Gets the parameters for the <see cref="StreamDicomFilePixelDataChunk"/> service.
        /// </summary>
        /// <value>A <see cref="StreamDicomFilePixelDataChunkParams"/> object.</value>
        public override object ExecutableParameters
        {
            // The same params instance is returned on every call; the executable writes its byte
            // array result there.
            get { return _p; }
        }
    }
}
