// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
namespace SlimDX
{
    /// <summary>
    /// An HRESULT; Code 0 is success.
    /// </summary>
    public struct Result
    {
        public int Code;
        public Result(int code) { Code = code; }
        public bool IsSuccess { get { return Code >= 0; } }
        public bool IsFailure { get { return Code < 0; } }
        public string Name { get { return Code == 0 ? "S_OK" : "0x" + Code.ToString("X8"); } }
        public static bool operator ==(Result a, Result b) { return a.Code == b.Code; }
        public static bool operator !=(Result a, Result b) { return a.Code != b.Code; }
        public override bool Equals(object obj) { return obj is Result && ((Result)obj).Code == Code; }
        public override int GetHashCode() { return Code; }
    }
}
