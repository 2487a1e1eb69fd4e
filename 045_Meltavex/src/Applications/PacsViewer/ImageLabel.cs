/*
 * Defines a text label drawn on an image view, plus the shared fonts and brushes it draws with.
 * Each label has a type, which selects a brush and a preference entry, and a font size class,
 * which selects a font. MeasureLabel and DrawAligned both run ProcessLabel, which builds "Label:
 * Text", measures it and places it in an area by a ContentAlignment plus offsets; when drawing, it
 * hands the text to DrawAbsolute. The font comes from the manager's FontCollection unless label
 * properties exist and the manager allows creating fonts; in that case the preference size,
 * enlarged by the screen's pixel area, is used. Derived classes supply Text.
 */
#region Using Statements

using System;
using System.Collections;
using Meltavex.Pacs.ViewerDicomImaging;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.AppCore.Options;

#endregion

namespace Meltavex.Applications.PacsViewer
{
    public abstract class ImageLabel
	{ 
		/// <summary>
		/// Divisor that GetFontIncrease uses to turn a pixel count into a font-size increase: one
		/// point per 1,048,576 pixels.
		/// </summary>
		private const float		Meg = 1024.0f * 1024.0f;
		
        #region Public Enumerations
        /// <summary>
        /// Each value up to ANNOTATION indexes one entry of Brushes; NUM_LABEL_TYPES only counts
        /// them and is not a valid index.
        /// </summary>
        public enum LabelType
        {
            INFORMATION1,
            INFORMATION2,
            INFORMATION3,
            INFORMATION4,
            INFORMATION5,
            NOTIFICATION,
            WARNING,
            ERROR,
            ANNOTATION,
            NUM_LABEL_TYPES
        };

        /// <summary>
        /// Indexes the three font arrays in FontCollection; NUM_FONT_SIZES is the count, and every
        /// accessor rejects it.
        /// </summary>
        public enum LabelFontSize
        {
            SMALL,
            MEDIUM,
            LARGE,
            NUM_FONT_SIZES
        };

        /// <summary>
        /// Holds three fonts per instance for SMALL, MEDIUM and LARGE, at the default control font
        /// size plus 0, 2 and 4, and a static set of the same sizes that acts as the shared
        /// defaults. The collection owns and disposes its instance fonts; the static fonts are
        /// shared by every collection.
        /// </summary>
        public class FontCollection : IDisposable
        {
            private Font[] fonts = new Font[(int)LabelFontSize.NUM_FONT_SIZES] {
                new Font(Control.DefaultFont.FontFamily, Control.DefaultFont.Size),
                new Font(Control.DefaultFont.FontFamily, Control.DefaultFont.Size + 2),
                new Font(Control.DefaultFont.FontFamily, Control.DefaultFont.Size + 4)
            };

            /// <summary>
            /// Shared defaults that ResetFonts reads and SetDefaultFontSize changes, so a change
            /// here reaches every collection on its next reset.
            /// </summary>
            static private Font[] defaultFonts = new Font[(int)LabelFontSize.NUM_FONT_SIZES] {
                new Font(Control.DefaultFont.FontFamily, Control.DefaultFont.Size),
                new Font(Control.DefaultFont.FontFamily, Control.DefaultFont.Size + 2),
                new Font(Control.DefaultFont.FontFamily, Control.DefaultFont.Size + 4)
            };

            public FontCollection()
            {
            }

            static public float GetDefaultFontSize(LabelFontSize size)
            {
                // C# does not range-check enums, so a cast such as (LabelFontSize)5 is turned away
                // here before it indexes the array; the same check guards every accessor below.
                if (size < 0 || size >= (LabelFontSize.NUM_FONT_SIZES))
                    throw new IndexOutOfRangeException(Strings.ImageLabel0001);
                return defaultFonts[(int)size].Size;
            }

