using System;
using Meltavex.Common.DicomData;
using System.Drawing;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// Calibration for one region of an image, so distances measured inside it use that region's
    /// own spacing and units.
    /// </summary>
    public class RegionalCalibration
    {
        /// <summary>
        /// The index of the region, starting at 1
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// The bounds of the region as a RectangleF in normalized coordinates
        /// </summary>
        public RectangleF Bounds { get; set; }
        /// <summary>
        /// Type of calibration for the x axis
        /// </summary>
        public UnitType UnitTypeX { get; set; }
        /// <summary>
        /// Type of calibration for the y axis
        /// </summary>
        public UnitType UnitTypeY { get; set; }
        /// <summary>
        /// The pixel spacing along the x axis.
        /// </summary>
        public float UnitDeltaX { get; set; }
        /// <summary>
        /// The pixel spacing along the y axis.
        /// </summary>
        public float UnitDeltaY { get; set; }
        /// <summary>
        /// Origin of the calibration
        /// </summary>
        public Point ReferencePoint { get; set; }
        /// <summary>
        /// Whether or not the region has a reference point
        /// </summary>
        public bool HasReferencePoint { get; set; }
        /// <summary>
        /// Whether or not pixel spacings should be multiplied by the image calibration
        /// </summary>
        public RegionSpatialFormat RegionSpatialFormat { get; set; }
    }
}
