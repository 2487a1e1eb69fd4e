/*
 * Supplies a WinForms professional colour table whose seven ToolStrip, MenuStrip and
 * ToolStripPanel gradient colours are the stock colours shifted by a fixed amount per channel. The
 * Active flag, set through the constructor or the property, chooses the shift: ten darker when
 * active, sixty lighter when inactive. Each overridden getter reads the matching base colour, adds
 * the shift to red, green and blue, clamps each sum into 0 to 255 and builds an opaque colour.
 * Nothing is cached, so each read reflects the current flag and the current base colour.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
    internal class CustomProfessionalColors : ProfessionalColorTable
    {
        /// <summary>
        /// Lightening step added to each channel while inactive; a base channel of 220 becomes 280,
        /// which the clamp in each getter brings down to 255.
        /// </summary>
        private const int InActiveColorChange = 60;
        /// <summary>
        /// Darkening step added to each channel while active; a base channel of 240 becomes 230,
        /// and one of 6 would become -4 and be clamped to 0.
        /// </summary>
        private const int ActiveColorChange = -10;
        private bool _active = true;

        /// <summary>
        /// Every override reads the backing field on each call, so changing this value alters the
        /// colours returned by all later reads without rebuilding the table.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        /// <summary>
        /// Starts in the active, darker state, because the field initializer sets true and this
        /// constructor leaves it alone.
        /// </summary>
        public CustomProfessionalColors()
        {
        }


        /// <summary>
        /// Lets the caller pick the inactive, lighter variant at construction.
        /// </summary>
        public CustomProfessionalColors(bool active)
        {
            _active = active;
        }


        /// <summary>
        /// Returns the base begin colour shifted per channel; the base property is read once for
        /// each of R, G and B.
        /// </summary>
        public override Color ToolStripGradientBegin
        {
            get
            {
                int red, green, blue;
                // One branch picks the shift for all three channels together, so they always move
                // by the same amount unless a channel is clamped.
                if (_active)
                {
                    red = base.ToolStripGradientBegin.R + ActiveColorChange;
                    green = base.ToolStripGradientBegin.G + ActiveColorChange;
                    blue = base.ToolStripGradientBegin.B + ActiveColorChange;
                }
                else
                {
                    red = base.ToolStripGradientBegin.R + InActiveColorChange;
                    green = base.ToolStripGradientBegin.G + InActiveColorChange;
                    blue = base.ToolStripGradientBegin.B + InActiveColorChange;
                }
                // Clamping is needed because Color.FromArgb throws ArgumentException for a
                // component outside 0 to 255; an inactive channel of 230 gives 290 and is cut to
                // 255.
                if (red > 255)
                {
                    red = 255;
                }
                else if (red < 0)
                {
                    red = 0;
                }
                if (green > 255)
                {
                    green = 255;
                }
                else if (green < 0)
                {
                    green = 0;
                }
                if (blue > 255)
                {
                    blue = 255;
                }
                else if (blue < 0)
                {
                    blue = 0;
                }
                // The three-argument FromArgb sets alpha to 255, so any transparency in the base
                // colour is not carried over.
                return Color.FromArgb(red, green, blue);
            }
        }

        /// <summary>
        /// Same shift-and-clamp as the begin colour, applied to the base middle colour; while
        /// inactive, a base of (200, 210, 230) gives (255, 255, 255).
        /// </summary>
        public override Color ToolStripGradientMiddle
        {
            get
            {
                int red, green, blue;
                if (_active)
                {
                    red = base.ToolStripGradientMiddle.R + ActiveColorChange;
                    green = base.ToolStripGradientMiddle.G + ActiveColorChange;
                    blue = base.ToolStripGradientMiddle.B + ActiveColorChange;
                }
                else
                {
                    red = base.ToolStripGradientMiddle.R + InActiveColorChange;
                    green = base.ToolStripGradientMiddle.G + InActiveColorChange;
                    blue = base.ToolStripGradientMiddle.B + InActiveColorChange;
                }
                if (red > 255)
                {
                    red = 255;
                }
                else if (red < 0)
                {
                    red = 0;
                }
                if (green > 255)
                {
                    green = 255;
                }
                else if (green < 0)
                {
                    green = 0;
                }
                if (blue > 255)
                {
                    blue = 255;
                }
                else if (blue < 0)
                {
                    blue = 0;
                }
                return Color.FromArgb(red, green, blue);
            }
        }

        /// <summary>
        /// Same steps for the gradient end; while active, a base of (100, 150, 200) yields (90,
        /// 140, 190).
        /// </summary>
        public override Color ToolStripGradientEnd
        {
            get
            {
                int red, green, blue;
                if (_active)
                {
                    red = base.ToolStripGradientEnd.R + ActiveColorChange;
                    green = base.ToolStripGradientEnd.G + ActiveColorChange;
                    blue = base.ToolStripGradientEnd.B + ActiveColorChange;
                }
                else
                {
                    red = base.ToolStripGradientEnd.R + InActiveColorChange;
                    green = base.ToolStripGradientEnd.G + InActiveColorChange;
                    blue = base.ToolStripGradientEnd.B + InActiveColorChange;
                }
                if (red > 255)
                {
                    red = 255;
                }
                else if (red < 0)
                {
                    red = 0;
                }
                if (green > 255)
                {
                    green = 255;
                }
                else if (green < 0)
                {
                    green = 0;
                }
                if (blue > 255)
                {
                    blue = 255;
                }
                else if (blue < 0)
                {
                    blue = 0;
                }
                return Color.FromArgb(red, green, blue);
            }
        }

        /// <summary>
        /// MenuStrip begin colour, shifted and clamped exactly like the ToolStrip colours, so menus
        /// and toolbars darken or lighten together.
        /// </summary>
        public override Color MenuStripGradientBegin
        {
            get
            {
                int red, green, blue;
                if (_active)
                {
                    red = base.MenuStripGradientBegin.R + ActiveColorChange;
                    green = base.MenuStripGradientBegin.G + ActiveColorChange;
                    blue = base.MenuStripGradientBegin.B + ActiveColorChange;
                }
                else
                {
                    red = base.MenuStripGradientBegin.R + InActiveColorChange;
                    green = base.MenuStripGradientBegin.G + InActiveColorChange;
                    blue = base.MenuStripGradientBegin.B + InActiveColorChange;
                }
                if (red > 255)
                {
                    red = 255;
                }
                else if (red < 0)
                {
                    red = 0;
                }
                if (green > 255)
                {
                    green = 255;
                }
                else if (green < 0)
                {
                    green = 0;
                }
                if (blue > 255)
                {
                    blue = 255;
                }
                else if (blue < 0)
                {
                    blue = 0;
                }
                return Color.FromArgb(red, green, blue);
            }
        }

        /// <summary>
        /// MenuStrip end colour; each channel is clamped on its own, so one channel can stop at a
        /// limit while the others still move by the full shift.
        /// </summary>
        public override Color MenuStripGradientEnd
        {
            get
            {
                int red, green, blue;
                if (_active)
                {
                    red = base.MenuStripGradientEnd.R + ActiveColorChange;
                    green = base.MenuStripGradientEnd.G + ActiveColorChange;
                    blue = base.MenuStripGradientEnd.B + ActiveColorChange;
                }
                else
                {
                    red = base.MenuStripGradientEnd.R + InActiveColorChange;
                    green = base.MenuStripGradientEnd.G + InActiveColorChange;
                    blue = base.MenuStripGradientEnd.B + InActiveColorChange;
                }
                if (red > 255)
                {
                    red = 255;
                }
                else if (red < 0)
                {
                    red = 0;
                }
                if (green > 255)
                {
                    green = 255;
                }
                else if (green < 0)
                {
                    green = 0;
                }
                if (blue > 255)
                {
                    blue = 255;
                }
                else if (blue < 0)
                {
                    blue = 0;
                }
                return Color.FromArgb(red, green, blue);
            }
        }


        /// <summary>
        /// Panel begin colour, computed the same way; an inactive base of (150, 180, 255) gives
        /// (210, 240, 255).
        /// </summary>
        public override Color ToolStripPanelGradientBegin
        {
            get
            {
                int red, green, blue;
                if (_active)
                {
                    red = base.ToolStripPanelGradientBegin.R + ActiveColorChange;
                    green = base.ToolStripPanelGradientBegin.G + ActiveColorChange;
                    blue = base.ToolStripPanelGradientBegin.B + ActiveColorChange;
                }
                else
                {
                    red = base.ToolStripPanelGradientBegin.R + InActiveColorChange;
                    green = base.ToolStripPanelGradientBegin.G + InActiveColorChange;
                    blue = base.ToolStripPanelGradientBegin.B + InActiveColorChange;
                }
                if (red > 255)
                {
                    red = 255;
                }
                else if (red < 0)
                {
                    red = 0;
                }
                if (green > 255)
                {
                    green = 255;
                }
                else if (green < 0)
                {
                    green = 0;
                }
                if (blue > 255)
                {
                    blue = 255;
                }
                else if (blue < 0)
                {
                    blue = 0;
                }
                return Color.FromArgb(red, green, blue);
            }
        }

        /// <summary>
        /// Panel end colour, the last of the seven overrides; members of ProfessionalColorTable not
        /// overridden here keep their stock values.
        /// </summary>
        public override Color ToolStripPanelGradientEnd
        {
            get
            {
                int red, green, blue;
                if (_active)
                {
                    red = base.ToolStripPanelGradientEnd.R + ActiveColorChange;
                    green = base.ToolStripPanelGradientEnd.G + ActiveColorChange;
                    blue = base.ToolStripPanelGradientEnd.B + ActiveColorChange;
                }
                else
                {
                    red = base.ToolStripPanelGradientEnd.R + InActiveColorChange;
                    green = base.ToolStripPanelGradientEnd.G + InActiveColorChange;
                    blue = base.ToolStripPanelGradientEnd.B + InActiveColorChange;
                }
                if (red > 255)
                {
                    red = 255;
                }
                else if (red < 0)
                {
                    red = 0;
                }
                if (green > 255)
                {
                    green = 255;
                }
                else if (green < 0)
                {
                    green = 0;
                }
                if (blue > 255)
                {
                    blue = 255;
                }
                else if (blue < 0)
                {
                    blue = 0;
                }
                return Color.FromArgb(red, green, blue);
            }
        }
    }
}
