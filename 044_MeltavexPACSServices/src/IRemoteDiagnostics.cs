namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Remote endpoint that RemoteServices.TestConnection calls to time a round trip to a server.
    /// </summary>
    public interface IRemoteDiagnostics
    {
        /// <summary>
        /// Receives the buffer (or null) and returns once it has arrived.
        /// </summary>
        void Test(byte[] buffer);
    }
}
