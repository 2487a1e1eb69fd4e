namespace Meltavex.Instrumentation.AnalysisService
{
    /// <summary>
    /// Gives a status monitor the current status and lets it start a new period.
    /// </summary>
    public interface IStatusProvider<T>
    {
        T GetStatus();

        void ResetStatus();
    }
}
