namespace Meltavex.Instrumentation
{
    /// <summary>
    /// Remote endpoint that names the server it runs on.
    /// </summary>
    public interface IServerDiagnostics
    {
        string GetServerName();
    }
}
