/*
 * Draws one hanging-protocol layout as a miniature on a canvas and lets the user click it or drag
 * its study number onto another item. SizeChanged caches the canvas size, and both that handler
 * and every arrange pass rebuild the canvas from the view model's HpLayoutPanelImage, with a red
 * border when IsSelected is true. Moving far enough from the press point starts a drag that
 * carries HpSeriesStudyNumber. A resize sets _isSizing, which blocks drags until the next press or
 * release.
 */
using System;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Meltavex.Pacs.StudyBrowserView.Models.HPLayouts;
using System.Collections.Generic;
using Meltavex.Pacs.StudyBrowserView.Resources;
using System.Windows.Input;

namespace Meltavex.Pacs.StudyBrowserView.Views.HPLayouts
{
    public partial class HPLayoutItemView: Button
    {
        /// <summary>
        /// The pointer must move more than this many device-independent units along X or along Y
        /// from the press point before a drag starts.
        /// </summary>
        private const int MinMoveForDragDrop = 25;
        /// <summary>
        /// A one-unit border used to inset the layout and each image box, and also used as the
        /// stroke thickness.
        /// </summary>
        private const double BorderWidth = 1.0;
        private const double BorderHeight = 1.0;

        private static readonly Brush _BorderColor = Brushes.White;
        private static readonly Brush _CurrentBackgroundBrush = Brushes.Black;
        private static readonly Brush _TiledBrush = Brushes.LightGray;


        private Point _startPt;
        private bool _isDragging;
        private bool _isSizing;

        /// <summary>
        /// The last canvas size from SizeChanged. It stays 0 until the first size change, so any
        /// earlier draw only clears the canvas.
        /// </summary>
        private double _canvasHeight;
        private double _canvasWidth;

