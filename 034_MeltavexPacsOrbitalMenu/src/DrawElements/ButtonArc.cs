/*
 * ButtonArc draws one arc-shaped menu button as a Canvas of stacked shapes: the main arc, a shadow
 * path, an outer indicator band, a thin inner stroke, a centered StackPanel and an overlay arc
 * that greys the button out. The constructor creates the shapes in SetupChildren, then adds and
 * binds them in AddChildren, then makes the canvas the content. Arc geometry reaches the child
 * ArcPaths through one-way bindings to this control's Center, angle, Radius and Thickness
 * properties, which UpdateArcProperties can in turn bind to an ArcModel. Each arrange pass
 * arranges the arcs, picks the overlay fill from the command item's enabled state, and rebuilds
 * the indicator and inner-arc geometry.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Data;

using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.Pacs.OrbitalMenu.Helpers;

namespace Meltavex.Pacs.OrbitalMenu.DrawElements
{
    /// <summary>
    /// Don't use this class directly, use (for example) OrbitalMenuButton's DrawElement
    /// Draws an Arc button for an Orbital Menu
    /// </summary>
    public class ButtonArc : ArcButtonBase
    {

        // A color drawn on the out side of the arc as an indicator. 
        // This could serve as an indication of what color the user should be selecting, 
        // or show that the command is a special one, like a back button.
        public double IndicatorColorThickness
        {
            get { return (double)GetValue(IndicatorColorThicknessProperty); }
            set { SetValue(IndicatorColorThicknessProperty, value); }
        }

        /// <summary>
        /// Defaults to 10, and AffectsRender redraws the control when it changes. The indicator
        /// path's stroke thickness is bound to this value, and UpdateIndicatorColor offsets that
        /// path's radius by half of it.
        /// </summary>
        public static readonly DependencyProperty IndicatorColorThicknessProperty =
            DependencyProperty.Register("IndicatorColorThickness", typeof(double), typeof(ButtonArc),
            new FrameworkPropertyMetadata(10d, FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// Root of the visual tree and the button's Content. Children added later are drawn on top
        /// of earlier ones.
        /// </summary>
        protected Canvas _canvas;
        private ArcPath _arcPath;
        private ArcPath _disabledArcPath; // drawn on top of the button, disables visual contents
        /// <summary>
        /// Stroked with thickness 10 and round caps. Only its Width and Height are bound in this
        /// class.
        /// </summary>
        private System.Windows.Shapes.Path _arcPathShadow;

        /// <summary>
        /// Converter for the multi-binding that picks the indicator stroke brush from the command
        /// item and its parent.
        /// </summary>
        protected OrbitalMenuCommandItemToBrush _commandItemToBrush;
        protected System.Windows.Shapes.Path _thickInnerArc;
        protected System.Windows.Shapes.Path _indicatorColorPath;
        /// <summary>
        /// Integer, so the radius offset in UpdateIndicatorColor uses integer division. 2 / 2 gives
        /// 1, and an odd value such as 3 would also give 1.
        /// </summary>
        protected int _thickInnerArcThickness = 2;
        protected bool _showIndicatorColor = true;

        protected StackPanel _stackPanel;

        protected const int _IconSmallExpandable = 16;
        protected const int _IconSmall = 24;
        protected const int _IconLarge = 28;

        protected Brush _transparentBrush = new SolidColorBrush(Colors.Transparent);
        /// <summary>
        /// Alpha 200 of 255 makes a mostly opaque grey, so the overlay dims the content beneath it
        /// rather than hiding it fully.
        /// </summary>
        protected Brush _disabledBrush = new SolidColorBrush(Color.FromArgb(200, 100, 100, 100));

        /// <summary>
        /// The converter must exist before AddChildren, because BindIndicatorColorPath passes it
        /// into the multi-binding. SetupChildren must run before AddChildren, because AddChildren
        /// adds and binds the objects SetupChildren creates.
        /// </summary>
        public ButtonArc()
        {
            _commandItemToBrush = new OrbitalMenuCommandItemToBrush();

            SetupChildren();
            AddChildren();

            Content = _canvas;
        }


        protected override void SetupChildren()
        {
            _canvas = new Canvas() { ClipToBounds = false };

            _arcPath = new ArcPath() { ClipToBounds = false };
            _disabledArcPath = new ArcPath() { ClipToBounds = false };
            _arcPathShadow = new System.Windows.Shapes.Path() { StrokeThickness = 10, StrokeEndLineCap = PenLineCap.Round, StrokeStartLineCap = PenLineCap.Round };

            _thickInnerArc = new System.Windows.Shapes.Path() { ClipToBounds = false, StrokeThickness = _thickInnerArcThickness, StrokeEndLineCap = PenLineCap.Flat, StrokeStartLineCap = PenLineCap.Flat };
            // This takes the property's current value at creation time. BindIndicatorColorPath
            // later binds the stroke thickness to IndicatorColorThickness so that changes follow.
            _indicatorColorPath = new System.Windows.Shapes.Path() { ClipToBounds = false, StrokeThickness = this.IndicatorColorThickness, StrokeEndLineCap = PenLineCap.Flat, StrokeStartLineCap = PenLineCap.Flat };

            _stackPanel = new StackPanel() { ClipToBounds = false };
            _stackPanel.Orientation = Orientation.Vertical;
            _stackPanel.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            _stackPanel.HorizontalAlignment = HorizontalAlignment.Center;
        }

        /// <summary>
        /// The add order sets the z-order. The disabled overlay is added last, so its fill covers
        /// the arc, the indicator band and the StackPanel contents.
        /// </summary>
        protected override void AddChildren()
        {
            _canvas.Children.Add(_arcPath);
            _canvas.Children.Add(_arcPathShadow);
            BindArcPath();

            _canvas.Children.Add(_indicatorColorPath);
            BindIndicatorColorPath();

            _canvas.Children.Add(_thickInnerArc);
            OrbitalMenuHelper.BindProperties(_thickInnerArc, Shape.StrokeProperty, this, "Stroke", BindingMode.OneWay);

            _canvas.Children.Add(_stackPanel);

            _canvas.Children.Add(_disabledArcPath);

        }

        /// <summary>
        /// The overlay arc gets exactly the same geometry bindings as the main arc, so the two
        /// always coincide and the grey fill covers the button shape exactly.
        /// </summary>
        protected void BindArcPath()
        {
            OrbitalMenuHelper.BindProperties(_arcPath, WidthProperty, this, "Width", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arcPath, HeightProperty, this, "Height", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arcPath, ArcPath.CenterProperty, this, "Center", BindingMode.OneWay);

            OrbitalMenuHelper.BindProperties(_arcPath, ArcPath.ThicknessProperty, this, "Thickness", BindingMode.OneWay);

            OrbitalMenuHelper.BindProperties(_arcPath, ArcPath.StartAngleProperty, this, "StartAngle", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arcPath, ArcPath.EndAngleProperty, this, "EndAngle", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arcPath, ArcPath.RadiusProperty, this, "Radius", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arcPath, ArcPath.SmallAngleProperty, this, "SmallAngle", BindingMode.OneWay);

            OrbitalMenuHelper.BindProperties(_arcPath, Shape.FillProperty, this, "Fill", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arcPath, Shape.StrokeProperty, this, "Stroke", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arcPath, Shape.StrokeThicknessProperty, this, "StrokeThickness", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arcPath, ArcPath.StrokedProperty, this, "IsStroked", BindingMode.OneWay);

            // disabled arc path
            OrbitalMenuHelper.BindProperties(_disabledArcPath, WidthProperty, this, "Width", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_disabledArcPath, HeightProperty, this, "Height", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_disabledArcPath, ArcPath.CenterProperty, this, "Center", BindingMode.OneWay);

            OrbitalMenuHelper.BindProperties(_disabledArcPath, ArcPath.ThicknessProperty, this, "Thickness", BindingMode.OneWay);

            OrbitalMenuHelper.BindProperties(_disabledArcPath, ArcPath.StartAngleProperty, this, "StartAngle", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_disabledArcPath, ArcPath.EndAngleProperty, this, "EndAngle", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_disabledArcPath, ArcPath.RadiusProperty, this, "Radius", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_disabledArcPath, ArcPath.SmallAngleProperty, this, "SmallAngle", BindingMode.OneWay);

            OrbitalMenuHelper.BindProperties(_disabledArcPath, Shape.FillProperty, this, "Fill", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_disabledArcPath, Shape.StrokeProperty, this, "Stroke", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_disabledArcPath, Shape.StrokeThicknessProperty, this, "StrokeThickness", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_disabledArcPath, ArcPath.StrokedProperty, this, "IsStroked", BindingMode.OneWay);

            // arc path shadow
            OrbitalMenuHelper.BindProperties(_arcPathShadow, WidthProperty, this, "Width", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_arcPathShadow, HeightProperty, this, "Height", BindingMode.OneWay);
        }

        /// <summary>
        /// Binding to both CommandItem and CommandItem.Parent makes the converter re-run, and the
        /// indicator brush update, when either one changes.
        /// </summary>
        protected void BindIndicatorColorPath()
        {
            OrbitalMenuHelper.BindProperties(_indicatorColorPath, WidthProperty, this, "Width", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(_indicatorColorPath, HeightProperty, this, "Height", BindingMode.OneWay);

            OrbitalMenuHelper.BindProperties(_indicatorColorPath, Shape.StrokeThicknessProperty, this, "IndicatorColorThickness", BindingMode.OneWay);

            Binding[] bindings = new Binding[] {
                new Binding() { Source = this, Path = new PropertyPath("CommandItem"), Mode = BindingMode.OneWay },
                new Binding() { Source = this, Path = new PropertyPath("CommandItem.Parent"), Mode = BindingMode.OneWay }
            };

            OrbitalMenuHelper.MultiBindProperties(_indicatorColorPath, Shape.StrokeProperty, bindings, _commandItemToBrush);
        }

        /// <summary>
        /// Binds this control's size, center, thickness and radius to the model. Model changes then
        /// flow through this control into the child arcs via the bindings set in BindArcPath.
        /// StartAngle and EndAngle are not bound here.
        /// </summary>
        public void UpdateArcProperties(ArcModel model)
        {
            OrbitalMenuHelper.BindProperties(this, WidthProperty, model, "Width", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(this, HeightProperty, model, "Height", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(this, CenterProperty, model, "Center", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(this, ThicknessProperty, model, "Thickness", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(this, RadiusProperty, model, "Radius", BindingMode.OneWay);
        }


        /// <summary>
        /// With no command item, the StackPanel is collapsed, so the button shows only its arc
        /// shapes. Otherwise the panel is shown and the command is wired to this button.
        /// </summary>
        protected override void SetupCommand()
        {
            if (CommandItem != null)
            {
                _stackPanel.Visibility = System.Windows.Visibility.Visible;

                OrbitalMenuHelper.BindButtonCommand(this, CommandItem);
            }
            else
            {
                _stackPanel.Visibility = Visibility.Collapsed;
            }
        }

        public bool ShowIndicatorColor
        {
            get { return _showIndicatorColor; }
            set { _showIndicatorColor = value; }
        }

        public ArcPath ArcPath
        {
            get { return _arcPath; }
            set { _arcPath = value; }
        }

        /// <summary>
        /// When ClipToBounds is false, returning null means no layout clip. This lets the indicator
        /// band, which lies beyond Radius, draw outside the layout slot.
        /// </summary>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            if (ClipToBounds)
            {
                return base.GetLayoutClip(layoutSlotSize);
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Every child is arranged into the full final size, and that size is returned unchanged.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            UpdateArc(finalSize);
            UpdateIndicatorColor(finalSize);

            return finalSize;
        }

        protected override void UpdateArc(Size finalSize)
        {
            _arcPath.Arrange(new Rect(finalSize));

            // A null CommandItem counts as enabled, so the overlay stays transparent. Only an item
            // whose IsEnabled is not true gets the grey fill.
            if (CommandItem == null || CommandItem.IsEnabled == true)
            {
                _disabledArcPath.Fill = _transparentBrush;
            }
            else
            {
                _disabledArcPath.Fill = _disabledBrush;
            }
            _disabledArcPath.Arrange(new Rect(finalSize));
        }

        protected void UpdateIndicatorColor(Size finalSize)
        {
            // The path is centered half a band width outside Radius. For example, Radius 100 and
            // IndicatorColorThickness 10 give a center radius of 105, so the stroke covers radii
            // 100 to 110, just outside Radius. This geometry is rebuilt on every arrange pass.
            _indicatorColorPath.Data = OrbitalMenuHelper.MakePaddedArcSegmentGeometry(Center, StartAngle, EndAngle, Radius + IndicatorColorThickness / 2, SmallAngle, 0);
            _indicatorColorPath.Arrange(new Rect(finalSize));

            // Same construction for the thin stroke. With thickness 2 and Radius 100, the path
            // sits at radius 101 and covers radii 100 to 102.
            _thickInnerArc.Data = OrbitalMenuHelper.MakePaddedArcSegmentGeometry(Center, StartAngle, EndAngle, Radius + (_thickInnerArcThickness / 2), SmallAngle, 0);
            _thickInnerArc.Arrange(new Rect(finalSize));
        }

    }
}
