// Stand-in for IMAPI2's disc recorder (MsftDiscRecorder2, the coclass of IDiscRecorder2): a device.
// No recorder exists here, so initializing one by its id fails the way IMAPI2 does for an unknown id.
using System.Runtime.InteropServices;

namespace IMAPI2.Interop
{
    [ComImport]
    [Guid("27354133-7F64-5B0F-8F00-5D77AFBE261E")]
    [CoClass(typeof(MsftDiscRecorder2Class))]
    public interface MsftDiscRecorder2
    {
        void InitializeDiscRecorder(string recorderUniqueId);
        void AcquireExclusiveAccess(bool force, string clientName);
        void ReleaseExclusiveAccess();
        void EjectMedia();
        void CloseTray();
    }

    public class MsftDiscRecorder2Class : MsftDiscRecorder2
    {
        private const int E_INVALIDARG = unchecked((int)0x80070057);

        public void InitializeDiscRecorder(string recorderUniqueId)
        {
            throw new COMException("No disc recorder " + recorderUniqueId, E_INVALIDARG);
        }

        public void AcquireExclusiveAccess(bool force, string clientName)
        {
            CheckInitialized();
        }

        public void ReleaseExclusiveAccess()
        {
        }

        public void EjectMedia()
        {
            CheckInitialized();
        }

        public void CloseTray()
        {
            CheckInitialized();
        }

        // No recorder ever initializes here, so every device call fails as on an uninitialized one.
        private void CheckInitialized()
        {
            throw new COMException("The disc recorder is not initialized", E_INVALIDARG);
        }
    }
}
