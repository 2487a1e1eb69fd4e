namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// How many gradient samples the volume lighting takes; None turns lighting off.
    /// </summary>
    public enum LightingTechnique
    {
        None = 0,
        Sample3 = 3,
        Sample6 = 6,
        Sample24 = 24,
    }
}
