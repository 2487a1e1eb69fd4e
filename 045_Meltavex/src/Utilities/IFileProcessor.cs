namespace Meltavex.Utilities
{
    /// <summary>
    /// Handles one file found by a <see cref="DirScan"/>. A file that is done is deleted by the
    /// processor; a file left in place is offered again on a later scan. Throws on failure.
    /// </summary>
    public interface IFileProcessor
    {
        void Process(string file);
    }
}
