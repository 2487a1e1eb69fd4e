/*
 * Draws a clickable arc that toggles the orbital menu's expanded state: a main arc band, an inner
 * shadow stroke clipped to that band, a filled triangle at the arc's middle and four short
 * parallel arc lines. The constructor builds the children, places them on a canvas that becomes
 * the control's content, and registers for the MainMenuExpanderClicked message. A left-button
 * release broadcasts the toggled Visibility through the mediator rather than setting Expanded
 * directly, and Expanded changes only when that message reaches UpdateExpandedProperty. Every
 * arrange pass rebuilds the shadow, line and triangle geometries from the current bound
 * properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Meltavex.OrbitalMenuMessaging;
using Meltavex.Pacs.OrbitalMenu.Helpers;
using Meltavex.Pacs.OrbitalMenu.Models;

namespace Meltavex.Pacs.OrbitalMenu.DrawElements
{
    public class MainMenuExpander : MainMenuExpanderModel
    {
        /// <summary>
        /// The four _arcs paths hold the short decorative lines, which are filled in pairs by
        /// UpdateArcLines.
        /// </summary>
        private Canvas _canvas;
        private ArcPath _arc;
        private Path[] _arcs;
        private Path _triangle;
        private Path _arcPathShadow;

        public MainMenuExpander()
        {
            // SetupChildren must run first, because AddChildren adds and binds the fields it
            // creates.
            SetupChildren();
            AddChildren();
            Content = _canvas;
            OrbitalInternalMediator.Instance.Register(OrbitalInternalMessages.MainMenuExpanderClicked,
                                                      UpdateExpandedProperty);
            PreviewMouseLeftButtonUp += MainMenuExpander_PreviewLeftMouseUp;
        }

        #region Setup, Binding & UpdateControl

        protected override void SetupChildren()
        {
            _canvas = new Canvas();
            _arc = new ArcPath {ClipToBounds = false};
            _arcPathShadow = new Path {StrokeThickness = 8};
            _arcs = new Path[4];
            _triangle = new Path {ClipToBounds = false};
        }

        protected override void AddChildren()
        {
            // Canvas draws later children on top, so the shadow covers the main arc, and the
            // triangle and lines are drawn above both.
            _canvas.Children.Add(_arc);
            _canvas.Children.Add(_arcPathShadow);
            BindArcPath();
            _canvas.Children.Add(_triangle);
            BindOther(_triangle);
            for (int i = 0; i < 4; ++i)
            {
                _arcs[i] = new Path();
                _canvas.Children.Add(_arcs[i]);
                BindOther(_arcs[i]);
            }
        }

        private void BindArcPath()
        {
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.CenterProperty, this, "Center");
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.ThicknessProperty, this, "Thickness");
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.StartAngleProperty, this, "StartAngle");
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.EndAngleProperty, this, "EndAngle");
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.RadiusProperty, this, "Radius");
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.SmallAngleProperty, this, "SmallAngle");
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.FillProperty, this, "Fill");
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.StrokeProperty, this, "Stroke");
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.StrokeThicknessProperty, this, "StrokeThickness");
            OrbitalMenuHelper.BindProperties(_arc, ArcPath.StrokedProperty, this, "IsStroked");

            // Only the shadow's size is bound; its Stroke and Data are set on every arrange in
            // UpdateArc.
            OrbitalMenuHelper.BindProperties(_arcPathShadow, ArcPath.WidthProperty, this, "Width");
            OrbitalMenuHelper.BindProperties(_arcPathShadow, ArcPath.HeightProperty, this, "Height");
        }

        private void BindOther(Path other)
        {
            OrbitalMenuHelper.BindProperties(other, ArcPath.StrokeProperty, this, "Stroke");
            // Fill is bound to the Stroke source as well, so the triangle and lines are filled
            // with the same brush they are outlined with.
            OrbitalMenuHelper.BindProperties(other, ArcPath.FillProperty, this, "Stroke");
            OrbitalMenuHelper.BindProperties(other, ArcPath.StrokeThicknessProperty, this, "StrokeThickness");
        }

        

        #endregion

        private void UpdateExpandedProperty(object obj)
        {
            // Payloads that are not a Visibility are ignored and leave Expanded unchanged.
            if (obj is Visibility)
            {
                Expanded = (Visibility) obj;
            }
        }

        private void MainMenuExpander_PreviewLeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Sends the opposite of the current state: Visible becomes Collapsed, and Collapsed or
            // Hidden becomes Visible.
            OrbitalInternalMediator.Instance.NotifyColleagues(OrbitalInternalMessages.MainMenuExpanderClicked,
                                                              Expanded == Visibility.Visible
                                                                  ? Visibility.Collapsed
                                                                  : Visibility.Visible);
        }

        

        

        #region Certain arrange override methods

        protected override Size ArrangeOverride(Size finalSize)
        {
            UpdateArc(finalSize);
            UpdateArcLines(finalSize);
            UpdateTriangle(finalSize);
            return finalSize;
        }

        protected override void UpdateArc(Size finalSize)
        {
            // A new DropShadowEffect is created on each arrange, so it picks up the current
            // ArcPathShadowColor.
            DropShadow = new DropShadowEffect
                             {
                                 ShadowDepth = 5,
                                 BlurRadius = 20,
                                 Direction = 225,
                                 Color = ArcPathShadowColor
                             };
            _arcPathShadow.Stroke = Stroke;
            // The shadow arc sits 7 units inside Radius with an 8-unit stroke and is clipped to
            // the main arc's geometry, so only the part that overlaps the band shows.
            _arcPathShadow.Data = OrbitalMenuHelper.MakeArcSegmentGeometry(Center, StartAngle, EndAngle, Radius - 7,
                SmallAngle);
            _arcPathShadow.Clip = _arc.GetGeometry;
            _arcPathShadow.Arrange(new Rect(finalSize));
            _arc.Arrange(new Rect(finalSize));
        }

        private void UpdateArcLines(Size finalSize)
        {
            double startAngle = StartAngle, endAngle = EndAngle;

            OrbitalMenuHelper.SetupStartEndAngle(ref startAngle, ref endAngle, SmallAngle);

            // The span is split into 16 units, and each group of lines covers 6 units. Starting at
            // 0 and ending at 1.6 gives tanh 0.1, so the first group spans 0.1 to 0.7 and the
            // second spans 0.9 to 1.5, leaving one unit at each end and two between the groups.
            double tanh = (endAngle - startAngle)/16d;
            double xWidth = Thickness/3;
            double x = startAngle + tanh;
            double y = tanh*6;

            int index = 0;
            for (int i = 0; i < 2; ++i)
            {
                double xRadius = Radius + xWidth;
                // Adds nothing on the first pass; the second pass moves x forward 8 units, from 1
                // to 9.
                x += i*8*tanh;
                for (int j = 0; j < 2; ++j)
                {
                    // With Radius 100 and Thickness 30, each group gets one line at radius 110 and
                    // one at 120; index fills _arcs 0 to 3.
                    _arcs[index].Data = OrbitalMenuHelper.MakeArcSegmentGeometry(Center, x, x + y, xRadius, true);
                    _arcs[index].Arrange(new Rect(finalSize));
                    xRadius += xWidth;
                    ++index;
                }
            }
        }

        private void UpdateTriangle(Size finalSize)
        {
            double startAngle = StartAngle, endAngle = EndAngle;
            OrbitalMenuHelper.SetupStartEndAngle(ref startAngle, ref endAngle, SmallAngle);
            double midPoint = (startAngle + endAngle)/2;

            // The point sits at the middle angle, Thickness/2 beyond Radius. The size is truncated
            // to an int, so Thickness 30 gives 12.
            PathFigure triangle = OrbitalMenuHelper.MakeTriangle(Center + new Vector(Math.Cos(midPoint), Math.Sin(midPoint))*(Radius + Thickness/2), CarrotAngle, (int) (Thickness * 0.4));
            // Must be filled for the fill brush, bound to Stroke, to show.
            triangle.IsFilled = true;

            PathGeometry triangleGeometry = new PathGeometry(new PathFigure[] {triangle});
            _triangle.Data = triangleGeometry;
            _triangle.Arrange(new Rect(finalSize));
        }

        #endregion

        

        /// <summary>
        /// Left empty, so the base SetupCommand is not run for this control.
        /// </summary>
        protected override void SetupCommand()
        {
        }


        /// <summary>
        /// These mouse overrides do not call their base versions; clicks are handled only through
        /// PreviewMouseLeftButtonUp.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
        }

    }
}