            static public void SetDefaultFontSize(LabelFontSize size, float s)
            {
                if (size < 0 || size >= (LabelFontSize.NUM_FONT_SIZES))
                    throw new IndexOutOfRangeException(Strings.ImageLabel0002);
                // The old shared font is released before its slot is replaced, so anyone still
                // holding the result of GetDefaultFont for this size then holds a disposed font.
                defaultFonts[(int)size].Dispose();
                defaultFonts[(int)size] = new Font(defaultFonts[(int)size].FontFamily, s);
            }

            /// <summary>
            /// Returns the shared static font itself, not a copy, so callers must not dispose it.
            /// </summary>
            static public Font GetDefaultFont(LabelFontSize size)
            {
                if (size < 0 || size >= (LabelFontSize.NUM_FONT_SIZES))
                    throw new IndexOutOfRangeException(Strings.ImageLabel0003);
                Font ret = defaultFonts[(int)size];
                return ret;
            }

            public Font this[LabelFontSize size]
            {
                get
                {
                    if (size < 0 || size >= (LabelFontSize.NUM_FONT_SIZES))
                        throw new IndexOutOfRangeException(Strings.ImageLabel0004);
                    return fonts[(int)size];
                }
            }

            public float GetFontSize(LabelFontSize size)
            {
                if (size < 0 || size >= (LabelFontSize.NUM_FONT_SIZES))
                    throw new IndexOutOfRangeException(Strings.ImageLabel0005);
                return fonts[(int)size].Size;
            }

            public void ScaleFonts(float multiplier)
            {
                ScaleFonts(multiplier, true);
            }

            public void ScaleFonts(float multiplier, bool limitSize)
            {
                // The caps are the initial sizes (base, base+2, base+4), so with capping on, fonts
                // can shrink but never grow past where they started; e.g. base 8.25 gives MEDIUM
                // 10.25, and a multiplier of 2 yields 20.5, capped to 10.25.
                ScaleFonts(multiplier, limitSize, new float[3] { Control.DefaultFont.Size, Control.DefaultFont.Size + 2, Control.DefaultFont.Size + 4 });
            }

            /// <summary>
            /// Multiplies the current size, not the default, so repeated calls compound (0.5 twice
            /// gives a quarter). sizeLimits needs at least three entries, one per size, in enum
            /// order.
            /// </summary>
            public void ScaleFonts(float multiplier, bool limitSize, float[] sizeLimits)
            {
                for (int i = 0; i < (int)LabelFontSize.NUM_FONT_SIZES; i++)
                {
                    // The new font is built from the old one before the old one is disposed,
                    // because ScaleFont reads its size and family.
                    Font discarded = fonts[i];
                    fonts[i] = ScaleFont(discarded, multiplier, limitSize, sizeLimits[i]);
                    discarded.Dispose();
                }
            }

            /// <summary>
            /// Returns a new Font in the same family, owned by the caller; fontToScale is left
            /// untouched.
            /// </summary>
            public static Font ScaleFont(Font fontToScale, float multiplier, bool limitSize, float sizeLimit)
            {
                float newSize = fontToScale.Size * multiplier;
                if (limitSize)
                    newSize = Math.Min(newSize, sizeLimit);

                return new Font(fontToScale.FontFamily, newSize);

            }
            public void ResetFonts()
            {
                for (int i = 0; i < (int)LabelFontSize.NUM_FONT_SIZES; i++)
                {
                    if (fonts[i] != null)
                        fonts[i].Dispose();
                    // Rebuilds from the static defaults' current sizes, which SetDefaultFontSize
                    // may have changed since construction.
                    fonts[i] = new Font(defaultFonts[i].FontFamily, defaultFonts[i].Size);
                }
            }

            /// <summary>
            /// Disposes only this instance's fonts; the static defaults stay alive for other
            /// collections.
            /// </summary>
            public void Dispose()
            {
                foreach (Font f in this.fonts)
                {
                    f.Dispose();
                }
            }
        }
        #endregion

