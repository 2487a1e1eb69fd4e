/*
 * Lists the two gradient orientations, perpendicular and parallel.
 */
namespace Meltavex.Pacs.OrbitalMenu.DrawElements
{
    public enum GradientMode
    {
        Perpendicular,
        Parallel
    };
}
