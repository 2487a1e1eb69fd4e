/*
 * Disposable controller holding studies and image set content controllers, each managed through
 * add, remove and clear, and exposing both as plain enumerables.
 */
using System;
using System.Collections.Generic;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Pacs.HangingProtocol
{
    interface IStudyAssignmentController : IDisposable
    {
        IEnumerable<StudyDocumentViewModel> Studies { get; }
        IEnumerable<IImageSetContentController> ImageSetContentControllers { get; }
        void AddImageSetContentController( IImageSetContentController controller );
        void RemoveImageSetContentController( IImageSetContentController controller );
        void ClearImageSetContentControllers();
        /// <summary>
        /// The study methods mirror the controller methods above them.
        /// </summary>
        void AddStudy( StudyDocumentViewModel study );
        void RemoveStudy( StudyDocumentViewModel study );
        void ClearStudies();

    }

}
