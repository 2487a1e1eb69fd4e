/*
 * Disposable manager configured with a study, a prior count, a presentation group and an image set
 * sequence; it exposes display set controllers and DICOM files.
 */
using System;
using System.Collections.Generic;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.HangingProtocol
{
    interface IHangingProtocolContentControlManager : IDisposable
    {
        StudyDocumentViewModel Study { get; set; }
        /// <summary>
        /// Unsigned, so a negative prior count cannot be set; zero is the lowest value.
        /// </summary>
        uint NumberOfPriorsToReference { get; set; }
        DisplaySetPresentationGroupDefinitionViewModel DisplaySetPresentationGroup { get; set; }
        IObservableEnumerable<ImageSetDefinitionViewModel> ImageSetsSequence { get; set; }
        IObservableEnumerable<IDisplaySetContentController> DisplaySetContentControllers { get; }
        IEnumerable<DicomFileDocument> DicomFiles { get; }
    }
}
