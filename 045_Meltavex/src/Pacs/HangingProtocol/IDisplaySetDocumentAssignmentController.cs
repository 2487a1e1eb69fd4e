/*
 * Disposable controller that holds display set documents for a presentation group, exposes
 * observable display set document maps, and maps a document onto a display set definition.
 */
using System;
using System.Collections.Generic;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.ComponentModel;


namespace Meltavex.Pacs.HangingProtocol
{
    interface IDisplaySetDocumentAssignmentController : IDisposable
    {
        DisplaySetPresentationGroupDefinitionViewModel DisplaySetPresentationGroup { get; set; }
        
        IObservableEnumerable<DisplaySetDocumentMap> DisplaySetDocumentMaps{ get; }
        
        IEnumerable<DisplaySetDocumentViewModel> DisplaySetDocuments { get; }

        void AddDisplaySetDocument(DisplaySetDocumentViewModel dsdvm);

        void RemoveDisplaySetDocument(DisplaySetDocumentViewModel dsdvm);

        void ClearDisplaySetDocuments();
        
        /// <summary>
        /// Returns a bool result for the mapping attempt, so the caller can tell the outcome.
        /// </summary>
        bool MapDisplaySetDocumentToDisplaySet( DisplaySetDefinitionViewModel dsvm, DisplaySetDocumentViewModel dsdvm );
    }
}
