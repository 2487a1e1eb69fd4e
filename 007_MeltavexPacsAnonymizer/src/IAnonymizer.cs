using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.Anonymizer
{
    /// <summary>
    /// The anonymizer, reached remotely as <see cref="ServiceNames.AnonymizationService"/> or loaded
    /// in process: turns studies into teaching files and anonymizes single images.
    /// </summary>
    public interface IAnonymizer
    {
        /// <summary>
        /// Copies the study into an anonymized teaching-file study described by the map entry.
        /// </summary>
        void AnonymizeStudyUidToTeachingStudy(string studyUid, TeachingFileMapInfo tfmi);

        /// <summary>
        /// Creates or updates the teaching-file map entry.
        /// </summary>
        void UpdateTeachingFileMap(TeachingFileMapInfo tfmi);

        /// <summary>
        /// Returns an anonymized copy of one image.
        /// </summary>
        DicomFile AnonymizeImage(AnonymizeImageObject anonymizeImageObj);
    }
}