        /// <summary>
        /// One brush per LabelType, in enum order, shared by all labels. Colours are picked once,
        /// when the type is initialised: all white if DicomImageView.Using8BitDisplay is true then,
        /// otherwise a separate colour per type. The ANNOTATION brush is white either way.
        /// </summary>
        public static readonly SolidBrush[] Brushes =
            {
                   new System.Drawing.SolidBrush((Meltavex.Pacs.ViewerDicomImaging.DicomImageView.Using8BitDisplay) ? Color.White : Color.Turquoise),
                   new System.Drawing.SolidBrush((Meltavex.Pacs.ViewerDicomImaging.DicomImageView.Using8BitDisplay) ? Color.White : Color.DarkCyan),
				   new System.Drawing.SolidBrush((Meltavex.Pacs.ViewerDicomImaging.DicomImageView.Using8BitDisplay) ? Color.White : Color.MediumOrchid),
                   new System.Drawing.SolidBrush((Meltavex.Pacs.ViewerDicomImaging.DicomImageView.Using8BitDisplay) ? Color.White : Color.DarkGoldenrod),
                   new System.Drawing.SolidBrush((Meltavex.Pacs.ViewerDicomImaging.DicomImageView.Using8BitDisplay) ? Color.White : Color.Cyan),
                   new System.Drawing.SolidBrush((Meltavex.Pacs.ViewerDicomImaging.DicomImageView.Using8BitDisplay) ? Color.White : Color.Yellow),
                   new System.Drawing.SolidBrush((Meltavex.Pacs.ViewerDicomImaging.DicomImageView.Using8BitDisplay) ? Color.White : Color.Magenta),                      
                   new System.Drawing.SolidBrush((Meltavex.Pacs.ViewerDicomImaging.DicomImageView.Using8BitDisplay) ? Color.White : Color.Red),
                   new System.Drawing.SolidBrush(Color.White)                        
			};

        /// <summary>
        /// Indexing with NUM_LABEL_TYPES goes past the last of the nine brushes and throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static Color GetColor(LabelType labelType)
        {
            return Brushes[(int)labelType].Color;
        }

        /// <summary>
        /// Changes the shared brush in place, so every label of this type picks up the colour on
        /// its next fallback draw in DrawAbsolute.
        /// </summary>
        public static void SetColor(LabelType labelType, Color color)
        {
            Brushes[(int)labelType].Color = color;
        }

        /// <summary>
        /// These two read and write the shared defaults in FontCollection, not the fonts of any
        /// instance.
        /// </summary>
        public static float GetFontSize(LabelFontSize size)
        {
            return ImageLabel.FontCollection.GetDefaultFontSize(size);
        }

        public static void SetFontSize(LabelFontSize size, float s)
        {
            ImageLabel.FontCollection.SetDefaultFontSize(size, s);  
        }

        public abstract string Text { get; set; }

        private string label = "";
        private bool newLine = true;
        private LabelType type;
        private LabelFontSize fontSize;
        /// <summary>
        /// Per-type display preferences. When they are set and the font manager allows creating
        /// fonts, they decide font size and colour instead of Brushes and the collection fonts.
        /// </summary>
        private LabelPreferences.DicomLabelProperties _labelProperties;

        protected ImageLabel(LabelType type, LabelFontSize fontSize, bool newLine, LabelPreferences.DicomLabelProperties labelProperties)
        {
            this.type = type;
            this.fontSize = fontSize;
            this.newLine = newLine;
            _labelProperties = labelProperties;
            // Without explicit properties, the application's label preferences are searched for
            // the level entry whose Type equals this label's type, and that entry's
            // LevelProperties are used.
            if( _labelProperties == null )
            {
                _labelProperties = Array.Find<LabelPreferences.DicomLabelLevelProperties> ( Meltavex.Pacs.PacsViewer.App.Instance.Preferences.Label.LabelLevelProperties, 
                    delegate ( LabelPreferences.DicomLabelLevelProperties levelProperties ) 
                    { return levelProperties.Type == this.type; } ).LevelProperties;
            }
        }

        public string Label
        {
            set
            {
				label = value;
            }
            get
            {
                return label;
            }
        }

        /// <summary>
        /// Joins Label and Text as "Label: Text" (Label "Zoom" and Text "2x" give "Zoom: 2x"); with
        /// a null or empty Label, the result is just Text.
        /// </summary>
        public string FormattedLabel
        {
            get
            {
                if (Label == null || Label.Length <= 0)
                    return Text;
                else
                    return Label + ": " + Text;
            }
        }
      
