/*
 * Draws a small preview of one Hp mammo panel on a canvas and lets the user drag it onto another
 * item to swap them. Each size change or arrange pass rebuilds the whole canvas. Image boxes are
 * laid out from fractional spatial positions and split by tile grid lines. Boxes with a filter
 * operation also get a breast outline chosen by laterality and view position, or a show-all label.
 * The drawn panel image is cached in _mammoImage so the drag code can read its layout image
 * number. Mouse handlers share _startPt, _isSizing and _isDragging to decide when a move becomes a
 * drag, and drops are forwarded through the internal mediator.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.HPLayouts;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts;
using Rectangle = System.Windows.Shapes.Rectangle;
using Size = System.Windows.Size;
using Rect = System.Windows.Rect;
using Point = System.Windows.Point;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace Meltavex.Pacs.StudyBrowserView.Views.HPLayouts
{
	/// <summary>
	/// Interaction logic for HpMammoLayoutItemView.xaml
	/// </summary>
	public partial class HpMammoLayoutItemView
	{
        /// <summary>
        /// Stroke colour for every image box outline.
        /// </summary>
        private static readonly Brush _BorderColor = Brushes.White;
        /// <summary>
        /// Grey fill for boxes whose image set number is above 1; set 1 and below use
        /// _CurrentBackgroundBrush.
        /// </summary>
        private static readonly Brush _PriorBackgroundBrush = new SolidColorBrush(Color.FromRgb(85, 85, 85));
        private static readonly Brush _CurrentBackgroundBrush = Brushes.Black;

		/// <summary>
		/// Defaults to false and is registered with AffectsRender, so setting it invalidates this
		/// control's rendering; the red selection border is driven separately from
		/// ViewModel.Selected in DrawFramesAndImages.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool),
            typeof(HpMammoLayoutItemView), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender)); 
		
		public bool IsSelected
		{
			get { return (bool) GetValue(IsSelectedProperty); }
			set{ SetValue(IsSelectedProperty, value); }
		}

		public HpMammoLayoutItemView()
		{
			InitializeComponent();

			// Turns off anti-aliasing for this element and its descendants, so the one-pixel
			// frames and tile lines are drawn with hard pixel edges.
			SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
		}

        /// <summary>
        /// Null when DataContext is some other type.
        /// </summary>
        public HpMammoLayoutItemViewModel ViewModel => DataContext as HpMammoLayoutItemViewModel;

	    /// <summary>
	    /// The mouse must move strictly more than this many pixels, on either axis, from the
	    /// left-button-down point before a drag starts.
	    /// </summary>
	    private const int MinMoveForDragDrop = 25;
		private Point _startPt;

		private bool _isDragging;
		/// <summary>
		/// Set when the canvas is resized and cleared on the next left button down or mouse up, so
		/// a resize while the button is held cannot start a drag.
		/// </summary>
		private bool _isSizing;

		/// <summary>
		/// Cached canvas size, zero until HpMammoItemCanvasSizeChanged first runs;
		/// DrawHpMammoLayout treats anything under 20 as too small to draw.
		/// </summary>
		private double _canvasHeight;
		private double _canvasWidth;

		/// <summary>
		/// Panel image captured at the last draw; StartDrag reads its layout image number as the
		/// drag payload.
		/// </summary>
		private HpMammoLayoutPanelImage _mammoImage;
		/// <summary>
		/// Subtracted from each box's size and added to its offset, leaving a one-pixel gap so the
		/// strokes of adjacent boxes do not overlap.
		/// </summary>
		const double BorderWidth = 1.0;
		const double BorderHeight = 1.0;

		//this will change our size
		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			// Redraws on every arrange pass using the cached canvas size, so view model changes
			// appear after the next layout even when the canvas size is unchanged.
			DrawHpMammoLayout();
			return base.ArrangeOverride(arrangeBounds);
		}

		void HpMammoItemCanvasSizeChanged(object sender, SizeChangedEventArgs e)
		{
			_isSizing = true;

			// Size is read from the canvas itself rather than from e.NewSize; the cache also feeds
			// later ArrangeOverride redraws.
			_canvasHeight = HpMammoItemCanvas.ActualHeight;
			_canvasWidth = HpMammoItemCanvas.ActualWidth;
			DrawHpMammoLayout();
		}

		private void DrawHpMammoLayout()
		{
			// Below 20 pixels on either side the canvas is left empty; this also covers the zero
			// size before the first SizeChanged.
			if (_canvasHeight < 20.0f || _canvasWidth < 20.0f)
			{
				HpMammoItemCanvas.Children.Clear();
				return;
			}

			// The cached panel image is refreshed on each draw, so a later drag uses the panel
			// that was last drawn.
			_mammoImage = ViewModel.MammoPanelImage;
			// Every draw starts from an empty canvas, so nothing from a previous layout survives.
			HpMammoItemCanvas.Children.Clear();
			DrawFramesAndImages();
		}

		private void DrawFramesAndImages()
		{
			// Usable area is the canvas minus a one-pixel margin on each side and 6 more pixels;
			// for example, a 208 x 108 canvas gives 200 x 100.
			var canvasWidth = _canvasWidth - (1*2) - 6;
			var canvasHeight = _canvasHeight - (1*2) - 6;

			// Full-area rectangle at offset (1, 1), added before any box so it sits beneath all of
			// them.
			var whiteBackground = new Rectangle
			{
				Stroke = Brushes.Transparent,
				StrokeThickness = 0,
				Width = canvasWidth,
				Height = canvasHeight
			};

			Canvas.SetTop(whiteBackground, 1);
			Canvas.SetLeft(whiteBackground, 1);

			HpMammoItemCanvas.Children.Add(whiteBackground);

			// Boxes are added in sequence order, so later ones paint over earlier ones where they
			// overlap.
			foreach (var dsSeq in _mammoImage.HpPanelImage.HpLayoutDisplaySetSequences)
			{
				//Draw image boxes
                foreach (var ibmSeq in dsSeq.ImageBoxSequences)
                {
                    // Spatial position values are fractions of the usable area: in a 200 x 100
                    // area, Width 0.5 and Height 1 give a 99 x 99 box once the one-pixel border is
                    // removed.
                    var dsRect = new Rectangle
                    {
                        Width = canvasWidth * ibmSeq.SpatialPosition.Width - BorderWidth,
                        Height = canvasHeight * ibmSeq.SpatialPosition.Height - BorderHeight,
                        Stroke = _BorderColor,
                        StrokeThickness = 1,
                        Fill = Brushes.Black,
                        ToolTip = GenerateHpImageToolTip(dsSeq, ibmSeq)
                    };

                    // dT is the left offset (from X and the width) and dL the top offset (from Y
                    // and the height); X 0.5 and Y 0 give 101 and 1.
                    double dT = canvasWidth*ibmSeq.SpatialPosition.X + BorderWidth;
                    double dL = canvasHeight*ibmSeq.SpatialPosition.Y + BorderHeight;
                    Canvas.SetLeft(dsRect, dT);
                    Canvas.SetTop(dsRect, dL);
                    HpMammoItemCanvas.Children.Add(dsRect);

                    // Only display sets with a filter operation get an outline or a show-all
                    // label; the others stay plain black boxes.
                    if (dsSeq.FilterOperationSeq != null)
                        GenerateMammoGraphics(dsSeq.FilterOperationSeq, dT, dL, dsRect, dsSeq.ImageSetNumber);

                    //tiling
                    double dTileWidth = dsRect.Width/ibmSeq.TiledDimensions.Width;
                    double dTileHeight = dsRect.Height/ibmSeq.TiledDimensions.Height;
                    //draw the vertical
                    for (var x = 1; x < ibmSeq.TiledDimensions.Width; x++)
                    {
                        // Tiles divide the box evenly: a 99-wide box with 3 columns gives 33, so
                        // lines go at dT + 33 and dT + 66. The loop starts at 1 and stops before
                        // the count because the box stroke already forms the outer edges.
                        double dOffset = (dTileWidth*x);
                        var Vline = new Line
                        {
                            X1 = dT + dOffset,
                            Y1 = dL,
                            X2 = dT + dOffset,
                            Y2 = dL + dsRect.Height,
                            StrokeThickness = 1.0,
                            Stroke = Brushes.LightGray
                        };
                        HpMammoItemCanvas.Children.Add(Vline);
                    }

                    //draw the horizontal
                    for (var x = 1; x < ibmSeq.TiledDimensions.Height; x++)
                    {
                        // Rows follow the same rule: 2 rows in a 99-high box put one line at dL +
                        // 49.5.
                        double dOffset = (dTileHeight*x);
                        var Hline = new Line
                        {
                            X1 = dT,
                            Y1 = dL + dOffset,
                            X2 = dT + dsRect.Width,
                            Y2 = dL + dOffset,
                            StrokeThickness = 1.0,
                            Stroke = Brushes.LightGray
                        };
                        HpMammoItemCanvas.Children.Add(Hline);
                    }
                }
			}

            // Selection shows on the surrounding border: red when the view model is selected, no
            // brush otherwise.
            HpMammoLayoutGridBoarder.BorderBrush = (ViewModel.Selected ? Brushes.Red : null);
		}

		/// <summary>
		/// Adds the overlay for one box at the box's canvas offset (dX, dY). A show-all label
		/// replaces any outline. Otherwise the fill is switched by image set number, and an outline
		/// is drawn only for laterality R or L with a recognised view position; other combinations
		/// keep just the new fill.
		/// </summary>
		private void GenerateMammoGraphics(HpLayoutFilterOperationSeq filterOperationSeq, double dX, double dY, Rectangle dsRect, uint imageSetNumber)
		{
			if (filterOperationSeq.ShowAllImagesStringOnly)
			{
				// The label covers the whole box and centres its content, so the text stays
				// centred at any box size.
				var showAllString = new Label
				{
					Width = dsRect.Width,
					Height = dsRect.Height,
					Background = Brushes.Transparent,
					HorizontalContentAlignment = HorizontalAlignment.Center,
					VerticalContentAlignment = VerticalAlignment.Center,
					FontFamily = new FontFamily("Tahoma"),
					FontSize = 12,
					Foreground = Brushes.White,
					Content = filterOperationSeq.ShowAllImagesString
				};

				Canvas.SetLeft(showAllString, dX);
				Canvas.SetTop(showAllString, dY);
				HpMammoItemCanvas.Children.Add(showAllString);
				return;
			}

			// The fill is set before the laterality check, so even an unmatched view turns grey
			// when its image set number is above 1.
			dsRect.Fill = imageSetNumber > 1 ? _PriorBackgroundBrush : _CurrentBackgroundBrush;
			switch (filterOperationSeq.Laterality)
			{
			     // Each view position matches either its text form or its code form; CC draws a
			     // single curve, and MLO draws a curve plus a straight line.
			     case "R":
			        switch (filterOperationSeq.ViewPosition)
			        {
			            case "CC":
			            case "R-10242":
			                GenerateCcImage(dX, dY, dsRect, "R");
			                break;
			            case "MLO":
			            case "R-10226":
			                GenerateMlobImage(dX, dY, dsRect, "R");
			                break;
			        }
			         break;
			     case "L":
			         switch (filterOperationSeq.ViewPosition)
			         {
			            case "CC":
			            case "R-10242":
			                GenerateCcImage(dX, dY, dsRect, "L");
			                break;
			            case "MLO":
			            case "R-10226":
			                GenerateMlobImage(dX, dY, dsRect, "L");
			                break;
			         }
			         break;
			}
		}

        /// <summary>
        /// Draws one cubic Bezier from near the top of the outer edge to near the bottom, bulging
        /// toward the opposite side. Left coordinates mirror right ones horizontally (0.95 becomes
        /// 0.05, 0.1 becomes 0.9). Points are box-relative fractions truncated to whole pixels: in
        /// a 99 x 99 box the right start point is (94, 12) and the first control point is (9, 39).
        /// </summary>
        private void GenerateCcImage(double dX, double dY, Rectangle dsRect, string laterality)
        {
            Point startPoint;
            Point firstPoint;
            Point secondPoint;
            Point endPoint;

            switch (laterality)
            {
                case "R":
                    {
                        startPoint  = new Point((int)(dsRect.Width*0.95f), (int)(dsRect.Height*0.125f));
                        firstPoint  = new Point((int)(dsRect.Width*0.1f),  (int)(dsRect.Height*0.4f));
                        secondPoint = new Point((int)(dsRect.Width*0.1f),  (int)(dsRect.Height*0.6f));
                        endPoint    = new Point((int)(dsRect.Width*0.95f), (int)(dsRect.Height*0.875f));
                        break;
                    }
                case "L":
                    {
                        startPoint  = new Point((int)(dsRect.Width*0.05f),  (int)(dsRect.Height*0.125f));
                        firstPoint  = new Point((int)(dsRect.Width*0.9f),   (int)(dsRect.Height*0.4f));
                        secondPoint = new Point((int)(dsRect.Width*0.9f),   (int)(dsRect.Height*0.6f));
                        endPoint    = new Point((int)(dsRect.Width*0.05f),  (int)(dsRect.Height*0.875f));
                        break;
                    }
                // Any laterality other than R or L draws nothing.
                default:
                    {
                        return;
                    }
            }

            var objPath = new Path
            {
                Stroke = Brushes.White,
                StrokeThickness = 1
            };

            var pathGeo = new PathGeometry();
            var bez = new BezierSegment(firstPoint, secondPoint, endPoint, isStroked: true) {IsSmoothJoin = true};
            var mediaPath = new PathFigure {StartPoint = startPoint};
            mediaPath.Segments.Add(bez);
            pathGeo.Figures.Add(mediaPath);

            objPath.Data = pathGeo;

            // Geometry points are relative to the Path, so offsetting the Path by the box position
            // places the curve inside the box.
            Canvas.SetLeft(objPath, dX);
            Canvas.SetTop(objPath, dY);

            HpMammoItemCanvas.Children.Add(objPath);
        }

        /// <summary>
        /// Draws a multi-point outline with a PolyBezierSegment and a separate straight line near
        /// the outer edge, mirrored for L as the CC curve is (an x fraction f becomes 1 - f).
        /// Points are truncated to whole box-relative pixels, then both shapes are shifted to the
        /// box position with Canvas offsets.
        /// </summary>
        private void GenerateMlobImage(double dX, double dY, Rectangle dsRect, string laterality)
        {
            Point[] yellowLinePts;
            Point[] lineEndPoints;

            switch (laterality)
            {
                case "R": //Right
                    {
                        // Thirteen points that start and end on the outer edge at the same heights
                        // as the CC curve, 0.125 and 0.875.
                        yellowLinePts = new[]
                        {
                            new Point((int) (dsRect.Width*0.95f), (int) (dsRect.Height*0.125f)),
                            new Point((int) (dsRect.Width*0.84f), (int) (dsRect.Height*0.28f)),
                            new Point((int) (dsRect.Width*0.72f), (int) (dsRect.Height*0.37f)),
                            new Point((int) (dsRect.Width*0.5f),  (int) (dsRect.Height*0.48f)),
                            new Point((int) (dsRect.Width*0.33f), (int) (dsRect.Height*0.555f)),
                            new Point((int) (dsRect.Width*0.31f), (int) (dsRect.Height*0.7f)),
                            new Point((int) (dsRect.Width*0.39f), (int) (dsRect.Height*0.78f)),
                            new Point((int) (dsRect.Width*0.49f), (int) (dsRect.Height*0.85f)),
                            new Point((int) (dsRect.Width*0.65f), (int) (dsRect.Height*0.85f)),
                            new Point((int) (dsRect.Width*0.75f), (int) (dsRect.Height*0.83)),
                            new Point((int) (dsRect.Width*0.85f), (int) (dsRect.Height*0.81f)),
                            new Point((int) (dsRect.Width*0.93f), (int) (dsRect.Height*0.8f)),
                            new Point((int) (dsRect.Width*0.95f), (int) (dsRect.Height*0.875f))
                        };
                        // Straight line from near the top (y 0.02) to the outer side at 40% of the
                        // height; in a 99 x 99 box it runs from (77, 1) to (97, 39).
                        lineEndPoints = new[]
                        {
                            new Point((int) (dsRect.Width*0.78f), (int) (dsRect.Height*0.02f)),
                            new Point((int) (dsRect.Width*0.98f), (int) (dsRect.Height*0.4f))
                        };
                        break;
                    }
                case "L": //Left
                    {
                        yellowLinePts = new[]
                        {
                            new Point((int) (dsRect.Width*0.05f), (int) (dsRect.Height*0.125f)),
                            new Point((int) (dsRect.Width*0.16f), (int) (dsRect.Height*0.28f)),
                            new Point((int) (dsRect.Width*0.28f), (int) (dsRect.Height*0.37f)),
                            new Point((int) (dsRect.Width*0.5f),  (int) (dsRect.Height*0.48f)),
                            new Point((int) (dsRect.Width*0.67f), (int) (dsRect.Height*0.555f)),
                            new Point((int) (dsRect.Width*0.69f), (int) (dsRect.Height*0.7f)),
                            new Point((int) (dsRect.Width*0.61f), (int) (dsRect.Height*0.78f)),
                            new Point((int) (dsRect.Width*0.51f), (int) (dsRect.Height*0.85f)),
                            new Point((int) (dsRect.Width*0.35f), (int) (dsRect.Height*0.85f)),
                            new Point((int) (dsRect.Width*0.25f), (int) (dsRect.Height*0.83)),
                            new Point((int) (dsRect.Width*0.15f), (int) (dsRect.Height*0.81f)),
                            new Point((int) (dsRect.Width*0.07f), (int) (dsRect.Height*0.8f)),
                            new Point((int) (dsRect.Width*0.05f), (int) (dsRect.Height*0.875f))
                        };

                        lineEndPoints = new[]
                        {
                            new Point((int) (dsRect.Width*0.22f), (int) (dsRect.Height*0.02f)),
                            new Point((int) (dsRect.Width*0.02f), (int) (dsRect.Height*0.4f))
                        };
                        break;
                    }
                default:
                    {
                        return;
                    }
             }

            var objPath = new Path
                          {
                              Stroke = Brushes.White,
                              StrokeThickness = 1
                          };

            var pathGeo = new PathGeometry();

            var polyBez = new PolyBezierSegment();
            // The whole array, including its first point, becomes the segment's points, while
            // yellowLinePts[0] is also the figure start.
            foreach (var val in yellowLinePts)
            {
                polyBez.Points.Add(val);
            }
            polyBez.IsSmoothJoin = true;

            var mediaPath = new PathFigure {StartPoint = yellowLinePts[0]};
            mediaPath.Segments.Add(polyBez);
            pathGeo.Figures.Add(mediaPath);

            objPath.Data = pathGeo;

            Canvas.SetLeft(objPath, dX);
            Canvas.SetTop(objPath, dY);

            HpMammoItemCanvas.Children.Add(objPath);

            var pectoralLine = new Line
            {
                X1 = lineEndPoints[0].X,
                Y1 = lineEndPoints[0].Y,
                X2 = lineEndPoints[1].X,
                Y2 = lineEndPoints[1].Y,
                StrokeThickness = 1.0,
                Stroke = Brushes.White
            };

            // The line's coordinates are box-relative too, so it gets the same Canvas offset as
            // the outline.
            Canvas.SetLeft(pectoralLine, dX);
            Canvas.SetTop(pectoralLine, dY);
            HpMammoItemCanvas.Children.Add(pectoralLine);
        }

		/// <summary>
		/// Builds tooltip text from a header with the layout type, then type-specific detail, then
		/// the display set's filter description if present. Tiled adds rows then columns, plus the
		/// zoom type name when zoom is not ToFit, with the raw zoom level appended directly when it
		/// is Custom. Cine adds the recommended frame rate and, when set, the auto-start note.
		/// Processed, Single, Stack and any other type add nothing beyond the header.
		/// </summary>
		private string GenerateHpImageToolTip(HPLayoutDisplaySetSequence dsSeq, HPLayoutImageBoxesSequence ibmseq)
		{
			var strToolTip = string.Empty;
			strToolTip += string.Format(Strings.HPLayoutItemViewTooltipHeader, ibmseq.LayoutType);

			switch (ibmseq.LayoutType)
			{
				case "Tiled":
				{
						// Height is passed before Width, so the format string receives rows first
						// and columns second.
						strToolTip += string.Format(Strings.HPLayoutItemViewToolTipImageView, ibmseq.TiledDimensions.Height, ibmseq.TiledDimensions.Width);
						if (ibmseq.ZoomType != "ToFit")
						{
							strToolTip += string.Format("\n\t{0}", ibmseq.ZoomTypeLocale);
							if (ibmseq.ZoomType == "Custom")
							{
								strToolTip += ibmseq.ZoomLevel;
							}
						}
						break;
				}
				case "Cine":
				{
						strToolTip += string.Format(Strings.HPLayoutItemViewToolTipCineInfo, 
						                            ibmseq.RecommendedDisplayFrameRate);
						if(ibmseq.AutoStartCine)
							strToolTip += string.Format(Strings.HPLayoutItemViewTooltipCineAutoStart);
						break;
				}
                case "Processed":
					break;
                case "Single":
				    break;
                case "Stack":
				    break;
			}

			// The filter label is appended with no separator.
			if(!string.IsNullOrEmpty(dsSeq.FilterDescriptionLabel))
				strToolTip += dsSeq.FilterDescriptionLabel;

			return strToolTip;
		}

		#region Event Handlers
		/// <summary>
		/// Sends the panel's presentation group view model through the outgoing mediator, so
		/// listeners outside this view learn which group was clicked.
		/// </summary>
		private void HpMammoItemViewClick(object sender, RoutedEventArgs e)
		{
			StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.HpMammoItemClicked, ViewModel.MammoPanelImage.DisplaySetPresentationGroupDefinitionViewModel);
		}

        /// <summary>
        /// Move data from one tile into another
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void HpMammoItemDrop(object sender, DragEventArgs e)
		{
			// Only a uint payload, as placed by StartDrag, is handled; other data goes straight to
			// OnDrop.
			if (e.Data.GetDataPresent(typeof (uint)))
			{
				var imageNumberDragged = (uint)e.Data.GetData(typeof (uint));
				var mammoLayoutItemView = sender as HpMammoLayoutItemView;
                if (mammoLayoutItemView != null)
				{
					// The target number comes from the item that raised the event; a drop onto the
					// item the drag came from sends nothing.
					var imageNumberDroppedInto = mammoLayoutItemView.ViewModel.MammoPanelImage.HpPanelImage.HpLayoutImageNumber;
					if (imageNumberDroppedInto != imageNumberDragged)
					{
						// Payload order is the dragged number first, the dropped-into number
						// second.
						InternalMediator.Instance.NotifyColleagues(InternalMessages.HpMammoStudyDragDrop, new List<uint>(){imageNumberDragged, imageNumberDroppedInto});
					}
				}
			}
			// Base drop handling runs whether or not a swap message was sent.
			OnDrop(e);
		}

		private void HpMammoItemMouseMove(object sender, MouseEventArgs e)
		{
			// No new drag starts while one is running or while a resize has left _isSizing set.
			if (e.LeftButton != MouseButtonState.Pressed || _isDragging || _isSizing)
				return;

			// Measured relative to this control, the same frame as _startPt.
			var mousePt = e.GetPosition(this);
			if (Math.Abs(mousePt.X - _startPt.X) > MinMoveForDragDrop || 
				Math.Abs(mousePt.Y - _startPt.Y) > MinMoveForDragDrop)
			{
				StartDrag();
			}
		}

        /// <summary>
        /// Determine if we are going to drag the image based on mouse move
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void HpMammoItemPreviewLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Records the drag origin and clears any resize flag, so a fresh press can start a
			// drag.
			_startPt = e.GetPosition(this);
			_isSizing = false;
		}

		private void HpMammoItemPreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			// Clearing on release means a resize during one press blocks drags only until the
			// button is let go.
			_isSizing = false;
		}
		#endregion // Event Handlers

		#region Helpers
		private void StartDrag()
		{
			_isDragging = true;
			// DoDragDrop blocks until the drop finishes, so _isDragging stays true for the whole
			// operation and MouseMove cannot start a second drag. The payload is the layout image
			// number of the panel captured at the last draw.
			DragDrop.DoDragDrop(this, _mammoImage.HpPanelImage.HpLayoutImageNumber, DragDropEffects.Move);
			_isDragging = false;
		}
		#endregion // Helpers
	}
}
