/*
 * Internal contract that loads studies related to a given study document.
 */
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Pacs.PacsViewer.Interfaces
{
    internal interface IClassicPresenterRelatedStudyLoader
    {
        void LoadRelatedStudies(StudyDocumentViewModel study);
    }
}