        public bool NewLine
        {
            set
            {
                newLine = value;
            }
            get
            {
                return newLine;
            }
        }

        /// <summary>
        /// This and Color read the preferences directly and ignore FontCollection and Brushes.
        /// </summary>
        public float SelectedFontSize
        {
            get
            {
                return _labelProperties.GetFontSize();
            }
        }

        public System.Drawing.Color Color
        {
            get
            {
                return _labelProperties.LabelColor;
            }
        }

        /// <summary>
        /// Always the default control font family, whatever the label type or preferences.
        /// </summary>
        public System.Drawing.FontFamily FontFamily
        {
            get
            {
                return System.Windows.Forms.Control.DefaultFont.FontFamily;
            }
        }

        /// <summary>
        /// Measures without drawing; ProcessLabel also appends this label's line width to
        /// lineWidths when NewLine is set.
        /// </summary>
        public void MeasureLabel(LabelFontManager lfm, IGraphicsRenderer g, System.Drawing.Rectangle area,
            System.Drawing.ContentAlignment alignment, int xoffset, int yoffset, System.Collections.ArrayList lineWidths,
            out System.Drawing.SizeF labelSize)
        {
            ProcessLabel(lfm, g, area, alignment, xoffset, yoffset, false, lineWidths, out labelSize);
        }

        public void DrawAligned(LabelFontManager fonts, IGraphicsRenderer g, System.Drawing.Rectangle area,
            System.Drawing.ContentAlignment alignment, int xoffset, int yoffset, out System.Drawing.SizeF labelSize)
        {
            // Passing null for lineWidths means no line widths are collected while drawing.
            ProcessLabel(fonts, g, area, alignment, xoffset, yoffset, true, null, out labelSize);
        }

        public void DrawAbsolute(LabelFontManager lfm, IGraphicsRenderer g, int x, int y, string text)
        {
            // Brushes is static, so this lock serialises drawing across every label instance.
            lock (Brushes)
            {
                if (_labelProperties == null || !lfm.AllowCreateFont)
                {
                    g.DrawString(text, lfm.FontCollection[fontSize], (Brush)Brushes[(int)type], new PointF((float)x, (float)y));
                }
                else
                {
                    // The size is the preference size plus GetFontIncrease, so larger screens get
                    // larger text; true is always passed as CreateFont's third argument here.
                    Font cachedFont = lfm.CreateFont(FontFamily, _labelProperties.GetFontSize() + GetFontIncrease(g), true);
                    Brush cachedBrush = new SolidBrush(_labelProperties.LabelColor);
                    g.DrawString(text, cachedFont, cachedBrush, new PointF((float)x, (float)y));
                }
            }
        }

        public SizeF MeasureString(IGraphicsRenderer g, LabelFontManager lfm, string text, bool scalefont)
        {
            Font f;
            // Picks the font by the same rule as DrawAbsolute so the measured size matches what is
            // drawn; scalefont reaches CreateFont only on the preference path.
            if (_labelProperties == null || !lfm.AllowCreateFont)
                f = lfm.FontCollection[fontSize];
            else
                f = lfm.CreateFont(FontFamily, _labelProperties.GetFontSize() + GetFontIncrease(g), scalefont);

            return g.MeasureString(text, f);
        }

		/// <summary>
		/// Adds one point per 1,048,576 screen pixels: a 1920x1080 screen (2,073,600 pixels) adds
		/// about 1.98. An empty ScreenSize adds nothing.
		/// </summary>
		private static float GetFontIncrease(IGraphicsRenderer g)
		{
			float fontSizeIncrease = 0.0f;
			if (g.ScreenSize != Size.Empty)
			{
				// Font size increase = pixel area / mega.
				fontSizeIncrease = g.ScreenSize.Width * g.ScreenSize.Height / Meg;
			}
			return fontSizeIncrease;
		}

