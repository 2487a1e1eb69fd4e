namespace Meltavex.Instrumentation
{
    /// <summary>
    /// Remote endpoint a file server exposes to check that it answers.
    /// </summary>
    public interface IDiagnostics
    {
        void Test();
    }
}
