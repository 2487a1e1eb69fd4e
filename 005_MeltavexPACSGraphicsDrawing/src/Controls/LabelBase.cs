/*
 * Overlay text labels for a drawing container. The abstract base holds the colour, alignment,
 * line-break flag and font, and each subclass builds its text on demand from the container passed
 * to GetText. Most subclasses read view settings or pixel data from that container, while
 * TextLabel returns fixed text.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public abstract class LabelBase
    {
        public Color Color;
        public ContentAlignment Alignment;
        public bool NewLine;
        /// <summary>
        /// Font size and family default to the Windows Forms default control font unless a caller
        /// overrides them.
        /// </summary>
        public float FontSize = Control.DefaultFont.Size;
        public FontFamily FontFamily = Control.DefaultFont.FontFamily;

        public abstract string GetText(IDrawingContainer parent);
    }

    public class TextLabel : LabelBase
    {
        /// <summary>
        /// The getter is private, so the text can only be read through GetText, which ignores the
        /// container argument.
        /// </summary>
        public string Text { private get; set; }

        public override string GetText(IDrawingContainer parent)
        {
            return Text;
        }
    }

    public class WindowLevelLabel : LabelBase
    {
        public override string GetText(IDrawingContainer parentContainer)
        {
            if (parentContainer != null)
            {
                var width = parentContainer.Window;
                var level = parentContainer.Level;
                // Both window edges are converted from pixel values before the width and centre
                // are taken. For example, level 40 and window 400 give pixel edges -160 and 240,
                // each converted separately. The displayed width is their absolute difference and
                // the level is their midpoint, both truncated to int.
                var w1 = parentContainer.PixelInfo.PixelValueToStandardValue(level - width / 2);
                var w2 = parentContainer.PixelInfo.PixelValueToStandardValue(level + width / 2);
                var w = (int)Math.Abs(w2 - w1);
                var l = (int)((w1 + w2) / 2);
                return string.Format(Strings.W0L1, w, l);
            }
            // Without a container the label shows an empty string rather than failing.
            return "";
        }
    }

    public class MagnificationLabel : LabelBase
    {
        public override string GetText(IDrawingContainer parent)
        {
            var sb = new StringBuilder();
            var mag = parent.GetPixelMagnification();
            // A NaN magnification leaves the builder empty, so the label shows nothing.
            if (float.IsNaN(mag) == false)
            {
                sb.Append(string.Format(Strings.Mag0, FormatFloat(mag)));
            }
            return sb.ToString();
        }

        private string FormatFloat(float f)
        {
            // The "N" format adds group separators and two decimals. Anything longer than 10
            // characters switches to exponent form, e.g. 12345678 gives "12,345,678.00" (13
            // characters), which becomes "1.23E07".
            var result = f.ToString("N");
            if (result.Length > 10)
                result = f.ToString("0.##E-00");
            return result;
        }
    }

    public class SliceThicknessLabel : LabelBase
    {
        public override string GetText(IDrawingContainer parent)
        {
            // The thickness is shown with the "N" format, i.e. two decimals with group separators.
            return string.Format(Strings.Slice0Mm, parent.ViewSettings.Thickness.ToString("N"));
        }
    }

    public class FOVLabel : LabelBase
    {
        public override string GetText(IDrawingContainer parent)
        {
            var fov = parent.ViewSettings.FOVDegrees;
            // The "0" format rounds the field of view to whole degrees.
            return string.Format(Strings.FOVDegrees, fov.ToString("0"));
        }
    }
}
