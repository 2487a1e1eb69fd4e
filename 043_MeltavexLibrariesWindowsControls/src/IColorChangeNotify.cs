/*
 * Contract requiring a single parameterless void method, ColorChangeNotify, on implementers.
 */
namespace Meltavex.Libraries.WindowsControls
{
    public interface IColorChangeNotify
    {
        void ColorChangeNotify();
    }
}
