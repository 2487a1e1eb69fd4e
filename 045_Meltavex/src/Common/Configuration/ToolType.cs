namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// How a custom tool starts: a URL opened in the browser, or a program on this machine.
    /// </summary>
    public enum ToolType
    {
        URL = 0,
        EXE = 1
    }
}
