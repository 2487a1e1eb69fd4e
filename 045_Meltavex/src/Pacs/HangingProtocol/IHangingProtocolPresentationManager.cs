/*
 * Disposable manager that receives display set content controllers through add, remove and clear
 * for a settable presentation group; it exposes those controllers and an observable collection of
 * display set documents.
 */
using System;
using System.Collections.Generic;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.HangingProtocol
{
    interface IHangingProtocolPresentationManager : IDisposable
    {
        DisplaySetPresentationGroupDefinitionViewModel DisplaySetPresentationGroup { get; set; }
        /// <summary>
        /// A plain enumerable, while the documents below are observable.
        /// </summary>
        IEnumerable<IDisplaySetContentController> DisplaySetContentControllers { get; }
        IObservableEnumerable<DisplaySetDocumentViewModel> DisplaySetDocuments { get; }

        void AddDisplaySetContentController(IDisplaySetContentController contentController);
        void RemoveDisplaySetContentController(IDisplaySetContentController contentController);
        void ClearDisplaySetContentControllers();
    }
}
