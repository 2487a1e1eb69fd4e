/*
 * Base for arc-shaped menu buttons that registers dependency properties for an arc's geometry
 * (center, start and end angle, radius, thickness, small-angle flag) and its look (fill, stroke,
 * shadow). Every property is flagged AffectsRender, so any change schedules a new render.
 * Subclasses draw through the empty SetupChildren, AddChildren and UpdateArc hooks.
 * PropertyChanged is separate from the dependency-property system, and setting one of these
 * properties does not raise it. Setting Thickness through its setter also updates the drag
 * threshold kept by DraggableButton.
 */
namespace Meltavex.Pacs.OrbitalMenu.Models
{
    #region Usings

    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Effects;

    using Meltavex.Pacs.OrbitalMenu.DrawElements;
    using Meltavex.Pacs.OrbitalMenu.Interfaces;

    #endregion

    public abstract class ArcButtonBase : DraggableButton, IArcModel, INotifyPropertyChanged
    {
        #region Static Fields

        /// <summary>
        /// This DropShadowEffect is created once at registration, and every instance that sets no
        /// value of its own shares it; the default brushes below are shared the same way.
        /// </summary>
        public static readonly DependencyProperty DropShadowProperty =
          DependencyProperty.Register(
            "DropShadow",
            typeof(DropShadowEffect),
            typeof(ArcButtonBase),
            new FrameworkPropertyMetadata(
              new DropShadowEffect(), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ArcPathShadowColorProperty =
          DependencyProperty.Register(
            "ArcPathShadowColor",
            typeof(Color),
            typeof(ArcButtonBase),
            new FrameworkPropertyMetadata(Colors.Red, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty FillProperty =
          DependencyProperty.Register(
            "Fill",
            typeof(Brush),
            typeof(ArcButtonBase),
            new FrameworkPropertyMetadata(
              new SolidColorBrush(Colors.Green), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokeProperty =
          DependencyProperty.Register(
            "Stroke",
            typeof(Brush),
            typeof(ArcButtonBase),
            new FrameworkPropertyMetadata(
              new SolidColorBrush(Colors.Red), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Registered under the name "IsStroked", which is the name XAML and bindings must use
        /// rather than the field name.
        /// </summary>
        public static readonly DependencyProperty StrokedProperty =
          DependencyProperty.Register(
            "IsStroked",
            typeof(bool),
            typeof(ArcButtonBase),
            new FrameworkPropertyMetadata(
              true, FrameworkPropertyMetadataOptions.AffectsRender));
        
        public static readonly DependencyProperty StrokeThicknessProperty =
          DependencyProperty.Register(
            "StrokeThickness",
            typeof(double),
            typeof(ArcButtonBase),
            new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Center defaults to (1, 1), and Radius and Thickness below default to 10 and 1, until a
        /// subclass or markup sets the real geometry.
        /// </summary>
        public static readonly DependencyProperty CenterProperty =
          DependencyProperty.Register(
            "Center",
            typeof(Point),
            typeof(ArcButtonBase),
            new FrameworkPropertyMetadata(new Point(1d, 1d), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StartAngleProperty =
          DependencyProperty.Register(
            "StartAngle",
            typeof(double),
            typeof(ArcButtonBase),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty EndAngleProperty =
          DependencyProperty.Register(
            "EndAngle",
            typeof(double),
            typeof(ArcButtonBase),
            new FrameworkPropertyMetadata(1.5707963267948966, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty RadiusProperty =
          DependencyProperty.Register(
            "Radius",
            typeof(double),
            typeof(ArcButtonBase),
            new FrameworkPropertyMetadata(10d, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ThicknessProperty =
          DependencyProperty.Register(
            "Thickness",
            typeof(double),
            typeof(ArcButtonBase),
            new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SmallAngleProperty =
          DependencyProperty.Register(
            "SmallAngle",
            typeof(bool),
            typeof(ArcButtonBase),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));
        
        #endregion


        #region Public Properties

        /// <summary>
        /// These wrappers only forward to GetValue and SetValue and cast the stored object back to
        /// the declared type.
        /// </summary>
        public DropShadowEffect DropShadow
        {
            get { return (DropShadowEffect)GetValue(DropShadowProperty); }
            set { SetValue(DropShadowProperty, value); }
        }

        public Color ArcPathShadowColor
        {
            get { return (Color)GetValue(ArcPathShadowColorProperty); }
            set { SetValue(ArcPathShadowColorProperty, value); }
        }

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public bool IsStroked
        {
            get { return (bool)GetValue(StrokedProperty); }
            set { SetValue(StrokedProperty, value); }
        }
        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }
        public Point Center
        {
            get { return (Point)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }

        }

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }

        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }

        }

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }

        }

        /// <summary>
        /// The setter also sets _dragThreshold to half the thickness, so a thickness of 20 gives a
        /// threshold of 10. Bindings, styles and direct SetValue calls write the dependency
        /// property without running this setter, so they leave the threshold unchanged.
        /// </summary>
        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set
            {
                SetValue(ThicknessProperty, value);
                _dragThreshold = value / 2;
            }
        }

        public bool SmallAngle
        {
            get { return (bool)GetValue(SmallAngleProperty); }
            set { SetValue(SmallAngleProperty, value); }

        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Empty overridable hooks for subclasses that build child elements and lay out the arc;
        /// nothing in this class calls them.
        /// </summary>
        protected virtual void SetupChildren()
        {
        }

        protected virtual void AddChildren()
        {
        }

        protected virtual void UpdateArc(Size finalSize)
        {
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raises PropertyChanged with this object as sender. Copying the delegate first means the
        /// null check and the call use the same handler even if a subscriber detaches in between.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        ///   Raised when a public property of this object is set.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///   Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyExpression">The property that has a new value.</param>
        /// <typeparam name="T">A type</typeparam>
        protected virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                return;
            }

            // With no subscribers, the expression is never inspected.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                // The name comes from a member-access lambda such as () => this.Radius, whose body
                // is a MemberExpression on a ConstantExpression that holds the object, and that
                // object becomes the sender. Any other shape, such as a method call or a property
                // reached through another member like () => this.Child.Name, passes these checks
                // and raises nothing.
                var body = propertyExpression.Body as MemberExpression;
                if (body != null)
                {
                    var constantExpression = body.Expression as ConstantExpression;
                    if (constantExpression != null)
                    {
                        handler(constantExpression.Value, new PropertyChangedEventArgs(body.Member.Name));
                    }
                }
            }
        }

        #endregion
    }
}
