/*
 * Draws a thumbnail of a presentation group's screen layout. Each image box of each display set is
 * scaled from its fractional spatial position into the area above a centred number label, with
 * tile grid lines inside it and a 3D border whose middle ring turns red while the group is
 * selected. The control subscribes to change events on the view model, on its display sets and on
 * their image boxes, re-hooking as items come and go, and repaints on each change. A click selects
 * the group, and a left-button drag past the system drag size starts a drag-and-drop carrying the
 * control itself. Keeping the mouse still for one timer tick shows a tooltip describing the image
 * box under the cursor. The control's size follows its parent's client size.
 */
using System;
using System.Drawing;
using Meltavex.Common.ComponentModel;
using System.Windows.Forms;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;
using Meltavex.Common.DicomData;
using Meltavex.Applications.PacsViewer;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Meltavex.Pacs.SeriesStudyPresenter.WinForms
{
	internal class DisplaySetPresentationGroupPreviewControl : Control
	{

		/// <summary>
		/// Number of nested one-pixel rings drawn by Draw3dBorder, and the inset of the layout area
		/// from each edge in painting and hover hit-testing.
		/// </summary>
		private static readonly int BorderWidth = 3;
		private static readonly int TextSpacer = 2; // spacing above the text
		/// <summary>
		/// Height reserved at the bottom for the group number; subtracted from the layout height in
		/// OnPaint, in the hover tick and in SetSize.
		/// </summary>
		private static readonly int LabelTextHeight = Control.DefaultFont.Height + 2; // this is padding above and below the text
		/// <summary>
		/// True only while the blocking DoDragDrop call runs, so mouse moves during the drag
		/// neither start another drag nor touch the tooltip.
		/// </summary>
		private bool _isDragging = false;
		/// <summary>
		/// Set when the hover tick shows the tooltip and cleared when the mouse moves; while it is
		/// true, mouse moves do not restart the hover timer.
		/// </summary>
		private bool _toolTipVisible = false;
		/// <summary>
		/// Colour of the middle ring of the outer border, recomputed from IsSelected by
		/// DataContextIsSelectedPropertyChanged.
		/// </summary>
		private Color _borderColor = SystemColors.ControlLight;
		private Pen _borderPen;
		private ToolTip _toolTip;
		/// <summary>
		/// Each tick stops the timer, so the tooltip check runs once per pause rather than every
		/// 250 ms.
		/// </summary>
		private Timer _mouseHoverTimer;
		/// <summary>
		/// Updated at the end of every OnMouseMove and compared against the current position to
		/// decide whether the mouse has stayed still.
		/// </summary>
		private Point _lastMouseLocation;
		private Point _moustClickPoint; // mouse down plus move starts drag and drop
		
		/// <summary>
		///  The parent container. Its client size determines the size of this
		///  preview control, see SetSize below.
		/// </summary>
		private Control _parent = null;

		private PresentationGroupViewModel _dataContext;
        /// <summary>
        /// Swaps event subscriptions from the old view model to the new one. Assigning the current
        /// instance does nothing, and assigning null leaves the control painting "{No layout}".
        /// </summary>
        public PresentationGroupViewModel DataContext
        {
            get
            {
                return _dataContext;
            }

            set
            {
                if ( value != _dataContext )
                {
                    if(_dataContext != null)
                    {
                        DeinitializeDataContext(_dataContext);
                    }

                    // The field is assigned before InitializeDataContext runs, so
                    // DataContextIsSelectedPropertyChanged reads the new model through
                    // DataContext.
                    if((_dataContext = value) != null)
                    {
                        InitializeDataContext(_dataContext);
                    }
                }
            }
        }

        public DisplaySetPresentationGroupPreviewControl()
        {
            _toolTip = new ToolTip() { UseAnimation = true };
            _mouseHoverTimer = new Timer() { Interval = 250 };
            _mouseHoverTimer.Tick += OnMouseHoverTimerTick;
            _borderPen = new Pen(Color.LightGray, BorderWidth);
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            BackColor = Color.Black;
        }

        /// <summary>
        /// The layout area is the client size minus BorderWidth on each side, less the label height
        /// and spacer at the bottom. For example, a 160x130 control with a LabelTextHeight of 15
        /// gives width 154 and height 130-6-15-2 = 107.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            Pen redPen = new Pen(Color.White);
            SolidBrush brush = new System.Drawing.SolidBrush(Color.Yellow);

            // The outer frame is Width-1 by Height-1 so that lines drawn at Right and Bottom stay
            // inside the client area.
            Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
            float width = Width - (2 * BorderWidth);
            float height = (Height - (2 * BorderWidth) - LabelTextHeight - TextSpacer);
            float x = 0;
            float y = 0;
            SizeF size = new SizeF();
            Draw3dBorder(rect, pe.Graphics, _borderColor);

            if(DataContext == null)
            {
                string noLayoutString = "{No layout}";
                size = pe.Graphics.MeasureString(noLayoutString, Control.DefaultFont);
                x = (width / 2) - (size.Width / 2) + BorderWidth;
                y = (height / 2) + BorderWidth;

                pe.Graphics.DrawString(noLayoutString, Control.DefaultFont, brush, x, y);

            }
            else
            {
				foreach (DisplaySetDefinitionViewModel displaySet in _dataContext.DisplaySetsSequence)
				{
					foreach (ImageBoxDefinitionViewModel imageBox in displaySet.ImageBoxesSequence)
					{
						// SpatialPosition holds fractions of the layout area. With width 154, X =
						// 0.5 and Width = 0.5 give rect.X = 77+3 = 80 and rect.Width = 77.
						rect.X = (int)(width * imageBox.SpatialPosition.X + BorderWidth);
						rect.Y = (int)(height * imageBox.SpatialPosition.Y + BorderWidth);
						rect.Width = (int)(width * imageBox.SpatialPosition.Width);
						rect.Height = (int)(height * imageBox.SpatialPosition.Height);

                        float blockWidth = rect.Width / imageBox.TileDimensions.Width;
                        float blockHeight = rect.Height / imageBox.TileDimensions.Height;

                        // N columns need N-1 divider lines at multiples of blockWidth, so a 1x1
                        // image box gets no grid lines.
                        for (int i = 1; i < imageBox.TileDimensions.Width; i++)
                        {
                            pe.Graphics.DrawLine(redPen, rect.X + (blockWidth * i), rect.Y, rect.X + (blockWidth * i), rect.Y + rect.Height);
                        }

                        for (int i = 1; i < imageBox.TileDimensions.Height; i++)
                        {
                            pe.Graphics.DrawLine(redPen, rect.X, rect.Y + (blockHeight * i), rect.X + rect.Width, rect.Y + (blockHeight * i));
                        }

                        // Drawn after the grid lines so the frame sits on top of them. Inner
                        // frames always use ControlLight, whatever the selection state.
                        Draw3dBorder(rect, pe.Graphics, SystemColors.ControlLight);

					}
				}


				// Centres the group number horizontally under the layout area, TextSpacer below
				// it.
				size = pe.Graphics.MeasureString(DataContext.Number.ToString(), Control.DefaultFont);
				x = (width / 2) - (size.Width / 2) + BorderWidth;
				y = height + TextSpacer + BorderWidth;

				pe.Graphics.DrawString(DataContext.Number.ToString(), Control.DefaultFont, brush, x, y);
            }
            // Called after drawing, so Paint event subscribers draw on top of the preview.
            base.OnPaint(pe);

        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if(DataContext != null)
            {
                // Just set this item to selected.  We'll allow the Tab Manager to clear the selection for any
                // previously selected preview.
                DataContext.IsSelected = true;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Every press is recorded as the origin against which OnMouseMove measures drag
            // distance.
            _moustClickPoint = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!_isDragging)
            {
                if (e.Button == MouseButtons.Left)
                {
                    Size dragSize = SystemInformation.DragSize;
                    // A drag starts once the pointer moves at least the system drag size in either
                    // axis from the press point. With a 4x4 drag size, moving from (10,10) to
                    // (14,11) starts it.
                    if(Math.Abs(e.X - _moustClickPoint.X) >= dragSize.Width || Math.Abs(e.Y - _moustClickPoint.Y) >= dragSize.Height)
                    {
                        _isDragging = true;
                        // DoDragDrop blocks until the drop finishes. The control passes itself as
                        // the data so the drop target can identify the preview.
                        DoDragDrop((object)this, DragDropEffects.Move);
                        _isDragging = false;
                        _moustClickPoint = new Point();
                    }
                }
                // With delta 1 only an identical point counts as within, so any movement hides the
                // tooltip and stops the timer. The following Start then restarts the 250 ms
                // countdown from zero.
                if (PointWithinDeltaOfLastKnownPoint(e.Location, 1) == false)
                {
                    _toolTip.Hide(this);
                    _toolTipVisible = false;
                    _mouseHoverTimer.Stop();
                }
                if (_toolTipVisible == false)
                {
                    _mouseHoverTimer.Start();
                }

            }
            _lastMouseLocation = e.Location;

        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Stopping the timer keeps a tooltip from appearing after the pointer has left. A
            // tooltip that is already shown is not hidden here.
            _mouseHoverTimer.Stop();
        }
        /// <summary>
        /// Moves the SizeChanged subscription from the previous parent to the new one and sizes the
        /// control immediately, so it fits without waiting for a resize.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            if (_parent != null)
            {
                _parent.SizeChanged -= OnParentSizeChanged;
            }
            
            if((_parent = this.Parent) != null)
            {
                _parent.SizeChanged += OnParentSizeChanged;
                SetSize(_parent.ClientSize);
            }

            base.OnParentChanged(e);
        }

        /// <summary>
        /// This is the event handler for a timer tick.  This indicates that the
        /// mouse has been hovering over the preview for 250 milliseconds and the
        /// tooltip should display information about where the mouse is hovering.
        /// </summary>
        /// <param name="sender">Not used</param>
        /// <param name="e">Not used</param>
        private void OnMouseHoverTimerTick(object sender, EventArgs e)
        {
            // Control.MousePosition is in screen coordinates; converting it to client coordinates
            // allows comparison with _lastMouseLocation and the image box fractions.
            Point globalMousePosition = Control.MousePosition;
            Point localMousePosition = PointToClient(globalMousePosition);

            _mouseHoverTimer.Stop();
            if (DataContext != null)
            {
                // The tooltip is shown only if the pointer is exactly where the last mouse move
                // left it.
                if (PointWithinDeltaOfLastKnownPoint(localMousePosition, 1) == true)
                {
                    ImageBoxDefinitionViewModel ibvmMouseOver = null;
                    DisplaySetDefinitionViewModel dsvmMouseOver = null;

                    float width = Width - (2 * BorderWidth);
                    float height = (Height - (2 * BorderWidth) - LabelTextHeight - TextSpacer);

                    foreach (DisplaySetDefinitionViewModel displaySet in _dataContext.DisplaySetsSequence)
                    {
                        foreach (ImageBoxDefinitionViewModel imageBox in displaySet.ImageBoxesSequence)
                        {
							// The fraction tested is the client coordinate divided by the layout
							// size. For example, X = 77 with width 154 gives 0.5.
							if (imageBox.SpatialPosition.Contains(
								((float)localMousePosition.X / width),
								(float)localMousePosition.Y / height))
							{
								ibvmMouseOver = imageBox;
								dsvmMouseOver = displaySet;
								// Leaves the inner loop; the check below then shows the tooltip
								// and leaves the outer loop, so when boxes overlap the first match
								// in sequence order wins.
								break;
							}
                        }
                        if (ibvmMouseOver != null)
                        {
                            // The tooltip is offset down by the cursor height so it does not cover
                            // the pointer.
                            _toolTip.Show(GetImageBoxDescription(dsvmMouseOver, ibvmMouseOver), this,
								new System.Drawing.Point(localMousePosition.X, localMousePosition.Y + Cursor.Current.Size.Height));
                            _toolTipVisible = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method is an event handler for the parent control's Client Area Size
        /// changed event.
        /// </summary>
        /// <param name="sender">The control raising the event</param>
        /// <param name="e">Optional information about the event (not used)</param>
        private void OnParentSizeChanged(object sender, EventArgs e)
        {
			// Refresh repaints synchronously, so the preview is redrawn at its new size straight
			// away.
			SetSize(Parent.ClientSize);
            Refresh();
        }

        /// <summary>
        /// This method handles PropertyChanged events for the DataContext view model, of type
        /// PresentationGroupViewModel.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Property changed event args.</param>
        private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change repaints. IsSelected first recomputes the border colour so
            // that repaint uses it.
            switch (e.PropertyName)
            {
                case "IsSelected":
                    DataContextIsSelectedPropertyChanged();
                    break;
            }
            Refresh();
        }
        private void OnDataContextDisplaySetsCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // Old items are unhooked before new ones are hooked, so a replaced display set ends up
            // subscribed only if it is also among the new items.
            if(e.OldItems != null)
            {
                foreach( DisplaySetDefinitionViewModel dsvm in e.OldItems)
                {
                    DisplaySetRemovedFromPresentationGroup(dsvm);
                }
            }
            if( e.NewItems != null)
            {
                foreach( DisplaySetDefinitionViewModel dsvm in e.NewItems)
                {
                    DisplaySetAddedToPresentationGroup(dsvm);
                }
            }
            Refresh();
        }

        private void OnDisplaySetImageBoxesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if(e.OldItems != null)
            {
                foreach (ImageBoxDefinitionViewModel ibvm in e.OldItems)
                {
                    ImageBoxRemovedFromDisplaySet(ibvm);
                }
            }
            if(e.NewItems != null)
            {
                foreach(ImageBoxDefinitionViewModel ibvm in e.NewItems)
                {
                    ImageBoxAddedToDisplaySet(ibvm);
                }
            }
            Refresh();
        }

        private void OnDisplaySetImageBoxPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            // Only properties that change what OnPaint draws trigger a repaint.
            switch(e.PropertyName)
            {
                case "LayoutType":
                case "SpatialPosition":
                case "TileDimensions":
                    Refresh();
                    break;
            }
		}

        /// <summary>
        /// Hooks the image boxes of the existing display sets first, then the group's own events.
        /// It then sets the border colour from the current IsSelected and repaints.
        /// </summary>
        private void InitializeDataContext(PresentationGroupViewModel dataContext)
        {
            foreach( DisplaySetDefinitionViewModel dsvm in dataContext.DisplaySetsSequence)
            {
                DisplaySetAddedToPresentationGroup(dsvm);
            }
            dataContext.PropertyChanged += OnDataContextPropertyChanged;
            dataContext.DisplaySetsSequence.CollectionChanged += OnDataContextDisplaySetsCollectionChanged;
            DataContextIsSelectedPropertyChanged();
            Refresh();
        }

        private void DeinitializeDataContext(PresentationGroupViewModel dataContext)
        {
            // Unhooks the group's events first, so no collection change arrives while its display
            // sets are being torn down.
            dataContext.PropertyChanged -= OnDataContextPropertyChanged;
            dataContext.DisplaySetsSequence.CollectionChanged -= OnDataContextDisplaySetsCollectionChanged;
            foreach( DisplaySetDefinitionViewModel dsvm in dataContext.DisplaySetsSequence)
            {
                DisplaySetRemovedFromPresentationGroup(dsvm);
            }
            Refresh();
        }

        private void DisplaySetAddedToPresentationGroup(DisplaySetDefinitionViewModel dsvm)
        {
            foreach (ImageBoxDefinitionViewModel ibvm in dsvm.ImageBoxesSequence)
            {
                ImageBoxAddedToDisplaySet(ibvm);
            }
            // Subscribed after the loop so later additions to this display set are hooked through
            // OnDisplaySetImageBoxesCollectionChanged.
            dsvm.ImageBoxesSequence.CollectionChanged += OnDisplaySetImageBoxesCollectionChanged;
        }

        private void DisplaySetRemovedFromPresentationGroup(DisplaySetDefinitionViewModel dsvm)
        {
            // Unsubscribed before the loop, the reverse of DisplaySetAddedToPresentationGroup.
            dsvm.ImageBoxesSequence.CollectionChanged -= OnDisplaySetImageBoxesCollectionChanged;
            foreach (ImageBoxDefinitionViewModel ibvm in dsvm.ImageBoxesSequence)
            {
                ImageBoxRemovedFromDisplaySet(ibvm);
            }
        }
        private void ImageBoxAddedToDisplaySet(ImageBoxDefinitionViewModel ibvm)
        {
            ibvm.PropertyChanged += OnDisplaySetImageBoxPropertyChanged;
        }
        private void ImageBoxRemovedFromDisplaySet(ImageBoxDefinitionViewModel ibvm)
        {
            ibvm.PropertyChanged -= OnDisplaySetImageBoxPropertyChanged;
        }

		/// <summary>
		/// Rectangle.Contains includes the left and top edges but excludes the right and bottom, so
		/// an offset passes only if each absolute difference is at least 0 and less than delta.
		/// </summary>
		private bool PointWithinDeltaOfLastKnownPoint(Point point, int delta)
		{
			var rect = new Rectangle(0, 0, delta, delta);
			return rect.Contains(new Point(Math.Abs(_lastMouseLocation.X - point.X), Math.Abs(_lastMouseLocation.Y - point.Y)));
		}

		/// <summary>
		/// Height is the parent's height capped at 208, less 8. Width is 4/3 of the area above the
		/// label. A parent 300 high gives panHeight 208 and height 200; with a LabelTextHeight of
		/// 15, width is (208-15-8)*4/3 = 246.67, truncated to 246.
		/// </summary>
		private void SetSize(System.Drawing.Size parentSize)
		{
			var sizeRatio = 4 / 3f;
			var panHeight = Math.Min(parentSize.Height, 208);
			Size = new Size((int)((panHeight - LabelTextHeight - 8) * sizeRatio), panHeight - 8);
		}

		/// <summary>
		/// This method draws a 3d border on the passed control with the passed colors for
		/// the colored lines between the superior/inferior highlight colors
		/// </summary>
		/// <param name="frameBorder">The rectangle layout of the border</param>
		/// <param name="g">A reference to the controls display graphics returned from CreateGraphics()</param>
		/// <param name="borderColor">Color between top left and bottom right borders</param>
		private void Draw3dBorder(Rectangle frameBorder, Graphics g, Color borderColor)
		{
			// Each pass draws one ring and shrinks the rectangle by a pixel. With BorderWidth 3
			// the rings run dark, borderColor, dark; with 1 there is only borderColor. Rectangle
			// is a struct, so the caller's rectangle is unchanged.
			for (int i = 0; i < BorderWidth; i++)
			{
				Color pen_color = Color.Black;
				if (i == 0)
				{
					if (BorderWidth == 1)
					{
						pen_color = borderColor;
					}
					else
					{
						// A disabled control uses the lighter ControlDark for its dark rings.
						pen_color = this.Enabled ? SystemColors.ControlDarkDark : SystemColors.ControlDark;
					}
				}
				else if (i == 1)
				{
					pen_color = borderColor;
				}
				else
				{
					pen_color = this.Enabled ? SystemColors.ControlDarkDark : SystemColors.ControlDark;
				}

				Pen pen = new Pen(pen_color);
				Point[] points = new Point[] {
					new Point(frameBorder.X, frameBorder.Y),
					new Point(frameBorder.Right, frameBorder.Y),
					new Point(frameBorder.Right, frameBorder.Bottom),
					new Point(frameBorder.X, frameBorder.Bottom),
					new Point(frameBorder.X, frameBorder.Y)
				};
				g.DrawLines(pen, points);

				frameBorder.Inflate(-1, -1);
			}
		}

        /// <summary>
        /// Builds multi-line tooltip text: the localized layout type, then details for tiled or
        /// cine boxes, then the display set's filters. Single and Reformat boxes add nothing after
        /// the type.
        /// </summary>
        private string GetImageBoxDescription(DisplaySetDefinitionViewModel displaySet, ImageBoxDefinitionViewModel imageBox)
        {
            string toolTipText = "";

            toolTipText += string.Format("View: {0}", EnumRes.GetEnumLocaleName<ImageBoxLayoutType>(imageBox.LayoutType));
            switch (imageBox.LayoutType)
            {
                case ImageBoxLayoutType.Tiled:
                    // The tile rows are passed before the columns, so the format string receives
                    // height then width.
                    toolTipText += string.Format(Strings.HPFormatImageViewMxN, imageBox.TileDimensions.Height, imageBox.TileDimensions.Width);
                    if (imageBox.ZoomType != ZoomType.NoZoom)
                    {
                        toolTipText += string.Format("\n\t{0}", EnumRes.GetEnumLocaleName<ZoomType>(imageBox.ZoomType));
                        if (imageBox.ZoomType == ZoomType.Custom)
                        {
                            toolTipText += string.Format(Strings.HPFormatDescription_ZoomX, imageBox.ZoomLevel.ToString(Strings.HPFormatDescription_Zero));
                        }
                        toolTipText += Strings.R_HPPreviewControl0004;
                    }
                    break;
                case ImageBoxLayoutType.Cine:
                    toolTipText += string.Format("\n\tDesired frame rate: {0}", imageBox.RecommendedDisplayFrameRate);
                    if (imageBox.AutoStartCine)
                    {
                        toolTipText += Strings.HPFormatDescription_AutoStart;
                    }
                    break;
                case ImageBoxLayoutType.Single:
                case ImageBoxLayoutType.Reformat:
                    break;
                default:
                    break;
            }

            if (displaySet.Model.FilterOperationsSequence.Count > 0)
            {
                toolTipText += string.Format("\n{0}", Strings.HPFormatDescription_Filters);
                foreach (FilterOperation filterOperation in displaySet.Model.FilterOperationsSequence)
                {
                    // Only filters with presence Absent that do not filter by image plane are
                    // listed. Each shows the attribute as a tag enum name and only its first
                    // value.
                    if ((filterOperation.FilterByAttributePresence == FilterByAttributePresence.Absent) &&
                        (filterOperation.FilterByImagePlane == false))
                    {
                        toolTipText += string.Format("\n\t{0} : {1}",
                            ((Meltavex.Common.DicomData.VrDictionary.Tags)filterOperation.SelectorAttribute.Attribute).ToString(),
                            filterOperation.SelectorAttribute.AttributeValues[0]);
                    }
                }
            }

            return toolTipText;
        }

        /// <summary>
        /// Only updates the colour; callers repaint. DataContext must be non-null here.
        /// </summary>
        private void DataContextIsSelectedPropertyChanged()
        {
            _borderColor = DataContext.IsSelected ? Color.Red : Color.LightGray;
        }


        #region Disposal code
        /// <summary>
        /// The timer's Tick handler is removed on every call, whether or not disposing is true. The
        /// tooltip is hidden only when disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            // Unhook mouse hover timer
            _mouseHoverTimer.Tick -= new EventHandler(OnMouseHoverTimerTick);

            if (disposing)
            {
                _toolTip.Hide(this);
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        #region Component Designer generated code
        private System.ComponentModel.IContainer components;	// Required designer variable.

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
	}
}
