/*
 * The two display modes of the orbital menu: palette or context.
 */
namespace Meltavex.Pacs.OrbitalMenu.Models
{
    public enum OrbitalMenuMode
    {
        Palette,
        Context
    };
}
