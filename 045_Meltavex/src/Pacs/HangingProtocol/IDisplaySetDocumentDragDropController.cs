/*
 * Disposable controller configured by assigning an open studies manager.
 */
using System;
using Meltavex.Pacs.DicomViewer.Interfaces;

namespace Meltavex.Pacs.HangingProtocol
{
    interface IDisplaySetDocumentDragDropController : IDisposable
    {
        IOpenStudiesManager OpenStudiesManager { get; set; }
    }
}
