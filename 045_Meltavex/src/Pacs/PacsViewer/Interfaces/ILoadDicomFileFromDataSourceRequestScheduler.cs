/*
 * Request scheduler that also accepts studies to add to, or remove from, its loading studies.
 */
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.RequestProcessor;

namespace Meltavex.Pacs.PacsViewer.Interfaces
{
    interface ILoadDicomFileFromDataSourceRequestScheduler : IRequestScheduler
    {
        void AddLoadingStudy( StudyDocumentViewModel study );

        void RemoveLoadingStudy( StudyDocumentViewModel study );
    }
}
