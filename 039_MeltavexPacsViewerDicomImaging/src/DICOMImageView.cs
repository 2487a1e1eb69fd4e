/*
 * Declares the shared value types of the imaging viewer: pixel data operations, anatomical planes,
 * measurement unit codes, region spatial formats, text anchor positions and a zoom settings
 * struct.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Meltavex.Dicom;
using Meltavex.Common.DicomData;
using System.Windows.Forms;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    enum PixelDataOperation
    {
        FlipHorizontal,
        FlipVertical,
        RotateRight,
        RotateLeft
    }

    public enum Plane
    {
        /// <summary>
        /// Unknown sits at -1, so the three real planes keep indices 0 to 2 and NumberOfPlanes
        /// equals their count, 3.
        /// </summary>
        Unknown = -1,
        Axial = 0,
        Sagittal = 1,
        Coronal = 2,
        NumberOfPlanes = 3
    }

	public enum UnitType : ushort
	{
        Unknown = 0x00,
        Percent = 0x01,
        Decibels,
        Centimeters,
        Seconds,
        Hertz,
        DecibelsPerSecond,
        CentimetersPerSecond,
        CentimetersSquared,
        CentimetersSquaredPerSecond,
        CentimetersCubed,
        CentimetersCubedPerSecond,
        Degrees,
        /// <summary>
        /// Set explicitly, so value 0x0d is unused; Millimeters and Milliliters continue as 0x0f
        /// and 0x10.
        /// </summary>
        MillimetersOfMercury = 0x0e,
        Millimeters,
        Milliliters
    }

    public enum RegionSpatialFormat
    {
        None = 0,
        TissueFlow2D = 1,
        MMode = 2,
        Spectral = 3,
        WaveForm = 4,
        Graphics = 5
    }

	public enum TextAnchorV {
		Middle,
		Top,
		Bottom
	}

	public enum TextAnchorH {
		Left,
		Middle,
		Right
	}

	/// <summary>
	/// A struct, so each assignment copies level, type and center together.
	/// </summary>
	public struct ZoomProperties {
		public float Level;
		public ZoomType Type;
		public Point Center;
	}
}
