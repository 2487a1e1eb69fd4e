/*
 * Severity levels for LogEventInPacs, valued 0 for Verbose through 4 for Critical.
 */
namespace Meltavex.Pacs.Plugins.Interfaces
{
    public enum PacsLoggingTypes
    {
        Verbose,
        Notify,
        Warning,
        Error,
        Critical
    }
}