        /// <summary>
        /// AffectsRender invalidates the element when the value changes, which forces a new layout
        /// pass; ArrangeOverride then redraws the selection border.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(HPLayoutItemView),
            new FrameworkPropertyMetadata(false,
               FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// A direct cast, so a DataContext of any other type makes it throw; the drawing code and
        /// every handler read through it.
        /// </summary>
        public HPLayoutItemViewModel ViewModel
        {
            get
            {
                return (HPLayoutItemViewModel)DataContext;
            }
        }

        public HPLayoutItemView()
        {
            InitializeComponent();
            // Aliased edges stop the one-unit lines and rectangles from being anti-aliased across
            // pixel boundaries.
            SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        void HpLayoutCanvasSizeChanged(object sender, SizeChangedEventArgs e)
        {
            _isSizing = true;

            _canvasHeight = HPLayoutCanvas.ActualHeight;
            _canvasWidth = HPLayoutCanvas.ActualWidth;

            DrawHpLayout();
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            DrawHpLayout();

            return base.ArrangeOverride(arrangeBounds);
        }

        private void DrawHpLayout()
        {
            CalculateCanvasChildrenSizes(_canvasHeight, _canvasWidth, HPLayoutCanvas, ViewModel.HpLayoutPanelImage);
            
            HpLayoutGridBorder.BorderBrush = IsSelected ? Brushes.Red : null;
        }

        protected static void CalculateCanvasChildrenSizes(double canvasHeight, double canvasWidth, 
            Canvas hpLayoutCanvas, HPLayoutPanelImage layoutPanelImage)
        {
            // Children are cleared first, so each call fully rebuilds the drawing, and a canvas
            // under 20 units in either dimension ends up empty.
            hpLayoutCanvas.Children.Clear();

            if (canvasHeight < 20 || canvasWidth < 20)
            {
                return; //View not large enough to really show anything
            }

            // The drawable area excludes a one-unit border on each side; for example, a 102 by 82
            // canvas gives 100 by 80.
            double newWidth = canvasWidth - BorderWidth * 2;
            double newHeight = canvasHeight - BorderHeight * 2;

            Rectangle rect = new Rectangle
                                 {
                                     Stroke = Brushes.Transparent,
                                     StrokeThickness = 0,                                     
                                     Width = newWidth,
                                     Height = newHeight
                                 };

            Canvas.SetTop(rect, BorderHeight);
            Canvas.SetLeft(rect, BorderWidth);

            hpLayoutCanvas.Children.Add(rect);

            // SpatialPosition values are fractions of the drawable area. Each box becomes a
            // bordered black rectangle with grid lines for its tiles.
            foreach (HPLayoutDisplaySetSequence displaySetSequence in layoutPanelImage.HpLayoutDisplaySetSequences)
            {
                foreach (HPLayoutImageBoxesSequence imageBoxMatrixSeq in displaySetSequence.ImageBoxSequences)
                {
                    // Boxes with zero width or height get no rectangle, lines or tooltip.
                    if (imageBoxMatrixSeq.SpatialPosition.Width == 0 ||
                        imageBoxMatrixSeq.SpatialPosition.Height == 0)
                    {
                        continue;
                    }

                    // The size is the box's fraction of the drawable area minus one border unit;
                    // for example, Width 0.5 and Height 1 on a 100 by 80 area give 49 by 79.
                    Rectangle imageRectangle = new Rectangle //Image Border rectangle
                    {
                        Width = newWidth * (imageBoxMatrixSeq.SpatialPosition.Width) - BorderWidth,
                        Height = newHeight * (imageBoxMatrixSeq.SpatialPosition.Height) - BorderHeight,                        
                        Stroke = _BorderColor,
                        StrokeThickness = BorderWidth,
                        Fill = _CurrentBackgroundBrush,
                        ToolTip = GenerateHpImageToolTip(displaySetSequence, imageBoxMatrixSeq)
                    };

                    // The position is the fraction plus the border offset; X 0.5 and Y 0 on a 100
                    // by 80 area put the box at left 51, top 1.
                    double left = newWidth * (imageBoxMatrixSeq.SpatialPosition.X) + BorderWidth;
                    double top = newHeight * (imageBoxMatrixSeq.SpatialPosition.Y) + BorderHeight;
                    Canvas.SetLeft(imageRectangle, left);
                    Canvas.SetTop(imageRectangle, top);
                    hpLayoutCanvas.Children.Add(imageRectangle);

                    // TiledDimensions Width is the number of columns and Height the number of
                    // rows; 2 by 3 on a 49 by 79 box gives cells 24.5 wide and about 26.3 high.
                    double columnWidth = imageRectangle.Width/imageBoxMatrixSeq.TiledDimensions.Width; // width of each grid cell
                    double rowHeight = imageRectangle.Height/imageBoxMatrixSeq.TiledDimensions.Height; // height of each grid cell

                    // Draws only the interior dividers, Width minus 1 vertical lines, so 2 columns
                    // give a single line at left plus 24.5, which is 75.5.
                    for (int x = 1; x < imageBoxMatrixSeq.TiledDimensions.Width; x++)
                    {
                        double offSet = columnWidth * x;

                        Line line = new Line
                                        {
                                            X1 = left + offSet,
                                            Y1 = top, 
                                            X2 = left + offSet, 
                                            Y2 = top + imageRectangle.Height , 
                                            StrokeThickness = BorderWidth, 
                                            Stroke = _TiledBrush
                                            
                                        };

                        hpLayoutCanvas.Children.Add(line);
                    }

                    // Likewise draws Height minus 1 horizontal lines across the box width; 3 rows
                    // give lines at top plus about 26.3 and about 52.7.
                    for (int y = 1; y < imageBoxMatrixSeq.TiledDimensions.Height; y++)
                    {
                        double offSet = rowHeight * y;
                        Line line = new Line
                        {
                            X1 = left,
                            Y1 = top + offSet,
                            X2 = left + imageRectangle.Width,
                            Y2 = top + offSet,                            
                            StrokeThickness = BorderWidth,
                            Stroke = _TiledBrush
                        };

                        hpLayoutCanvas.Children.Add(line);
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the header formatted with LayoutType, adds details for that type, then
        /// appends the display set's FilterDescriptionLabel if it is not empty.
        /// </summary>
        private static string GenerateHpImageToolTip(HPLayoutDisplaySetSequence dsSeq, HPLayoutImageBoxesSequence ibmseq)
        {
            string toolTipString = string.Empty;

            toolTipString += String.Format(Strings.HPLayoutItemViewTooltipHeader, ibmseq.LayoutType);

            switch (ibmseq.LayoutType)
            {
                case "Tiled":
                    // Tiled lists rows (Height) before columns (Width). Any zoom type other than
                    // ToFit adds its localized name on a new tabbed line, and Custom also appends
                    // ZoomLevel.
                    toolTipString += String.Format(Strings.HPLayoutItemViewToolTipImageView, ibmseq.TiledDimensions.Height, ibmseq.TiledDimensions.Width);
                    if (ibmseq.ZoomType != "ToFit")
                    {
                        toolTipString += String.Format("\n\t{0}", ibmseq.ZoomTypeLocale);
                        if (ibmseq.ZoomType == "Custom")
                        {
                            toolTipString += ibmseq.ZoomLevel;
                        }
                    }
                    break;
                // Cine adds the recommended frame rate, plus an auto-start note when AutoStartCine
                // is set.
                case "Cine":
                    toolTipString += string.Format(Strings.HPLayoutItemViewToolTipCineInfo, ibmseq.RecommendedDisplayFrameRate);
                    if (ibmseq.AutoStartCine)
                    {
                        toolTipString += string.Format(Strings.HPLayoutItemViewTooltipCineAutoStart);
                    }
                    break;
                // Processed, Single, Stack and any type not listed add nothing beyond the header.
                case "Processed":
                    break;
                case "Single":
                    break;
                case "Stack":
                    break;
            }
            if (!string.IsNullOrEmpty(dsSeq.FilterDescriptionLabel))
            {
                toolTipString += dsSeq.FilterDescriptionLabel;
            }
            return toolTipString;
        }

        void HpLayoutUserControlClick(object sender, RoutedEventArgs e)
        {                        
            // Sends the panel image's PresentationGroupViewModelObj, not this item's view model,
            // to StudyBrowserOutgoingMediator.
            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(
                StudyBrowserOutgoingMessages.HpSeriesStudyItemClicked, ViewModel.HpLayoutPanelImage.PresentationGroupViewModelObj);
        }

        void HpLayoutUserControlDrop(object sender, DragEventArgs e)
        {
            // Only a UInt32 payload, which is what StartDrag supplies, is treated as a study drag;
            // any other data goes straight to OnDrop.
            if (e.Data.GetDataPresent(typeof(UInt32)))
            {
                var dragStudyNumber = (UInt32)e.Data.GetData(typeof(UInt32));
                var hangingProtocolLayoutItemView = sender as HPLayoutItemView;
                if (hangingProtocolLayoutItemView != null)
                {
                    var dropStudyNumber = hangingProtocolLayoutItemView.ViewModel.HpSeriesStudyNumber;
                    // A drop onto an item with the same study number sends nothing. Otherwise the
                    // list holds the dragged number first, then the target number.
                    if (dragStudyNumber != dropStudyNumber)
                    {
                        InternalMediator.Instance.NotifyColleagues(
                        InternalMessages.HpSeriesStudyDragDrop, new List<UInt32>
                        {
                            dragStudyNumber,
                            dropStudyNumber
                        });
                    }
                }
            }
            // The base drop handling runs whether or not a message was sent.
            OnDrop(e);
        }

        void HpLayoutUserControlPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A drag can start only while the left button is held, no drag is already running, and
            // no resize has happened since the last press or release.
            if (e.LeftButton == MouseButtonState.Pressed && !_isDragging && !_isSizing)
            {
                Point pt = e.GetPosition(this);

                // For example, pressing at (10,10) and moving to (40,12) moves X by 30, which is
                // more than 25, so a drag starts.
                if (Math.Abs(pt.X - _startPt.X) > MinMoveForDragDrop ||
                    Math.Abs(pt.Y - _startPt.Y) > MinMoveForDragDrop)
                {
                    StartDrag();
                }
            }
        }

        void HpLayoutUserControlPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPt = e.GetPosition(this);
            _isSizing = false;
        }

        private void StartDrag()
        {
            _isDragging = true;
            // DoDragDrop blocks until the drop finishes, so _isDragging stays true for the whole
            // operation and mouse moves during it cannot start a second drag.
            DragDrop.DoDragDrop(this, ViewModel.HpSeriesStudyNumber, DragDropEffects.Move);
            _isDragging = false;
        }

        void HpLayoutUserControlPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _isSizing = false;            
        }

    }
}
