/*
 * Border kinds for a control: none, or fixed or sizable in 3D or single-line form.
 */
namespace Meltavex.Libraries.WindowsControls
{
    public enum ControlBorderStyle
    {
        None,
        Fixed3D,
        Sizable3D,
        FixedSingle,
        SizableSingle
    }
}
