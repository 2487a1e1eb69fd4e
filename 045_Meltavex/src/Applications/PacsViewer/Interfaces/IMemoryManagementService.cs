/*
 * Registers and unregisters display sets and image documents, traces memory status, and exposes
 * the current memory status and system quality.
 */
using Meltavex.Applications.PacsViewer.DicomViewer;
using static Meltavex.Instrumentation.MemoryMonitor;

namespace Meltavex.Applications.PacsViewer.Interfaces
{
    public interface IMemoryManagementService
    {
        /// <summary>
        /// Register and unregister come in pairs for each of the two document kinds.
        /// </summary>
        void RegisterDisplaySet(DisplaySetDocumentViewModel displaySet);
        void UnRegisterDisplaySet(DisplaySetDocumentViewModel displaySet);
        void RegisterImageDocument(ImageDocumentViewModel document);
        void UnRegisterImageDocument(ImageDocumentViewModel document);
        void TraceMemoryStatus();
        MemoryStatus CurrentMemoryStatus { get; }
        SystemQuality SystemQuality { get; }
    }
}
