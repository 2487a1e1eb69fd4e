// Stand-in for IMAPI2's disc master (MsftDiscMaster2, the coclass of IDiscMaster2): a device list.
// This machine has no optical recorder, so the list is empty; the environment counts as supported.
using System.Collections;
using System.Runtime.InteropServices;

namespace IMAPI2.Interop
{
    [ComImport]
    [Guid("27354130-7F64-5B0F-8F00-5D77AFBE261E")]
    [CoClass(typeof(MsftDiscMaster2Class))]
    public interface MsftDiscMaster2 : IEnumerable
    {
        bool IsSupportedEnvironment { get; }
    }

    public class MsftDiscMaster2Class : MsftDiscMaster2
    {
        private readonly ArrayList _recorderIds = new ArrayList();

        public bool IsSupportedEnvironment
        {
            get { return true; }
        }

        public IEnumerator GetEnumerator()
        {
            return _recorderIds.GetEnumerator();
        }
    }
}
