/*
 * Lists the blending modes a draw can use; TestPrecision uses None.
 */
namespace Meltavex.PACS.Graphics
{
    public enum BlendingTechnique
    {
        None = 0,
        Max = 1,
        Min = 2,
        Average = 3,
        Add = 4,
        VR = 5,
        Text = 6,
        BlendFactor = 7,
    }
}
