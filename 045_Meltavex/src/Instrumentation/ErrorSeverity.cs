namespace Meltavex.Instrumentation
{
    /// <summary>
    /// How serious a logged problem is, from plain information up to a fatal failure.
    /// </summary>
    public enum ErrorSeverity
    {
        Information,
        Minimal,
        Low,
        NonCritical,
        Warning,
        Recoverable,
        Retry,
        Moderate,
        Medium,
        Important,
        Error,
        High,
        Stability,
        Severe,
        Critical,
        Unrecoverable,
        SystemCritical,
        Fatal
    }
}
