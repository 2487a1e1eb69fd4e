/*
 * Two loading contracts: a prioritized loadable item with a Loaded flag, and a dataset document
 * reporting its state, load exception and parent display set.
 */
namespace Meltavex.Applications.PacsViewer.DicomViewer.Interfaces
{
    public interface ILoadable
    {
        void Load();
        bool Loaded { get; }
        int Priority { get; set; }
    }
}

namespace Meltavex.Applications.PacsViewer.Interfaces
{
    /// <summary>
    /// Extends INotifyPropertyChanged, so observers can subscribe to PropertyChanged for properties
    /// such as State.
    /// </summary>
    public interface ILoadDatasetDocument : System.ComponentModel.INotifyPropertyChanged
    {
        ILoadDisplaySet Series { get; }
        Meltavex.Pacs.Documents.DocumentState State { get; }
        void Load();
        System.Exception LoadException { get; }
        string FileName { get; }
        Meltavex.Common.DicomData.Uid InstanceUID { get; }
        Meltavex.Instrumentation.Logging.Context GetContext();
    }
}
