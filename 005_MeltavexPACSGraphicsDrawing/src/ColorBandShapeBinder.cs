/*
 * Wraps one ColorBandShape value and exposes its enum name as a string through Name, so a shape
 * can be listed and chosen by name.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    public class ColorBandShapeBinder
    {
        private ColorBandShape _shape;

        public ColorBandShapeBinder(ColorBandShape shape)
        {
            _shape = shape;
        }

        public ColorBandShape Shape
        {
            get { return _shape; }
            set { _shape = value; }
        }

        public string Name
        {
            get
            {
                return _shape.ToString();
            }
        }
    }
}
