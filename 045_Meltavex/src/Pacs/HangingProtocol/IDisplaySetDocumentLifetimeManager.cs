/*
 * Disposable manager that receives display set content controllers through add, remove and clear,
 * and exposes display set documents as an observable collection.
 */
using System;
using System.Collections.Generic;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.HangingProtocol
{
    interface IDisplaySetDocumentLifetimeManager :
        IDisposable
    {
        IObservableEnumerable<DisplaySetDocumentViewModel> DisplaySetDocuments { get; }
        IEnumerable<IDisplaySetContentController> DisplaySetContentControllers { get; }

        void AddDisplaySetContentController(IDisplaySetContentController controller);
        void RemoveDisplaySetContentController(IDisplaySetContentController controller);
        void ClearDisplaySetContentControllers();
    }
}