        /// <summary>
        /// Left alignment puts the offset in from the area's left edge. Centre alignment ignores
        /// the offset; e.g. X 0, Right 200 and width 50 give 100 - 25 = 75. Anything else counts as
        /// right-aligned, with the offset in from the right edge.
        /// </summary>
        private int GetXAligned(ContentAlignment alignment, Rectangle area, int xoffset, int width)
        {
            if (IsAlignmentLeft(alignment))
            {
                return area.X + xoffset;
            }
            else if (IsAlignmentCenter(alignment))
            {
                return (area.X + area.Right) / 2 - width / 2;
            }
            else // right aligned
            {
                return area.Right - width - xoffset;
            }
        }

        /// <summary>
        /// Each of these six tests matches exactly one row or column of ContentAlignment's nine
        /// values.
        /// </summary>
        bool IsAlignmentTop(ContentAlignment alignment)
        {
            return alignment == ContentAlignment.TopLeft || alignment == ContentAlignment.TopCenter || alignment == ContentAlignment.TopRight;
        }

        bool IsAlignmentMiddle(ContentAlignment alignment)
        {
            return alignment == ContentAlignment.MiddleLeft || alignment == ContentAlignment.MiddleCenter || alignment == ContentAlignment.MiddleRight;
        }

        bool IsAlignmentBottom(ContentAlignment alignment)
        {
            return alignment == ContentAlignment.BottomLeft || alignment == ContentAlignment.BottomCenter || alignment == ContentAlignment.BottomRight;
        }

        bool IsAlignmentLeft(ContentAlignment alignment)
        {
            return alignment == ContentAlignment.TopLeft || alignment == ContentAlignment.MiddleLeft || alignment == ContentAlignment.BottomLeft;
        }

        bool IsAlignmentCenter(ContentAlignment alignment)
        {
            return alignment == ContentAlignment.TopCenter || alignment == ContentAlignment.MiddleCenter || alignment == ContentAlignment.BottomCenter;
        }

        bool IsAlignmentRight(ContentAlignment alignment)
        {
            return alignment == ContentAlignment.TopRight || alignment == ContentAlignment.MiddleRight || alignment == ContentAlignment.BottomRight;
        }

        /// <summary>
        /// FormattedLabel must not be null. draw also serves as scalefont when measuring, so a draw
        /// pass may measure with a scaled font while a measure-only pass does not.
        /// </summary>
        public void ProcessLabel(LabelFontManager lfm, IGraphicsRenderer g, System.Drawing.Rectangle area, System.Drawing.ContentAlignment alignment,
            int xoffset, int yoffset, bool draw, System.Collections.ArrayList lineWidths, out System.Drawing.SizeF labelSize)
        {
            string label = FormattedLabel;

            // An empty label yields a zero size, draws nothing and adds no line width.
            if (label.Length == 0)
            {
                labelSize = new System.Drawing.SizeF();
                return;
            }

            System.Drawing.SizeF sizef = MeasureString(g, lfm ,label, draw);
            labelSize = sizef;

            int y;
            if (IsAlignmentTop(alignment))
            {
                y = area.Y + yoffset;
            }
            else if (IsAlignmentMiddle(alignment))
            {
                // Uses integer halving: area Y 0, Bottom 100 and height 20 give 50 - 10 = 40.
                y = (area.Y + area.Bottom) / 2 - (int)sizef.Height / 2;
            }
            else // alignment is bottom
            {
                // Any alignment that is not top or middle is treated as bottom.
                y = area.Bottom - yoffset - (int)sizef.Height;
            }

            int x = GetXAligned(alignment, area, xoffset, (int)sizef.Width);

            if (draw)
                DrawAbsolute(lfm, g, x, y, label);

            // Left alignment records the label's right edge (x + width); right alignment records
            // the span from x to the area's right edge (width + xoffset). Centred labels record
            // nothing.
            if (newLine && lineWidths != null)
            {
                if (IsAlignmentLeft(alignment))
                    lineWidths.Add(x + (int)sizef.Width);
                else if (IsAlignmentRight(alignment))
                {
                    lineWidths.Add(area.Right - x);
                }
            }
        }
    }
}
