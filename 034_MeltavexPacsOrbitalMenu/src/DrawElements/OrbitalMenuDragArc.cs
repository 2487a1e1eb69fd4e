/*
 * Acts as a grip that moves the orbital menu: it draws an arc with a row of dots and turns
 * left-button drags into movement messages. Mouse-down stores the pointer in screen coordinates.
 * Each move while the button is held sends the screen-space step since the last point as
 * OnMoveOrbitalMenu through OrbitalInternalMediator, then advances the stored point. Mouse-up ends
 * the sequence. The arc's shape and brushes are bound one way to this control, and the dot
 * geometry is rebuilt on every arrange pass.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Meltavex.OrbitalMenuMessaging;
using Meltavex.Pacs.OrbitalMenu.Helpers;
using Meltavex.Pacs.OrbitalMenu.Models;

namespace Meltavex.Pacs.OrbitalMenu.DrawElements
{
    public class OrbitalMenuDragArc : ArcButtonBase
    {
        private Canvas _canvas;
        private Path _dots;
        private ArcPath _arc;
        /// <summary>
        /// Dot radius and number of dots passed to MakeDotArc whenever the dots are built.
        /// </summary>
        protected double _dotRadius = 2.0;
        protected double _dotCount = 5.0;

        public OrbitalMenuDragArc()
        {
            // Set after all base construction has run, so this 2 replaces the 10 from
            // GenericButton's initializer.
            _dragThreshold = 2;
            SetupChildren();
        }

        /// <summary>
        /// Runs from the constructor, so the first dot geometry uses whatever property values exist
        /// at construction; ArrangeOverride replaces it on every layout pass.
        /// </summary>
        protected override void SetupChildren()
        {
            _canvas = new Canvas();
            // The canvas becomes the button's content and holds the arc and then the dots, so the
            // dots draw on top.
            this.Content = _canvas;

            _arc = new ArcPath();

            BindArcPath();

            _dots = new Path();
            this.BindDots(_dots);
            _dots.Data = OrbitalMenuHelper.MakeDotArc(
                this.Center,
                this.DotsStartAngle,
                this.DotsEndAngle,
                this.Radius,
                this.SmallAngle,
                this._dotCount,
                this._dotRadius,
                true);

            _canvas.Children.Add(_arc);
            _canvas.Children.Add(_dots);
        }

        /// <summary>
        /// One-way bindings make the ArcPath redraw from this control's shape and brush properties;
        /// the control's IsStroked feeds the path's StrokedProperty.
        /// </summary>
        private void BindArcPath()
        {
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.CenterProperty, this, "Center", System.Windows.Data.BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.ThicknessProperty, this, "Thickness", System.Windows.Data.BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.StartAngleProperty, this, "StartAngle", System.Windows.Data.BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.EndAngleProperty, this, "EndAngle", System.Windows.Data.BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.RadiusProperty, this, "Radius", System.Windows.Data.BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.SmallAngleProperty, this, "SmallAngle", System.Windows.Data.BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arc, Shape.FillProperty, this, "Fill", System.Windows.Data.BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arc, Shape.StrokeProperty, this, "Stroke", System.Windows.Data.BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arc, Shape.StrokeThicknessProperty, this, "StrokeThickness", System.Windows.Data.BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.StrokedProperty, this, "IsStroked", System.Windows.Data.BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arc, FrameworkElement.HeightProperty, this, "Height", System.Windows.Data.BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arc, FrameworkElement.WidthProperty, this, "Width", System.Windows.Data.BindingMode.OneWay);
        }

        private void BindDots(Path dots)
        {
            OrbitalMenuHelper.BindProperties(dots, Shape.StrokeProperty, this, "Stroke", System.Windows.Data.BindingMode.OneWay);
            // Fill is also bound to Stroke, so the dots are solid in the stroke color.
            OrbitalMenuHelper.BindProperties(dots, Shape.FillProperty, this, "Stroke", System.Windows.Data.BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(dots, Shape.StrokeThicknessProperty, this, "StrokeThickness", System.Windows.Data.BindingMode.OneWay);
        }

        /// <summary>
        /// Only records the drag anchor and flags; the base mouse-down handler is not invoked.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Screen coordinates are used because the menu moves under the pointer during the
                // drag, and a point relative to this control would shift with each move.
                _dragLocation = this.PointToScreen(e.GetPosition(this));
                _leftMouseDown = true;
                _dragging = false;
            }
        }

        /// <summary>
        /// Clearing _leftMouseDown stops later moves from sending anything until the next press.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            _leftMouseDown = false;
            _dragging = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            double dist = 0;
            if (e.LeftButton == MouseButtonState.Pressed &&
                _leftMouseDown)
            {
                var currentScreenPoint = this.PointToScreen(e.GetPosition(this));
                // Example: anchor (100,100) and pointer now at (104,97) give (4,-3), the step the
                // menu is told to move.
                Vector vector = new Vector(currentScreenPoint.X - _dragLocation.X, currentScreenPoint.Y - _dragLocation.Y);

                dist = OrbitalMenuHelper.GetDistanceBetweenPoints(_dragLocation, e.GetPosition(this));

                OrbitalInternalMediator.Instance.NotifyColleagues(OrbitalInternalMessages.OnMoveOrbitalMenu, vector);

                // Advancing the anchor makes each message a step from the previous move rather
                // than a total from the press point.
                _dragLocation = currentScreenPoint;
            }
            // _dragging flips once dist passes _dragThreshold and stays set until the next
            // mouse-down or mouse-up clears it.
            if (dist > _dragThreshold && !_dragging)
            {
                _dragging = true;
            }
        }
        #region "Properties"
        #region DotsStartAngle
        public static readonly DependencyProperty DotsStartAngleProperty =
            DependencyProperty.Register(
                "DotsStartAngle",
                typeof(double),
                typeof(OrbitalMenuDragArc),
                new FrameworkPropertyMetadata(
                    0.0,
                    FrameworkPropertyMetadataOptions.AffectsRender)
                );

        public double DotsStartAngle
        {
            get
            {
                return (double)GetValue(DotsStartAngleProperty);
            }

            set
            {
                SetValue(DotsStartAngleProperty, value);
            }
        }
        #endregion DotsStartAngle

        #region DotsEndAngle
        /// <summary>
        /// Together with the DotsStartAngle default of 0, the 2π default spans a full turn.
        /// </summary>
        public static readonly DependencyProperty DotsEndAngleProperty =
            DependencyProperty.Register(
                "DotsEndAngle",
                typeof(double),
                typeof(OrbitalMenuDragArc),
                new FrameworkPropertyMetadata(
                    (System.Math.PI * 2.0),
                    FrameworkPropertyMetadataOptions.AffectsRender)
                );

        public double DotsEndAngle
        {
            get
            {
                return (double)GetValue(DotsEndAngleProperty);
            }

            set
            {
                SetValue(DotsEndAngleProperty, value);
            }
        }
        #endregion DotsEndAngle
        #endregion "Properties"

        #region "Overides"
        protected override Size ArrangeOverride(Size finalSize)
        {
            _arc.Arrange(new Rect(finalSize));
            // Places the dots at Radius + Thickness / 2, the middle of the arc band; Radius 40 and
            // Thickness 20 put them at 50. Here true is passed where the constructor passes
            // SmallAngle.
            _dots.Data = OrbitalMenuHelper.MakeDotArc(
                this.Center, 
                this.DotsStartAngle, 
                this.DotsEndAngle, 
                this.Radius + this.Thickness / 2.0, 
                true, 
                this._dotCount, 
                this._dotRadius,
                true);
            _dots.Arrange(new Rect(finalSize));
            // Return the final size.
            return finalSize;
        }
        #endregion "Overrides"
    }
}
