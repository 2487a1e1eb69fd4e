/*
 * Holds the geometry and appearance of an arc (center, radius, thickness, start and end angles,
 * stroke and fill) as dependency properties on a Freezable, so it can be bound, cloned or frozen
 * like other WPF resources. Angles are in radians, as the 0.5π default end angle shows.
 * ResetToDefaults and Copy assign the same eight geometry and stroke properties and leave Fill,
 * Stroke and Visibility as they are.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Meltavex.Pacs.OrbitalMenu.Interfaces;

namespace Meltavex.Pacs.OrbitalMenu.Models
{
    /// <summary>
    /// As a Freezable, once frozen any setter here throws InvalidOperationException, so
    /// ResetToDefaults and Copy work only on unfrozen instances.
    /// </summary>
    public class ArcModel : Freezable, IArcModel
    {
        public ArcModel()
        {
        }

        /// <summary>
        /// Freezable calls this to get the blank instance that Clone and CloneCurrentValue then
        /// fill with this object's property values.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ArcModel();
        }

        /// <summary>
        /// Sets fixed values; EndAngle 1.57 is about a quarter turn, giving a roughly 90-degree arc
        /// of radius 10 and thickness 1 around (1, 1).
        /// </summary>
        public void ResetToDefaults()
        {
            IsStroked = true;
            StrokeThickness = 1.0;
            Center = new Point(1, 1);
            StartAngle = 0.0;
            EndAngle = 1.57;
            Radius = 10;
            Thickness = 1.0;
            SmallAngle = false;
        }

        /// <summary>
        /// Does nothing unless obj is an ArcModel, so null is ignored. Only the eight geometry and
        /// stroke properties are copied, and Fill, Stroke and Visibility keep their current values.
        /// </summary>
        public void Copy(object obj)
        {
            if (obj is ArcModel)
            {
                var c = obj as ArcModel;
                IsStroked = c.IsStroked;
                StrokeThickness = c.StrokeThickness;
                Center = c.Center;
                StartAngle = c.StartAngle;
                EndAngle = c.EndAngle;
                Radius = c.Radius;
                Thickness = c.Thickness;
                SmallAngle = c.SmallAngle;
            }
        }

        /// <summary>
        /// Visible by default; nothing in ResetToDefaults or Copy changes it.
        /// </summary>
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register(
                "Visibility",
                typeof(Visibility),
                typeof(ArcModel),
                new FrameworkPropertyMetadata(
                    Visibility.Visible,
                    FrameworkPropertyMetadataOptions.AffectsRender
                    )
                );

        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        /// <summary>
        /// Default brushes are a solid purple fill and a solid red stroke, used whenever a caller
        /// sets neither.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register(
                "Fill",
                typeof(Brush),
                typeof(ArcModel),
                new FrameworkPropertyMetadata(
                    new SolidColorBrush(Colors.Purple),
                    FrameworkPropertyMetadataOptions.AffectsRender
                    )
                );

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register(
                "Stroke",
                typeof(Brush),
                typeof(ArcModel),
                new FrameworkPropertyMetadata(
                    new SolidColorBrush(Colors.Red),
                    FrameworkPropertyMetadataOptions.AffectsRender
                    )
                );

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        /// <summary>
        /// Registered under the name IsStroked, which is the name binding paths use, even though
        /// the field is called StrokedProperty.
        /// </summary>
        public static readonly DependencyProperty StrokedProperty =
            DependencyProperty.Register(
                "IsStroked",
                typeof(bool),
                typeof(ArcModel),
                new FrameworkPropertyMetadata(
                    true,
                    FrameworkPropertyMetadataOptions.AffectsRender
                    )
                );

        public bool IsStroked
        {
            get { return (bool)GetValue(StrokedProperty); }
            set { SetValue(StrokedProperty, value); }
        }

        /// <summary>
        /// Defaults to 1.0, the same value ResetToDefaults restores.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register(
                "StrokeThickness",
                typeof(double),
                typeof(ArcModel),
                new FrameworkPropertyMetadata(
                    1.0,
                    FrameworkPropertyMetadataOptions.AffectsRender
                    )
                );

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Default center (1, 1), matching ResetToDefaults.
        /// </summary>
        public static readonly DependencyProperty CenterProperty =
            DependencyProperty.Register(
                "Center",
                typeof(Point),
                typeof(ArcModel),
                new FrameworkPropertyMetadata(
                    new Point(1, 1),
                    FrameworkPropertyMetadataOptions.AffectsRender
                    )
                );

        public Point Center
        {
            get { return (Point)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register(
                "StartAngle",
                typeof(double),
                typeof(ArcModel),
                new FrameworkPropertyMetadata(
                    0.0,
                    FrameworkPropertyMetadataOptions.AffectsRender
                    )
                );

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        /// <summary>
        /// Default 0.5π, a quarter turn from the 0 start angle.
        /// </summary>
        public static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register(
                "EndAngle",
                typeof(double),
                typeof(ArcModel),
                new FrameworkPropertyMetadata(
                    0.50*Math.PI,
                    FrameworkPropertyMetadataOptions.AffectsRender
                    )
                );

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        /// <summary>
        /// The default radius 10 and thickness 1.0 below match the values ResetToDefaults assigns.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register(
                "Radius",
                typeof(double),
                typeof(ArcModel),
                new FrameworkPropertyMetadata(
                    10.0,
                    FrameworkPropertyMetadataOptions.AffectsRender
                    )
                );

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public static readonly DependencyProperty ThicknessProperty =
            DependencyProperty.Register(
                "Thickness",
                typeof(double),
                typeof(ArcModel),
                new FrameworkPropertyMetadata(
                    1.0,
                    FrameworkPropertyMetadataOptions.AffectsRender
                    )
                );

        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        /// <summary>
        /// Defaults to false; arc geometry helpers receive this flag together with the start and
        /// end angles.
        /// </summary>
        public static readonly DependencyProperty SmallAngleProperty =
            DependencyProperty.Register(
                "SmallAngle",
                typeof(bool),
                typeof(ArcModel),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.AffectsRender
                    )
                );

        public bool SmallAngle
        {
            get { return (bool)GetValue(SmallAngleProperty); }
            set { SetValue(SmallAngleProperty, value); }
        }
    }
}
