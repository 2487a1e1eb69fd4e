namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// Parallel light comes from a fixed direction; Camera light comes from the viewer.
    /// </summary>
    public enum LightingDir
    {
        Parallel = 0,
        Camera = 1,
    }
}
