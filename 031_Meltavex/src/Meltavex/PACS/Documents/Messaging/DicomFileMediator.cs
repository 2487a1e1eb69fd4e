using Meltavex.Common.DicomData;
using Meltavex.Shared.Messaging;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;

namespace Meltavex.Pacs.Documents.Messaging
{
    /// <summary>
    /// Payload posted when a DICOM file finishes loading.
    /// </summary>
    public class DicomFileLoadedMessage
    {
        ///<summary>
        /// Sets or gets a reference to the DICOM File that was just loaded.
        ///</summary>
        public  DicomFileDocument Document;

        ///<summary>
        /// Sets or gets a reference to the Study UID for the DICOM File that was just loaded.
        /// </summary>
        public  string StudyUID;
    }

    /// <summary>
    /// The mediator will define all DICOM file mediator message type.
    /// </summary>
    public sealed class DicomFileMediator : Mediator<DicomFileMessages>
    {
        // The instance of the DICOM File mediator.
        private static readonly DicomFileMediator _dicomFileMediator = new DicomFileMediator();

        #region Properties
        /// <summary>
        /// Returns the instance of the DICOM File mediator object.
        /// </summary>
        public static DicomFileMediator Instance
        {
            get { return _dicomFileMediator; }
        }

        #endregion
        #region Initialization
        /// <summary>
        /// We are making this private so this singleton can not be instantiated outside this mediator
        /// </summary>
        private DicomFileMediator()
        {
            // Message watching is off for this mediator; the prefix labels its messages.
            WatchMessages = false;
            MessagePrefix = "Dicom File Mediator";
        }
        #endregion
    }
}
