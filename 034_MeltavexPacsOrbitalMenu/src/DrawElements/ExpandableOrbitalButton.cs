/*
 * Draws an orbital button with an extra shaded band along its outer edge and a filled triangle at
 * the band's midpoint, and moves the button's stack panel inward to leave room for them. The
 * constructor creates both paths once. Every arrange pass then rebuilds their geometry from the
 * current Center, angles, Radius and Thickness, so the shapes follow any change to those values.
 */
using Meltavex.Pacs.OrbitalMenu.Helpers;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Meltavex.Pacs.OrbitalMenu.DrawElements
{
    /// <summary>
    /// Adds the band and arrow to what OrbitalButton draws, reusing its _canvas, _stackPanel and
    /// arc properties.
    /// </summary>
    public class ExpandableOrbitalButton : OrbitalButton
    {
        /// <summary>
        /// Created once in the constructor; only their Data and arrange rectangles change
        /// afterwards.
        /// </summary>
        protected Path _expanderColorPath;
        protected Path _triangle;
        /// <summary>
        /// Width of the outer band. It is an integer, so halving it below gives exactly 5.
        /// </summary>
        private int _expanderArcThickness = 10;
        /// <summary>
        /// Both brushes use the same dark gray with different alpha, 50 for the band and 150 for
        /// the arrow, so the arrow reads darker on top of the band.
        /// </summary>
        private Brush _expanderArcBrush = new SolidColorBrush(Color.FromArgb(50, 24, 24, 24));
        private Brush _expanderArrowBrush = new SolidColorBrush(Color.FromArgb(150, 24, 24, 24));

        public ExpandableOrbitalButton()
        {
            InitializeStackPanelChildren();
        }

        private void InitializeStackPanelChildren()
        {
            _expanderColorPath = new Path()
            {
                ClipToBounds = false,
                StrokeThickness = _expanderArcThickness,
                StrokeEndLineCap = PenLineCap.Flat,
                StrokeStartLineCap = PenLineCap.Flat,
                Stroke = _expanderArcBrush
            };
            // Added after anything the base constructor already put into _canvas and before the
            // triangle, so the Canvas draws the band above those and the arrow above the band.
            _canvas.Children.Add(_expanderColorPath);
            BindExpanderPath();

            _triangle = new Path()
            {
                ClipToBounds = false,
                StrokeThickness = 1.0,
                StrokeEndLineCap = PenLineCap.Flat,
                StrokeStartLineCap = PenLineCap.Flat,
                Fill = _expanderArrowBrush
            };
            _canvas.Children.Add(_triangle);
            BindArrowPath();
        }

        protected void BindExpanderPath()
        {
            // Sizing each path to the whole button keeps its area equal to the rectangle the
            // geometry is computed in and arranged into.
            OrbitalMenuHelper.BindProperties(_expanderColorPath, FrameworkElement.WidthProperty, this, "Width", System.Windows.Data.BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_expanderColorPath, FrameworkElement.HeightProperty, this, "Height", System.Windows.Data.BindingMode.OneWay);
        }

        protected void BindArrowPath()
        {
            OrbitalMenuHelper.BindProperties(_triangle, FrameworkElement.WidthProperty, this, "Width", System.Windows.Data.BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_triangle, FrameworkElement.HeightProperty, this, "Height", System.Windows.Data.BindingMode.OneWay);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Base layout runs first; the band and arrow are then rebuilt for the same finalSize
            // on every pass.
            base.ArrangeOverride(finalSize);
            UpdateArcAndArrow(finalSize);
            // Return the final size.
            return finalSize;
        }

        protected override void UpdateStackPanel(bool textVisible)
        {
            // The panel is smaller while text is shown: 16 units against 28.
            double stackPanelDiameter = textVisible ? 16 : 28;


            _stackPanel.Width = stackPanelDiameter;
            _stackPanel.Height = stackPanelDiameter;

            double stackPanelRadius = stackPanelDiameter / 2;

            Vector arcVector = this.ArcPath.GetCenterVector();


            // Scales ArcPath's center vector so the panel sits inside the band. Example: Radius
            // 50, Thickness 30 and visible text (panel radius 8) give a factor of 50 + (30 - 10) *
            // 0.9 - 8 = 60.
            Point arcPosition = this.ArcPath.Center + arcVector * (this.Radius + ((this.Thickness - this._expanderArcThickness) * 0.9) - stackPanelRadius);


            // Subtracting half the diameter on each axis centers the panel on arcPosition.
            _stackPanel.Arrange(new Rect(
                    arcPosition.X - stackPanelDiameter / 2,
                    arcPosition.Y - stackPanelDiameter / 2,
                    _stackPanel.Width,
                    _stackPanel.Height
                    )
                );
        }

        /// <summary>
        /// The band's radius is Radius + Thickness - 5. With the 10-unit stroke centered on that
        /// line, the band covers the outermost 10 units of the thickness. For example, Radius 50
        /// and Thickness 30 give a stroke from 70 to 80.
        /// </summary>
        protected void UpdateArcAndArrow(Size finalSize)
        {
            //draw the arc
            _expanderColorPath.Data = OrbitalMenuHelper.MakePaddedArcSegmentGeometry(
                Center,
                StartAngle,
                EndAngle,
                Radius + Thickness - _expanderArcThickness / 2, SmallAngle,
                1
                );

            _expanderColorPath.Arrange(new Rect(finalSize));

            //draw the arrow
            PathFigure triangle;
            // Copies go to SetupStartEndAngle by ref, so it can adjust them without changing the
            // StartAngle and EndAngle properties.
            double tempStartAngle = StartAngle;
            double tempEndAngle = EndAngle;
            OrbitalMenuHelper.SetupStartEndAngle(ref tempStartAngle, ref tempEndAngle, SmallAngle);

            // Midpoint angle in radians, as Math.Cos and Math.Sin expect; 0 and π/2 give π/4.
            double tempAngle = (tempStartAngle + tempEndAngle) / 2;

            // The triangle sits on the band's center line at the midpoint angle and is sized by
            // the band width.
            triangle = OrbitalMenuHelper.MakeTriangle(
                Center + new Vector(Math.Cos(tempAngle), Math.Sin(tempAngle)) * (Radius + Thickness - _expanderArcThickness / 2),
                tempAngle,
                _expanderArcThickness
                );
            triangle.IsFilled = true;
            // A single-figure PathGeometry lets the Path's Fill paint the triangle; IsFilled on
            // the figure is needed for that.
            PathGeometry expanderArrowGeometry = new PathGeometry(new System.Collections.Generic.List<PathFigure>() { triangle }, FillRule.Nonzero, null);

            _triangle.Data = expanderArrowGeometry;

            _triangle.Arrange(new Rect(finalSize));
        }

        protected override void SetupCommand()
        {
            base.SetupCommand();
        }
    }
}
