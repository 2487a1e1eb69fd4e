namespace Meltavex.Instrumentation.Diagnostics
{
    /// <summary>
    /// Remote endpoint that takes a buffer, so a caller can time a round trip of a given size.
    /// </summary>
    public interface IRemoteDiagnostics
    {
        void Test(byte[] buffer);
    }
}
