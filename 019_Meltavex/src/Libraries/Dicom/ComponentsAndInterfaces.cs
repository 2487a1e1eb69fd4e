using System.Drawing;
using System.Xml.Serialization;
using Meltavex.Common.DicomData;

namespace Meltavex.Libraries.Dicom
{
    #region Interfaces

    /// <summary>
    /// Annotation that displays text.
    /// </summary>
    public interface IAnnotationText
    {
        /// <summary>
        /// When true the annotation still exists, but its text is not drawn.
        /// </summary>
        bool HideText { get; set; }

        string GetText();

        /// <summary>
        /// The point where GetText output is placed, used with TextAnchorH and TextAnchorV.
        /// </summary>
        PointF GetTextAnchor();
    }

    /// <summary>
    /// Region of interest annotation that also supports text.
    /// </summary>
    public interface IAnnotationROI : IAnnotationText
    {
        /// <summary>
        /// Recalculates against the given image and frame; the ROICalculation property holds the
        /// last result.
        /// </summary>
        ROICalculation GetROICalculation(DicomImage image, int frameNumber);
        ROICalculation ROICalculation { get; }
    }

    #endregion
}
