using Meltavex.Common.Configuration;

namespace Meltavex.Instrumentation
{
    /// <summary>
    /// Remote endpoint that hands out the licence the server runs under.
    /// </summary>
    public interface IApplicationDiagnostics
    {
        License License { get; }
    }
}
