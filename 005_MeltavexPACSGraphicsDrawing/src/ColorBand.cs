/*
 * Describes one band of a color transfer function: values between Min and Max are tinted with
 * Color at up to Opacity percent, along a square, triangular or trapezoidal opacity profile.
 * GetOpacity gives the profile's height at one value. IntegrateColor averages that profile over an
 * interval by adding up the exact areas of its straight pieces, and returns the band color with
 * that average as alpha. Color is marked XmlIgnore, so the color is written to XML through the
 * ARGB integer property instead.
 */
using System;
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing
{
    [Serializable]
    public class ColorBand
    {
        private string _name = "";
        private float _min;
        private float _max;
        private bool _include;
        private Color _color = Color.Black;
        /// <summary>
        /// Percent scale: IntegrateColor divides by 100, so full coverage at 100 gives an alpha of
        /// 1.
        /// </summary>
        private int _opacity = 100;
        private ColorBandShape _shape = ColorBandShape.Trapezoid;

        /// <summary>
        /// Fraction of the band width taken by each ramp of the trapezoid; with Min 0 and Max 10
        /// the ramps run from 0 to 2 and from 8 to 10. It has no public property, so XML
        /// serialization never writes it and it stays 0.2.
        /// </summary>
        private float _trapezoidPercent = 0.2f;

        public ColorBand()
        {
        }

        public ColorBand(string name, float min, float max, bool include, Color color, int opacity, ColorBandShape shape)
        {
            _name = name;
            _min = min;
            _max = max;
            _include = include;
            _color = color;
            _opacity = opacity;
            _shape = shape;
        }

        [System.Xml.Serialization.XmlAttribute("Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [System.Xml.Serialization.XmlAttribute("Min")]
        public float Min
        {
            get { return _min; }
            set { _min = value; }
        }

        [System.Xml.Serialization.XmlAttribute("Max")]
        public float Max
        {
            get { return _max; }
            set { _max = value; }
        }

        [System.Xml.Serialization.XmlAttribute("Include")]
        public bool Include
        {
            get { return _include; }
            set { _include = value; }
        }

        /// <summary>
        /// This ARGB integer is the form in which the color is serialized, under the attribute name
        /// Color.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Color")]
        public int ColorInt
        {
            get { return _color.ToArgb(); }
            set { _color = Color.FromArgb(value); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        [System.Xml.Serialization.XmlAttribute("Opacity")]
        public int Opacity
        {
            get { return _opacity; }
            set { _opacity = value; }
        }

        [System.Xml.Serialization.XmlAttribute("Shape")]
        public ColorBandShape Shape
        {
            get { return _shape; }
            set { _shape = value; }
        }

        /// <summary>
        /// start <= end
        /// </summary>
        public PixelValue IntegrateColor(double start, double end)
        {

            // The interval is clipped to the band first. Because tmpStart is at least start and
            // tmpEnd at most end, an empty or reversed input always returns Transparent here, so
            // the division by end - start below never sees zero.
            double tmpStart = Math.Max(Min, start);
            double tmpEnd = Math.Min(Max, end);

            if (!Include || tmpStart >= tmpEnd) return PixelValue.Transparent;

            double o = 0;
            // Each case adds up the area under the opacity curve over the clipped interval. The
            // triangle and trapezoid pieces are straight lines, so averaging their endpoint
            // heights times the width is exact. A shape value outside these cases leaves o at 0,
            // which gives the band color with alpha 0.
            switch (_shape)
            {
                case ColorBandShape.Square:
                    tmpStart = Math.Max(Min, start);
                    tmpEnd = Math.Min(Max, end);
                    o = (tmpEnd - tmpStart) * Opacity;
                    break;
                case ColorBandShape.Triangle:
                    float middle = (Min + Max) / 2;
                    tmpStart = Math.Max(Min, start);
                    tmpEnd = Math.Min(middle, end);

                    if (tmpStart < tmpEnd)
                        o += (tmpEnd - tmpStart) * (GetOpacity(tmpStart) + GetOpacity(tmpEnd)) / 2;

                    tmpStart = Math.Max(middle, start);
                    tmpEnd = Math.Min(Max, end);

                    if (tmpStart < tmpEnd)
                        o += (tmpEnd - tmpStart) * (GetOpacity(tmpStart) + GetOpacity(tmpEnd)) / 2;
                    break;
                case ColorBandShape.Trapezoid:
                    // Worked example with Min 0, Max 10, Opacity 100, integrated over the whole
                    // band: s is 2 and e is 8. The rising ramp gives 2 × (0 + 100) / 2 = 100, the
                    // plateau gives 6 × 100 = 600, and the falling ramp gives 100, for a total of
                    // 800.
                    float s = Min + _trapezoidPercent * (Max - Min);
                    float e = Max - _trapezoidPercent * (Max - Min);

                    tmpStart = Math.Max(Min, start);
                    tmpEnd = Math.Min(s, end);
                    if (tmpStart < tmpEnd)
                        o += (tmpEnd - tmpStart) * (GetOpacity(tmpStart) + GetOpacity(tmpEnd)) / 2;

                    tmpStart = Math.Max(s, start);
                    tmpEnd = Math.Min(e, end);
                    if (tmpStart < tmpEnd)
                        o += (tmpEnd - tmpStart) * Opacity;

                    tmpStart = Math.Max(e, start);
                    tmpEnd = Math.Min(Max, end);
                    if (tmpStart < tmpEnd)
                        o += (tmpEnd - tmpStart) * (GetOpacity(tmpStart) + GetOpacity(tmpEnd)) / 2;

                    break;
            }

            var pixel = PixelValue.FromArgb(Color.ToArgb());
            // Area divided by interval width is the mean opacity in percent, and dividing by 100
            // turns it into alpha. The example above yields 800 / 100 / 10 = 0.8. Parts of the
            // interval outside the band count as zero, so partial overlap lowers alpha.
            pixel.A = (float)(o / 100d / (end - start));
            return pixel;
        }

        public double GetOpacity(double pt)
        {
            // Outside [Min, Max] the band contributes nothing. The bounds themselves count as
            // inside and give 0 on the sloped shapes.
            if (pt < _min || pt > _max) return 0;

            switch (_shape)
            {
                case ColorBandShape.Square:
                    return _opacity;
                case ColorBandShape.Triangle:
                    float middle = (_min + _max) / 2;
                    // Both halves divide by middle - Min, which equals Max - middle, so the value
                    // peaks at Opacity at the middle and falls to 0 at either end.
                    if (pt < middle) return _opacity * (pt - _min) / (middle - _min);
                    else return _opacity * (_max - pt) / (middle - _min);
                case ColorBandShape.Trapezoid:
                    float pt1 = Min + _trapezoidPercent * (Max - Min);
                    float pt2 = Max - _trapezoidPercent * (Max - Min);
                    // The falling ramp divides by pt1 - Min, the same width as Max - pt2, because
                    // both ramps are the same fraction of the band. For Min 0, Max 10, Opacity
                    // 100, the value 9 gives 100 × 1 / 2 = 50.
                    if (pt < pt1) return _opacity * (pt - _min) / (pt1 - _min);
                    else if (pt <= pt2) return _opacity;
                    else return _opacity * (_max - pt) / (pt1 - _min);
                default:
                    throw new NotImplementedException();
            }
        }

        public ColorBand Clone()
        {
            // A shallow copy is enough to give an independent band, because every field is a value
            // type or an immutable string.
            return this.MemberwiseClone() as ColorBand;
        }
    }
}
