/*
 * Disposable controller that holds display set document maps and navigates display sets, either to
 * the next or previous one or by bringing a document's display set to the front.
 */
using System;
using System.Collections.Generic;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Pacs.HangingProtocol
{
    interface IDisplaySetDocumentNavigationController : IDisposable
    {
        IEnumerable<DisplaySetDocumentMap> DisplaySetDocumentMaps { get; }
        void AddDisplaySetDocumentMap( DisplaySetDocumentMap dsm );
        void RemoveDisplaySetDocumentMap( DisplaySetDocumentMap dsm );
        void ClearDisplaySetDocumentMaps();

        void NavigateToNextDisplaySet();
        /// <summary>
        /// Each navigation call has an overload taking a target display set definition; the
        /// parameterless form names no target.
        /// </summary>
        void NavigateToNextDisplaySet(DisplaySetDefinitionViewModel target);
        void NavigateToPreviousDisplaySet();
        void NavigateToPreviousDisplaySet(DisplaySetDefinitionViewModel target);
        /// <summary>
        /// Both front overloads return a bool outcome.
        /// </summary>
        bool BringDisplaySetToFront( DisplaySetDocumentViewModel dsdvm );
        bool BringDisplaySetToFront(DisplaySetDocumentViewModel dsdvm, DisplaySetDefinitionViewModel target);
    }
}
