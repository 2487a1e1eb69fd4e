/*
 * Disposable controller tying one display set definition to observable DICOM files and a settable
 * image set controller.
 */
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.HangingProtocol
{
    interface IDisplaySetContentController : System.IDisposable
    {
        DisplaySetDefinitionViewModel DisplaySet { get; }
        
        IObservableEnumerable<DicomFileDocument> DicomFiles { get; }
        IImageSetContentController ImageSetContentController { get; set; }
    }
}
