/*
 * Draws a string glyph by glyph along any WPF geometry. OnRender turns TextPath into a
 * PathGeometry and measures it once with GetLength. It then walks the characters, centring each
 * one at its running arc length, rotating it to the tangent there and drawing it. Text and
 * TextPath both use AffectsRender, so changing either one redraws the control.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Meltavex.Pacs.OrbitalMenu.DrawElements
{
    /// <summary>
    /// Draws its text one glyph after another along a geometry (the labels on the orbital menu's
    /// arcs). Each glyph sits on the path at its running distance and is turned to the path's tangent.
    /// </summary>
    public class TextOnPath : Control
    {
        /// <summary>
        /// Because of AffectsRender, setting Text re-runs OnRender. The default is an empty string,
        /// and OnRender draws nothing for it.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(TextOnPath),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The default is null, and OnRender draws nothing until a geometry is set.
        /// </summary>
        public static readonly DependencyProperty TextPathProperty = DependencyProperty.Register(
            "TextPath", typeof(Geometry), typeof(TextOnPath),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Geometry TextPath
        {
            get { return (Geometry)GetValue(TextPathProperty); }
            set { SetValue(TextPathProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // The base render still runs first, so the control's own background is drawn even when
            // there is no text.
            if (string.IsNullOrEmpty(Text) || TextPath == null)
            {
                return;
            }

            // CreateFromGeometry accepts any Geometry kind, such as an ellipse or a stream
            // geometry, so GetPointAtFractionLength can be used on it.
            PathGeometry path = PathGeometry.CreateFromGeometry(TextPath);
            double pathLength = GetLength(path);
            // A zero-length path, such as a lone point, would make middle / pathLength below
            // divide by zero.
            if (pathLength <= 0)
            {
                return;
            }

            var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            double distance = 0;
            foreach (char c in Text)
            {
                // Each character is formatted on its own so that its width is known and it can be
                // placed and rotated separately.
                var glyph = new FormattedText(c.ToString(), CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                                              typeface, FontSize, Foreground);
                // Example: if distance is 20 and the glyph is 10 wide, middle is 25. On a path of
                // length 24 the loop stops there, and this character and all later ones are
                // dropped.
                double middle = distance + glyph.WidthIncludingTrailingWhitespace / 2;
                if (middle > pathLength)
                {
                    break;
                }

                Point point, tangent;
                // Middle 25 on a path of length 100 gives the fraction 0.25, the point a quarter
                // of the way along.
                path.GetPointAtFractionLength(middle / pathLength, out point, out tangent);
                // Atan2 returns radians, which are converted to degrees for RotateTransform. A
                // tangent of (0,1) gives 90°, so the glyph runs downward.
                double angle = Math.Atan2(tangent.Y, tangent.X) * 180 / Math.PI;

                drawingContext.PushTransform(new RotateTransform(angle, point.X, point.Y));
                // The x shift by half the width centres the glyph on the point, and the y shift by
                // Baseline puts its baseline on the path.
                drawingContext.DrawText(glyph, new Point(point.X - glyph.WidthIncludingTrailingWhitespace / 2, point.Y - glyph.Baseline));
                // Pop undoes this glyph's rotation, so rotations don't build up from one glyph to
                // the next.
                drawingContext.Pop();

                // The advance uses the width including trailing whitespace, so spaces take up room
                // along the path.
                distance += glyph.WidthIncludingTrailingWhitespace;
            }
        }

        private static double GetLength(PathGeometry path)
        {
            // The flattened outline is a polyline; its segment lengths add up to the path length.
            double length = 0;
            foreach (PathFigure figure in path.GetFlattenedPathGeometry().Figures)
            {
                // The start point is reset for each figure, so the gap between separate figures is
                // not counted as length.
                Point last = figure.StartPoint;
                foreach (PathSegment segment in figure.Segments)
                {
                    // Flattening leaves line-type segments. Any other segment kind would add
                    // nothing to the length.
                    var polyLine = segment as PolyLineSegment;
                    var line = segment as LineSegment;
                    if (polyLine != null)
                    {
                        foreach (Point p in polyLine.Points)
                        {
                            length += (p - last).Length;
                            last = p;
                        }
                    }
                    else if (line != null)
                    {
                        length += (line.Point - last).Length;
                        last = line.Point;
                    }
                }
            }
            return length;
        }
    }
}
