/*
 * Observable display set that hands out the next file and next dataset to load, and reports
 * visibility, parent study and expected image count.
 */
using System.ComponentModel;

using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.Documents;

namespace Meltavex.Applications.PacsViewer.Interfaces
{
    public interface ILoadDisplaySet : INotifyPropertyChanged
    {
        Meltavex.Common.DicomData.Uid InstanceUID { get; }
        Meltavex.Pacs.Documents.DicomFileDocument GetNextFileToLoad();
        ILoadDatasetDocument GetNextDatasetToLoad();
        bool Visible { get; }

        StudyDocumentViewModel Parent { get; set; }
        int NumExpectedImages{ get; }
    }
}
