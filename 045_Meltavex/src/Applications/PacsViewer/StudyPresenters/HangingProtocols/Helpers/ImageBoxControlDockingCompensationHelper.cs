using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.StudyPresenters.HangingProtocols.Interfaces;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer.StudyPresenters.HangingProtocols.Helpers
{
    /// <summary>
    /// Contains helper methods for <see cref="HPEditLightBox"/> and <see cref="EditLightBox"/>.
    /// </summary>
    internal class ImageBoxControlDockingCompensationHelper
    {
        /// <summary>
        /// The same 2-pixel border is written as literal values in Inflate and Offset; changing it
        /// here alone leaves those out of step.
        /// </summary>
        private const int _borderWidth = 2;
        private readonly float _tolerance = 0.0001f;
        /// <summary>
        /// Client areas this narrow or narrower skip compensation entirely, because the ratios
        /// below would divide by very small widths.
        /// </summary>
        private int _clientRectangleMinWidthForCalculation = 200;
        /// <summary>
        /// Shared state: CalculateSpatialScaleForImageBoxControls and GetInverseScalingForImageBox
        /// read whatever the last CalculateCompressionRatioForScreens call left here.
        /// </summary>
        protected List<ScreenCompressionInfo> _screenCompressionInfoList = new List<ScreenCompressionInfo>();

        /// <summary>
        /// Min width a client rectangle should have to participate in the algorithm calculations.
        /// </summary>
        public int ClientRectangleMinWidthForCalculation
        {
            get { return _clientRectangleMinWidthForCalculation; }
            set { _clientRectangleMinWidthForCalculation = value; }
        }

        /// <summary>
        /// Function pointer to convert a client point to a screen relative point.
        /// </summary>
        public Func<Control, Rectangle, Rectangle> RectangleToScreenFunction = WinformsRectangleToScreen;
        
        /// <summary>
        /// Function pointer to convert a screen point to a client relative point.
        /// </summary>
        public Func<Control, Rectangle, Rectangle> RectangleToClientFunction = WinformsRectangleToClient;

        public static Rectangle WinformsRectangleToScreen(Control control, Rectangle rectangle)
        {
            return control.RectangleToScreen(rectangle);
        }

        public static Rectangle WinformsRectangleToClient(Control control, Rectangle rectangle)
        {
            return control.RectangleToClient(rectangle);
        }

        private IList<DisplayMonitor> GetScreensShowingLightBox(Control lightBox, IList<DisplayMonitor> displayMonitorList)
        {
            if (lightBox == null)
            {
                return null;
            }

            var lightBoxScreenCoordinates = RectangleToScreenFunction(lightBox, lightBox.ClientRectangle);
            // Screens are sorted left to right so that the per-monitor loops add offsets in the
            // same order the image boxes are placed.
            return displayMonitorList.Where(screen => screen.Enabled && lightBoxScreenCoordinates.IntersectsWith(screen.Bounds)).OrderBy(screen => screen.Bounds.X).ToList();
        }

        /// <summary>
        /// Determines if the Dock compensation algorithm can be run.
        /// </summary>
        public bool CanRunDockCompensationAlgorithm(List<ISpatiallyPositionable> imageBoxControls, Rectangle clientRectangle, List<DisplayMonitor> displayMonitors)
        {
            // The list is checked here, but CalculateSpatialScaleForImageBoxControls still
            // iterates it afterwards, so that caller must not pass null.
            if (imageBoxControls == null || imageBoxControls.Count == 0 || imageBoxControls[0] == null || clientRectangle.Width <= _clientRectangleMinWidthForCalculation)
            {
                return false;
            }

            foreach (ISpatiallyPositionable imageBox in imageBoxControls)
            {
                // An exact type match is used, so a subclass of HPEditImageBox does not stop the
                // algorithm.
                if (imageBox.GetType() == typeof(HPEditImageBox))
                {
                    return false;
                }
            }

            // With exactly one enabled monitor no screen boundary is crossed, so there is nothing
            // to compensate.
            if (displayMonitors.Count(screen => screen.Enabled) == 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets ImageBox client rectangles minus the border width.
        /// </summary>
        public Rectangle GetLightBoxClientRectMinusBorders(Control lightBox, bool convertToScreen)
        {
            Rectangle lightBoxClientRect;

            if (convertToScreen)
            {
                lightBoxClientRect = RectangleToScreenFunction(lightBox, lightBox.ClientRectangle);
            }
            else
            {
                lightBoxClientRect = lightBox.ClientRectangle;
            }

            // Shrinks by 2 on every side, so width and height each lose 4; for example a 1000-wide
            // client area becomes 996.
            lightBoxClientRect.Inflate(-2, -2);
            return lightBoxClientRect;
        }

        /// <summary>
        /// Calculates the horizontal compression ratio for each screen showing a specified <see cref="Control">imageBoxParent</see> and a <see cref="Control">lightBox</see>.
        /// </summary>
        public List<ScreenCompressionInfo> CalculateCompressionRatioForScreens(Control imageBoxParent, Control lightBox, IList<DisplayMonitor> displayMonitorList, Rectangle clientRectangle)
        {
            // The list is cleared even on early return, so stale screen data never outlives a call
            // with null controls.
            _screenCompressionInfoList.Clear();

            if (imageBoxParent == null || lightBox == null)
            {
                return _screenCompressionInfoList;
            }

            // The rectangle area covered by the ImageBoxes on the screen.
            Rectangle lightBoxClientRectangleInScreenCoords = GetLightBoxClientRectMinusBorders(lightBox, true);

            // The ImageBox rectangle area in screen coordinates.
            Rectangle clientRectInScreenCoords = RectangleToScreenFunction(imageBoxParent, clientRectangle);

            // LightBox client rect minus borders.
            Rectangle lightBoxClientRectMinusBorders = GetLightBoxClientRectMinusBorders(lightBox, false);

            foreach (DisplayMonitor displayMonitor in GetScreensShowingLightBox(lightBox, displayMonitorList))
            {
                ScreenCompressionInfo screenCompressionInfo = new ScreenCompressionInfo()
                {
                    Screen = displayMonitor
                };

                // These are converted to RectangleF so the ratio below is computed in floating
                // point rather than integer division.
                RectangleF imageBoxIntersectionInScreenCoords = RectangleF.Intersect(displayMonitor.Bounds, clientRectInScreenCoords);
                RectangleF lightBoxIntersectionInScreenCoords = RectangleF.Intersect(displayMonitor.Bounds, lightBoxClientRectangleInScreenCoords);

                // Calculate the compression factor for this monitor. Lightbox client area width / Image box parent client width
                screenCompressionInfo.CompressionRatio = (imageBoxIntersectionInScreenCoords.Width / clientRectangle.Width) / (lightBoxIntersectionInScreenCoords.Width / lightBoxClientRectangleInScreenCoords.Width);

                // The x compressed portion of the ImageBox that is placed within this monitor. Coordinates are ImageBox parent client relative.
                Rectangle monitorIntersectionInImageBoxClientCoords = RectangleToClientFunction(imageBoxParent, displayMonitor.Bounds);
                screenCompressionInfo.CompressedClientCoords = RectangleF.Intersect(monitorIntersectionInImageBoxClientCoords, clientRectangle);

                // The x non-compressed portion of the ImageBox that is placed within this monitor. Coordinates are LightBox client relative.
                Rectangle monitorIntersectionInLightBoxClientCoords = RectangleToClientFunction(lightBox, displayMonitor.Bounds);
                screenCompressionInfo.UncompressedClientCoords = RectangleF.Intersect(monitorIntersectionInLightBoxClientCoords, lightBoxClientRectMinusBorders);
                // Shifts back by the border so the uncompressed X lines up with layout positions
                // measured from inside the border.
                screenCompressionInfo.UncompressedClientCoords.Offset(-2, 0);

                _screenCompressionInfoList.Add(screenCompressionInfo);
            }

            return _screenCompressionInfoList;
        }

        /// <summary>
        /// Calculates the spatial scale of <see cref="ISpatiallyPositionable"/> ImageBox controls based on the parent lightbox and the compression ratios
        /// of the image boxes placed on screens.
        /// </summary>
        /// <remarks>
        /// ImageBox controls which have scaling set to (0 scale width, 1 scale, height) will be automatically included in the algorithm. 
        /// ImageBox controls which have scaling set to (1 scale width, 1 scale, height) will automatically be ignored in the algorithm.
        /// </remarks>
        public void CalculateSpatialScaleForImageBoxControls(List<ISpatiallyPositionable> imageBoxControls, Control lightBox, Rectangle clientRectangle, List<DisplayMonitor> displayMonitors)
        {
            bool foundImageBoxSupportingDocking = CanRunDockCompensationAlgorithm(imageBoxControls, clientRectangle, displayMonitors);
            // (0,1,0,1) means X and Width start at zero and are built up per monitor below;
            // (1,1,1,1) leaves boxes unscaled when compensation does not apply.
            RectangleF defaultSpatialScale = foundImageBoxSupportingDocking ? new RectangleF(0, 1, 0, 1) : new RectangleF(1, 1, 1, 1);

            // Scales are reset before the early return so a previous compensation never lingers
            // once the algorithm stops applying.
            foreach (ISpatiallyPositionable imageBox in imageBoxControls)
            {
                imageBox.SpatialScale = defaultSpatialScale;
            }

            if (!foundImageBoxSupportingDocking || imageBoxControls.Count == 0 || lightBox == null)
            {
                return;
            }

            // Add image boxes based on each monitor they're found on based from smallest X to largest X.
            List<ISpatiallyPositionable> orderedImageBoxControlList = imageBoxControls.OrderBy(imageBox => imageBox.SpatialPosition.X).ToList();
            Rectangle lightBoxClientRectMinusBorders = GetLightBoxClientRectMinusBorders(lightBox, false);

            // Uses compression data from the latest CalculateCompressionRatioForScreens call,
            // which must run first with the same lightbox and client rectangle.
            for (int i = 0; i < _screenCompressionInfoList.Count; i++)
            {
                RectangleF currentMonitorIntersectionInLayoutClientCoords = _screenCompressionInfoList[i].UncompressedClientCoords;

                // Monitor edges as fractions of the lightbox width, the same 0..1 units as
                // SpatialPosition. Example: Right 498 over width 996 gives 0.5.
                float monitorRightBoundary = currentMonitorIntersectionInLayoutClientCoords.Right / lightBoxClientRectMinusBorders.Width;
                float monitorLeftBoundary = (currentMonitorIntersectionInLayoutClientCoords.X) / lightBoxClientRectMinusBorders.Width;
                float compressionFactor = _screenCompressionInfoList[i].CompressionRatio;

                foreach (ISpatiallyPositionable imageBox in orderedImageBoxControlList)
                {
                    RectangleF imageBoxSpatialScale = imageBox.SpatialScale;

                    // The current ImageBox's left in absolute coordinates is within another monitor and past the monitor considered in the algorithm.
                    if (imageBox.SpatialPosition.X > monitorRightBoundary)
                    {
                        // A box at X near zero takes the whole factor; otherwise the monitor's
                        // width fraction relative to the box's X decides its share of the left
                        // offset.
                        float percentOfImageBoxToBeAdjusted = Math.Abs(imageBox.SpatialPosition.X) < _tolerance ? 1 : (monitorRightBoundary - monitorLeftBoundary) / imageBox.SpatialPosition.X;
                        imageBoxSpatialScale.X += percentOfImageBoxToBeAdjusted * compressionFactor;
                        imageBox.SpatialScale = imageBoxSpatialScale;
                    }
                    // Checks portion of the current ImageBox's width that's intersecting the current monitor.
                    else
                    {
                        // The current ImageBox's left in absolute coordinates is within the existing monitor.
                        if (imageBox.SpatialPosition.X >= monitorLeftBoundary)
                        {
                            float percentOfImageBoxToBeAdjusted = Math.Abs(imageBox.SpatialPosition.X) < _tolerance ? 1 : (imageBox.SpatialPosition.X - monitorLeftBoundary) / imageBox.SpatialPosition.X;
                            imageBoxSpatialScale.X += percentOfImageBoxToBeAdjusted * compressionFactor;
                        }

                        // Convert the current ImageBox from Absolute to Client coordinates to compare with the monitor's rectangle bounds.
                        RectangleF currentImageBoxInClientCoords = new RectangleF();
                        currentImageBoxInClientCoords.X = imageBox.SpatialPosition.X * lightBoxClientRectMinusBorders.Width;
                        currentImageBoxInClientCoords.Y = imageBox.SpatialPosition.Y * clientRectangle.Height;
                        currentImageBoxInClientCoords.Width = imageBox.SpatialPosition.Width * lightBoxClientRectMinusBorders.Width;
                        currentImageBoxInClientCoords.Height = imageBox.SpatialPosition.Height * clientRectangle.Height;

                        // The intersection between the monitor's client rectangle and the ImageBox's client coordinates in pixels.
                        RectangleF monitorIntersectionWithImageBox = RectangleF.Intersect(currentImageBoxInClientCoords, currentMonitorIntersectionInLayoutClientCoords);

                        // Only try to resize if both image boxes intersect on a screen.
                        if (!monitorIntersectionWithImageBox.IsEmpty)
                        {
                            // Width scale builds up across monitors in proportion to how much of
                            // the box each screen holds; a box split 50/50 gets half of each
                            // screen's ratio.
                            float percentOfWidthToBeAdjusted = monitorIntersectionWithImageBox.Width / currentImageBoxInClientCoords.Width;
                            imageBoxSpatialScale.Width += compressionFactor * percentOfWidthToBeAdjusted;
                        }

                        imageBox.SpatialScale = imageBoxSpatialScale;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the inverse spatial scaling that should be applied to the specified <see cref="Control"/> image box 
        /// if it is located within a monitor. A value of zero on each member of the return value indicates the
        /// given image box is not located on a monitor.
        /// </summary>
        /// <remarks>
        /// Should be used only if CalculateSpatialScaleForImageBoxControls has been called previously.
        /// </remarks>
        public RectangleF GetInverseScalingForImageBox(Control ibc)
        {
            // All zeros is returned when no screen data exists or the control touches no monitor.
            var result = new RectangleF(0, 0, 0, 0);
            
            // Add image boxes based on each monitor they're found on based from smallest X to largest X
            for (int i = 0; i < _screenCompressionInfoList.Count; i++)
            {
                RectangleF thisMonitor = _screenCompressionInfoList[i].CompressedClientCoords;
                float compressionFactor = _screenCompressionInfoList[i].CompressionRatio;

                // The current ImageBox's left in absolute coordinates is within another monitor and past the monitor considered in the algorithm.
                if (ibc.Left > thisMonitor.Right)
                {
                    // Integer Left is divided by float monitor edges, so the result is fractional;
                    // Left of 0 contributes nothing instead of dividing by zero.
                    var percentOfImageBoxToBeAdjusted = ibc.Left == 0 ? 0 : (thisMonitor.Right - thisMonitor.Left) / ibc.Left;
                    // Reciprocal of the forward ratio: a factor of 0.8 contributes 1.25 per share,
                    // undoing the compression.
                    result.X += (float)percentOfImageBoxToBeAdjusted * ((float)1 / compressionFactor);
                }
                // The current ImageBox's left in absolute coordinates is within the existing monitor.
                else if (ibc.Left >= thisMonitor.Left)
                {
                    var percentOfImageBoxToBeAdjusted = ibc.Left == 0 ? 0 : (ibc.Left - thisMonitor.Left) / ibc.Left;
                    result.X += (float)percentOfImageBoxToBeAdjusted * ((float)1 / compressionFactor);
                }

                // The intersection between the monitor's client rectangle and the ImageBox's client coordinates in pixels
                RectangleF monitorIntersectionWithImageBox = RectangleF.Intersect(ibc.Bounds, thisMonitor);
                if (!monitorIntersectionWithImageBox.IsEmpty)
                {
                    var percentOfWidthToBeAdjusted = monitorIntersectionWithImageBox.Width / ibc.Bounds.Width;
                    result.Width += ((float)1 / compressionFactor) * percentOfWidthToBeAdjusted;
                }
            }

            return result;
        }
    }
}
