// Stand-in for ImapiWrapper's IMAPIException: a COMException from IMAPI v1 that keeps its HRESULT.
using System.Runtime.InteropServices;

namespace ImapiWrapper
{
    public class IMAPIException : COMException
    {
        public IMAPIException(COMException innerException)
            : base(innerException.Message, innerException.ErrorCode)
        {
        }
    }
}
