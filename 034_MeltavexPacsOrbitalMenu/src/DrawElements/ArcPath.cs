using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Meltavex.Pacs.OrbitalMenu.Helpers;

namespace Meltavex.Pacs.OrbitalMenu.DrawElements
{
    /// <summary>
    /// Defines a shape that takes a Path Geometry and draws it with a brush and pen.
    /// </summary>
    public class ArcPath : Shape
    {
        public static readonly DependencyProperty CenterProperty =
            DependencyProperty.Register("Center", typeof(Point), typeof(ArcPath),
            new FrameworkPropertyMetadata(new Point(150, 150), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(ArcPath),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register("EndAngle", typeof(double), typeof(ArcPath),
            new FrameworkPropertyMetadata(6.283185307179586, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(ArcPath),
            new FrameworkPropertyMetadata(20.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ThicknessProperty =
            DependencyProperty.Register("Thickness", typeof(double), typeof(ArcPath),
            new FrameworkPropertyMetadata(20.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SmallAngleProperty =
            DependencyProperty.Register("SmallAngle", typeof(bool), typeof(ArcPath),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokedProperty =
            DependencyProperty.Register("Stroked", typeof(bool), typeof(ArcPath),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Arrange and measure are invalidated along with render, so a change to the arc also
        /// changes the layout bounds.
        /// </summary>
        static ArcPath()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ArcPath),
                new FrameworkPropertyMetadata(typeof(ArcPath))
                {
                    AffectsArrange = true,
                    AffectsMeasure = true
                });
        }

        /// <summary>
        /// Gets or sets the center of the Arc as a Point. 
        /// </summary>
        public Point Center
        {
            get { return (Point)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the starting angle in radians of the Arc.
        /// </summary>
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ending angle in radians of the Arc.
        /// </summary>
        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Radius of the Arc
        /// </summary>
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Thickness of the Arc.
        /// </summary>
        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the arc should take up less angle.
        /// </summary>
        public bool SmallAngle
        {
            get { return (bool)GetValue(SmallAngleProperty); }
            set { SetValue(SmallAngleProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the arc is stroked or filled.
        /// </summary>
        public bool Stroked
        {
            get { return (bool)GetValue(StrokedProperty); }
            set { SetValue(StrokedProperty, value); }
        }

        /// <summary>
        /// Gets the center of the arc.
        /// </summary>
        public Point CenterPoint
        {
            // The label anchor sits along the bisector of the normalised start and end angles, at
            // the radius plus three quarters of the thickness.
            get
            {
                var start = StartAngle;
                var end = EndAngle;
                OrbitalMenuHelper.SetupStartEndAngle(ref start, ref end, SmallAngle);
                var centerAngle = (start + end) / 2;
                return Center + new Vector(System.Math.Cos(centerAngle), System.Math.Sin(centerAngle)) * (Radius + Thickness * 0.75);
            }
        }

        /// <summary>
        /// This returns a unit direction along the bisector, using the same angle normalisation as
        /// CenterPoint.
        /// </summary>
        public Vector GetCenterVector()
        {
            var start = StartAngle;
            var end = EndAngle;
            OrbitalMenuHelper.SetupStartEndAngle(ref start, ref end, SmallAngle);
            var centerAngle = (start + end) / 2;
            return new Vector(System.Math.Cos(centerAngle), System.Math.Sin(centerAngle));
        }

        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            // Returning null keeps the arc from being clipped to its layout slot unless
            // ClipToBounds is explicitly set, because the geometry can extend outside that slot.
            if (!base.ClipToBounds)
            {
                return null;
            }

            return base.GetLayoutClip(layoutSlotSize);
        }

        #region Shape Implementation

        protected override Geometry DefiningGeometry
        {
            get
            {
                // The geometry is rebuilt on every access from the current property values, so no
                // cached geometry goes stale.
                return OrbitalMenuHelper.MakeArc(Center, StartAngle, EndAngle, Radius, Thickness, SmallAngle, Stroked);
            }
        }

        #endregion

        /// <summary>
        /// This exposes the same geometry as DefiningGeometry to callers outside the class, for
        /// example for hit testing.
        /// </summary>
        public Geometry GetGeometry
        {
            get
            {
                return OrbitalMenuHelper.MakeArc(Center, StartAngle, EndAngle, Radius, Thickness, SmallAngle, Stroked);
            }
        }
    }
}
