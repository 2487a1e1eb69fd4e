/*
 * Disposable controller for one time-based image set, with settable observable selectors and
 * studies that are added, removed or cleared; it exposes studies and DICOM files as observable
 * collections.
 */
using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.HangingProtocol
{
    interface IImageSetContentController : IDisposable
    {
        /// <summary>
        /// Settable, unlike the other collections, so a new selector set can be assigned.
        /// </summary>
        IObservableEnumerable<ImageSetSelectorDefinitionViewModel> ImageSetSelectors { get; set; }
        TimeBasedImageSetDefinitionViewModel TimeBasedImageSet { get; }

        IObservableEnumerable<StudyDocumentViewModel> Studies { get; }
        IObservableEnumerable<DicomFileDocument> DicomFiles { get; }
        
        void AddStudy( StudyDocumentViewModel study );

        void RemoveStudy( StudyDocumentViewModel study );

        void ClearStudies();
    }
}
