/*
 * Renders a menu button shaped as an arc segment, with an icon placed near the outer edge of the
 * arc and an optional label drawn along a curved path. The arrange pass first lets the base class
 * lay out the arc. It then builds the text path and sizes and places the icon panel, using a
 * smaller panel when a label is shown. A hidden TextBox on the canvas supplies text measurements
 * and the font size for the curved label. Dropping another orbital, expandable or menu button onto
 * it raises DroppedOnto with a model that pairs the dragged item's command with this button's
 * command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Meltavex.Pacs.OrbitalMenu.Helpers;
using Meltavex.Pacs.OrbitalMenu.Models;

namespace Meltavex.Pacs.OrbitalMenu.DrawElements
{
    public class OrbitalButton : ButtonArc
    {
        #region Fields

        /// <summary>
        /// The icon host goes inside the base _stackPanel, while the curved label and the hidden
        /// measuring TextBox go on the base _canvas.
        /// </summary>
        protected ContentControl _imageContentControl;
        protected TextOnPath _textOnPath;
        protected TextBox _measureableText = new TextBox();
        protected Geometry _textPath;

        /// <summary>
        /// Labels are drawn 14 units beyond Radius, plus another 16 when the text runs in reverse.
        /// </summary>
        protected const int _textRadiusOffset = 14;
        protected const int _FontSize = 12;
        protected const double _defaultTextHeight = 16;

        #endregion

        /// <summary>
        /// The sender argument carries a DragDropModel of the dragged and target command items, and
        /// the event args are null.
        /// </summary>
        public event EventHandler DroppedOnto;

        public OrbitalButton()
        {
            InitializeStackPanelChildren();
        }

        private void InitializeStackPanelChildren()
        {
            // Foreground is assigned once here, not bound.
            _imageContentControl = new ContentControl
                                       {
                                           Foreground = Foreground,
                                           Width = 24,
                                           Height = 24
                                       };
            _textOnPath = new TextOnPath
                              {
                                  Foreground = Foreground,
                                  FontSize = _FontSize
                              };
            _stackPanel.Children.Add(_imageContentControl);
            _stackPanel.Width = 24;
            _stackPanel.Height = 24;
            _canvas.Children.Add(_textOnPath);

            _canvas.Children.Add(_measureableText);
            // Hidden, so it is never visible but still takes part in layout, and it can be
            // measured for the label geometry.
            _measureableText.Visibility = Visibility.Hidden;
            _measureableText.BorderThickness = new Thickness();
        }

        #region Properties

        public ContentControl ImageContentControl
        {
            get { return _imageContentControl; }
            set { _imageContentControl = value; }
        }

        public TextOnPath TextOnPath
        {
            get { return _textOnPath; }
            set { _textOnPath = value; }
        }

        public Geometry TextPath
        {
            get { return _textPath; }
            set { _textPath = value; }
        }

        public TextBox MeasureableText
        {
            get { return _measureableText; }
            set { _measureableText = value; }
        }

        public StackPanel StackPanel
        {
            get { return _stackPanel; }
        }

        /// <summary>
        /// Reads and writes through CommandItem, so it requires a command item to be set.
        /// </summary>
        public bool IsChecked
        {
            get { return CommandItem.IsChecked; }
            set { CommandItem.IsChecked = value; }
        }

        #endregion

        #region Certain arrange override methods

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The base arrange runs first so the arc is laid out before the label and icon are
            // placed relative to it.
            base.ArrangeOverride(finalSize);
            bool hasText = UpdateTextPath(finalSize);
            UpdateStackPanel(hasText);
            return finalSize;
        }

        protected bool UpdateTextPath(Size finalSize)
        {
            PathGeometry geometry = null;
            if (_textOnPath != null && !String.IsNullOrEmpty(_textOnPath.Text))
            {
                bool forwardsText = true;
                double startAngle = StartAngle;
                double endAngle = EndAngle;
                double radius = Radius;

                Point startPoint = Center + new Vector(Math.Cos(startAngle), Math.Sin(startAngle))*radius;
                Point endPoint = Center + new Vector(Math.Cos(endAngle), Math.Sin(endAngle))*radius;

                // If the start point lies to the right of the end point, the angles are swapped so
                // the text runs left to right. For example, start 0 and end π/2 give points at
                // Center.X+r and Center.X, so they are swapped. In that case the radius grows by
                // the text height and the text is drawn in reverse.
                if (startPoint.X > endPoint.X)
                {
                    double swap = startAngle;
                    startAngle = endAngle;
                    endAngle = swap;
                    _measureableText.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    radius += _defaultTextHeight;
                    forwardsText = false;
                }

                // With Radius 100, the label path radius is 114 when running forwards and 130 when
                // reversed.
                geometry = OrbitalMenuHelper.CreateArcPathSegments(Center, startAngle, endAngle,
                                                                   radius + _textRadiusOffset, _measureableText,
                                                                   forwardsText, SmallAngle);
                // The label takes the font size of the measuring TextBox, so the drawn text
                // matches what was measured.
                _textOnPath.FontSize = _measureableText.FontSize;
            }
            // The label is hidden when there is no text or the helper returns no geometry; the
            // return value tells UpdateStackPanel which case applied.
            if (geometry == null)
            {
                _textOnPath.Visibility = Visibility.Hidden;
            }
            else
            {
                _textOnPath.Visibility = Visibility.Visible;
                _textOnPath.TextPath = geometry;
            }
            _textOnPath.Arrange(new Rect(finalSize));
            return geometry != null;
        }

        protected virtual void UpdateStackPanel(bool textVisible)
        {
            double width = textVisible ? 24 : 28;
            _stackPanel.Width = width;
            _stackPanel.Height = width;
            double offset = width/2;
            Vector vector = ArcPath.GetCenterVector();
            // With Radius 100, Thickness 40 and a label shown, the panel's centre is 100 + 36 − 12
            // = 124 along the centre vector, in a 24×24 box. Without a label it is 122, in a 28×28
            // box.
            Point insertionPoint = ArcPath.Center + vector*(Radius + Thickness*0.9 - offset);
            _stackPanel.Arrange(new Rect((insertionPoint.X) - (width/2),
                                         (insertionPoint.Y) - (width/2),
                                         _stackPanel.Width,
                                         _stackPanel.Height));
        }

        #endregion

        #region Binding

        protected override void SetupCommand()
        {
            base.SetupCommand();
            _stackPanel.Visibility = Visibility.Visible;
            OrbitalMenuHelper.BindOrbitalButton(this, CommandItem);
            // NaN means Auto in WPF, so the icon host now sizes to the bound content instead of
            // the fixed 24×24 set at construction.
            _imageContentControl.Width = Double.NaN;
            _imageContentControl.Height = Double.NaN;
        }

        #endregion

        #region DroppedOnto

        protected override void OnDrop(DragEventArgs e)
        {
            // The types are checked in order and only the first match raises the event; other
            // dropped data is ignored, and base OnDrop is not called.
            if (e.Data.GetDataPresent(typeof (OrbitalButton)))
            {
                OrbitalButton button = (OrbitalButton) e.Data.GetData(typeof (OrbitalButton));
                if (DroppedOnto != null)
                {
                    DroppedOnto(new DragDropModel(button.CommandItem, CommandItem), null);
                }
            }
            else if (e.Data.GetDataPresent(typeof(ExpandableOrbitalButton)))
            {
                ExpandableOrbitalButton button = (ExpandableOrbitalButton)e.Data.GetData(typeof(ExpandableOrbitalButton));
                if (DroppedOnto != null)
                {
                    DroppedOnto(new DragDropModel(button.CommandItem, CommandItem), null);
                }
            }
            else if (e.Data.GetDataPresent(typeof(MenuButton)))
            {
                MenuButton button = (MenuButton)e.Data.GetData(typeof(MenuButton));
                if (DroppedOnto != null)
                {
                    DroppedOnto(new DragDropModel(button.CommandItem, CommandItem), null);
                }
            }
        }

        #endregion
    }
}
