// Stand-in for IMAPI2's eraser (MsftDiscFormat2Erase, the coclass of IDiscFormat2Erase): a device.
// There is never media to erase here, so asking about or erasing the current media fails with
// E_IMAPI_RECORDER_MEDIA_NO_MEDIA.
using System.Runtime.InteropServices;

namespace IMAPI2.Interop
{
    [ComImport]
    [Guid("27354156-8F64-5B0F-8F00-5D77AFBE261E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDiscFormat2Erase
    {
        MsftDiscRecorder2 Recorder { get; set; }
        string ClientName { get; set; }
        bool FullErase { get; set; }
        bool IsCurrentMediaSupported(MsftDiscRecorder2 recorder);
        void EraseMedia();
    }

    [ComImport]
    [Guid("27354156-8F64-5B0F-8F00-5D77AFBE261E")]
    [CoClass(typeof(MsftDiscFormat2EraseClass))]
    public interface MsftDiscFormat2Erase : IDiscFormat2Erase, DiscFormat2Erase_Event
    {
    }

    public class MsftDiscFormat2EraseClass : MsftDiscFormat2Erase
    {
        public event DiscFormat2Erase_EventHandler Update;

        public MsftDiscRecorder2 Recorder { get; set; }

        public string ClientName { get; set; }

        public bool FullErase { get; set; }

        public bool IsCurrentMediaSupported(MsftDiscRecorder2 recorder)
        {
            throw MsftDiscFormat2DataClass.NoMedia();
        }

        public void EraseMedia()
        {
            throw MsftDiscFormat2DataClass.NoMedia();
        }
    }
}
