#region Using Statements

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Meltavex.Pacs.ViewerDicomImaging;

#endregion

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// The label fonts of one view or print job: a FontCollection fitted to the area the labels
    /// are drawn in, and the fonts made from label preferences, which are kept until Dispose.
    /// </summary>
    public class LabelFontManager : IDisposable
    {
        private ImageLabel.FontCollection _fontCollection = new ImageLabel.FontCollection();
        private Dictionary<string, Font> _createdFonts = new Dictionary<string, Font>();
        private float _scale = 1.0f;

        public LabelFontManager()
        {
            AllowCreateFont = true;
        }

        /// <summary>
        /// When false, labels draw with the collection fonts instead of fonts made from their
        /// preferences.
        /// </summary>
        public bool AllowCreateFont { get; set; }

        public ImageLabel.FontCollection FontCollection
        {
            get { return _fontCollection; }
        }

        /// <summary>
        /// A font of the given family and size, scaled by the last AdjustFonts when scaleFont is
        /// true. Fonts are made once per family and size and belong to this manager.
        /// </summary>
        public Font CreateFont(FontFamily family, float size, bool scaleFont)
        {
            float emSize = scaleFont ? size * _scale : size;
            string key = family.Name + "|" + emSize.ToString(System.Globalization.CultureInfo.InvariantCulture);
            Font font;
            if (!_createdFonts.TryGetValue(key, out font))
            {
                font = new Font(family, emSize);
                _createdFonts.Add(key, font);
            }
            return font;
        }

        /// <summary>
        /// Sizes the fonts to the drawing area: the medium font becomes area height times factor
        /// (e.g. 0.024 of a 1000 pixel film gives 24), the others keep their proportion.
        /// </summary>
        public void AdjustFonts(Rectangle area, float factor)
        {
            _fontCollection.ResetFonts();
            _scale = area.Height * factor / ImageLabel.FontCollection.GetDefaultFontSize(ImageLabel.LabelFontSize.MEDIUM);
            _fontCollection.ScaleFonts(_scale, false);
        }

        /// <summary>
        /// Fits the four corner label stacks into the area: the upper and lower stack of a side
        /// must fit the height together, and the left and right labels of the top or bottom must
        /// fit the width together. Fonts shrink by the largest overflow and never grow past their
        /// default sizes.
        /// </summary>
        public void AdjustFonts(IGraphicsRenderer g, Rectangle area, ArrayList upperLeft, ArrayList upperRight,
            ArrayList lowerLeft, ArrayList lowerRight)
        {
            _fontCollection.ResetFonts();
            _scale = 1.0f;

            SizeF ul = MeasureStack(g, area, upperLeft, ContentAlignment.TopLeft);
            SizeF ur = MeasureStack(g, area, upperRight, ContentAlignment.TopRight);
            SizeF ll = MeasureStack(g, area, lowerLeft, ContentAlignment.BottomLeft);
            SizeF lr = MeasureStack(g, area, lowerRight, ContentAlignment.BottomRight);

            float height = Math.Max(ul.Height + ll.Height, ur.Height + lr.Height);
            float width = Math.Max(ul.Width + ur.Width, ll.Width + lr.Width);

            float scale = 1.0f;
            if (height > area.Height)
                scale = Math.Min(scale, area.Height / height);
            if (width > area.Width)
                scale = Math.Min(scale, area.Width / width);

            if (scale < 1.0f)
            {
                _scale = scale;
                _fontCollection.ScaleFonts(scale);
            }
        }

        /// <summary>
        /// The size of a corner's labels drawn one under the other: the summed heights and the
        /// widest label.
        /// </summary>
        private SizeF MeasureStack(IGraphicsRenderer g, Rectangle area, ArrayList labels, ContentAlignment alignment)
        {
            SizeF stack = SizeF.Empty;
            if (labels == null)
                return stack;

            foreach (ImageLabel label in labels)
            {
                SizeF size;
                label.MeasureLabel(this, g, area, alignment, 0, 0, new ArrayList(), out size);
                stack.Height += size.Height;
                stack.Width = Math.Max(stack.Width, size.Width);
            }
            return stack;
        }

        public void Dispose()
        {
            _fontCollection.Dispose();
            foreach (Font font in _createdFonts.Values)
            {
                font.Dispose();
            }
            _createdFonts.Clear();
        }
    }
}
