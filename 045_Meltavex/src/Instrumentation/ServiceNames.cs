namespace Meltavex.Instrumentation
{
    /// <summary>
    /// Names under which the server publishes its diagnostics endpoints.
    /// </summary>
    public enum ServiceNames
    {
        ApplicationDiagnostics,
        RemoteDiagnostics,
        Diagnostics,
        Meltavex
    }
}
