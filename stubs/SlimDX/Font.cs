// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
using System.Drawing;

namespace SlimDX.Direct3D9
{
    /// <summary>
    /// Keeps its description; measures text with GDI+ at the font's height; draws nothing.
    /// </summary>
    public class Font : ComObject
    {
        public Font(Device device, int height, int width, FontWeight weight, int mipLevels, bool isItalic,
            CharacterSet characterSet, Precision precision, FontQuality quality, PitchAndFamily pitchAndFamily, string faceName)
        {
            Device = device;
            Height = height;
            Weight = weight;
            IsItalic = isItalic;
            FaceName = faceName;
        }

        public Device Device { get; private set; }
        public int Height { get; private set; }
        public FontWeight Weight { get; private set; }
        public bool IsItalic { get; private set; }
        public string FaceName { get; private set; }

        public int DrawString(Sprite sprite, string text, int x, int y, Color4 color)
        {
            return Height;
        }

        public Rectangle MeasureString(Sprite sprite, string text, DrawTextFormat format)
        {
            FontStyle style = (Weight >= FontWeight.Bold ? FontStyle.Bold : FontStyle.Regular) | (IsItalic ? FontStyle.Italic : FontStyle.Regular);
            using (System.Drawing.Font font = new System.Drawing.Font(FaceName, System.Math.Max(1, Height), style, GraphicsUnit.Pixel))
            {
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                SizeF size = graphics.MeasureString(text ?? string.Empty, font);
                return new Rectangle(0, 0, (int)System.Math.Ceiling(size.Width), (int)System.Math.Ceiling(size.Height));
            }
            }
        }
    }
}
