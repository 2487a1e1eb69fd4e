// Stand-in for the IMAPI2 interop helpers' error table: the HRESULTs of imapi2error.h that the
// creators turn into readable messages (IMAPI2ExceptionCodes), and the messages themselves
// (IMAPI2ErrorStrings, a resource table keyed by the code's name, IMAPI2ErrorStrings.resx beside this).
using System.Resources;

namespace IMAPI2.Interop
{
    public enum IMAPI2ExceptionCodes : uint
    {
        E_IMAPI_REQUEST_CANCELLED = 0xC0AA0002,
        E_IMAPI_RECORDER_REQUIRED = 0xC0AA0003,
        E_IMAPI_RECORDER_MEDIA_NO_MEDIA = 0xC0AA0202,
        E_IMAPI_RECORDER_MEDIA_INCOMPATIBLE = 0xC0AA0203,
        E_IMAPI_RECORDER_MEDIA_UPSIDE_DOWN = 0xC0AA0204,
        E_IMAPI_RECORDER_MEDIA_BECOMING_READY = 0xC0AA0205,
        E_IMAPI_RECORDER_MEDIA_WRITE_PROTECTED = 0xC0AA0207
    }

    public static class IMAPI2ErrorStrings
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                return _resourceManager ?? (_resourceManager = new ResourceManager("IMAPI2.Interop.IMAPI2ErrorStrings", typeof(IMAPI2ErrorStrings).Assembly));
            }
        }
    }
}
