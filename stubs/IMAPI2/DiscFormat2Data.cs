// Stand-in for IMAPI2's data writer (MsftDiscFormat2Data, the coclass of IDiscFormat2Data) with its
// progress arguments (IDiscFormat2DataEventArgs): a device. No recorder supports writing here, and
// every question about the current media fails with E_IMAPI_RECORDER_MEDIA_NO_MEDIA.
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace IMAPI2.Interop
{
    [ComImport]
    [Guid("27354153-9F64-5B0F-8F00-5D77AFBE261E")]
    [CoClass(typeof(MsftDiscFormat2DataClass))]
    public interface MsftDiscFormat2Data : DiscFormat2Data_Event
    {
        MsftDiscRecorder2 Recorder { get; set; }
        string ClientName { get; set; }
        bool ForceMediaToBeClosed { get; set; }
        bool MediaHeuristicallyBlank { get; }
        IMAPI_MEDIA_PHYSICAL_TYPE CurrentPhysicalMediaType { get; }
        IMAPI_FORMAT2_DATA_MEDIA_STATE CurrentMediaStatus { get; }
        bool IsRecorderSupported(MsftDiscRecorder2 recorder);
        bool IsCurrentMediaSupported(MsftDiscRecorder2 recorder);
        void Write(IStream data);
    }

    [ComImport]
    [Guid("2735413D-7F64-5B0F-8F00-5D77AFBE261E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDiscFormat2DataEventArgs
    {
        int ElapsedTime { get; }
        int RemainingTime { get; }
        int TotalTime { get; }
        IMAPI_FORMAT2_DATA_WRITE_ACTION CurrentAction { get; }
        int StartLba { get; }
        int SectorCount { get; }
        int LastReadLba { get; }
        int LastWrittenLba { get; }
        int TotalSystemBuffer { get; }
        int UsedSystemBuffer { get; }
        int FreeSystemBuffer { get; }
    }

    public class MsftDiscFormat2DataClass : MsftDiscFormat2Data, IBurnVerification
    {
        internal const int E_IMAPI_RECORDER_MEDIA_NO_MEDIA = unchecked((int)0xC0AA0202);

        /// <summary>
        /// Never raised, since Write always fails here; IMAPI2 raises it with write progress while
        /// Write runs.
        /// </summary>
        public event DiscFormat2Data_EventHandler Update;

        public MsftDiscRecorder2 Recorder { get; set; }

        public string ClientName { get; set; }

        public bool ForceMediaToBeClosed { get; set; }

        public IMAPI_BURN_VERIFICATION_LEVEL BurnVerificationLevel { get; set; }

        public bool MediaHeuristicallyBlank
        {
            get { throw NoMedia(); }
        }

        public IMAPI_MEDIA_PHYSICAL_TYPE CurrentPhysicalMediaType
        {
            get { throw NoMedia(); }
        }

        public IMAPI_FORMAT2_DATA_MEDIA_STATE CurrentMediaStatus
        {
            get { throw NoMedia(); }
        }

        public bool IsRecorderSupported(MsftDiscRecorder2 recorder)
        {
            // Always false here, whatever recorder is passed; IMAPI2 checks whether the given
            // recorder can write data.
            return false;
        }

        public bool IsCurrentMediaSupported(MsftDiscRecorder2 recorder)
        {
            throw NoMedia();
        }

        public void Write(IStream data)
        {
            throw NoMedia();
        }

        internal static COMException NoMedia()
        {
            return new COMException("There is no media in the device", E_IMAPI_RECORDER_MEDIA_NO_MEDIA);
        }
    }
}
