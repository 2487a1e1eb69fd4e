/*
 * Anonymizes a study with replacement names and description, uploads it with teaching file map
 * info and returns a string; a second call inserts or updates the teaching file map.
 */
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.Anonymizer;

namespace Meltavex.Applications.PacsViewer.Interfaces
{
    public interface IStudyAnonymizer
    {
        string AnonymizeAndUploadToServer(StudyDocumentViewModel study, TeachingFileMapInfo tfmi, string patientFirstName, string patientLastName,
            string studyDescription, string createdFirstName, string createdLastName, bool includeAllImages);

        void InsertUpdateTeachingFileMap(StudyDocumentViewModel study, TeachingFileMapInfo tfmi);
    }
}
