using System.Collections.Generic;
using System.Drawing;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Interface for accessing findings detection system extension.
    /// </summary>
    public interface IFindingsProvider
    {
        /// <summary>
        /// Draws a finding.
        /// </summary>
        /// <param name="g">A graphics surface (IGraphicsRenderer) on which the finding is to be drawn.</param>
        /// <param name="clientRect">Viewer client area in screen coordinates.</param>
        /// <param name="destRect">Viewer client sub-area in screen coordinates where the image is drawn.</param>
        /// <param name="imageRect">Source image rectangle to be displayed.</param>
        /// <param name="datasetUIDs">Collection of DICOM dataset UIDs.</param>
        /// <param name="frame">Frame number.</param>
        void Draw(IGraphicsRenderer g, Rectangle clientRect, Rectangle destRect, Rectangle imageRect, List<string> datasetUIDs, int frame);

        /// <summary>
        /// Gets or sets the property which indicates which region of the finding is to shown (highlighted)
        /// </summary>
        FindingPartType ShowFindingPart { set; get; }

        /// <summary>
        /// Requests a finding display or creation.
        /// </summary>
        /// <param name="findingType">Type of finding (i.e.CALCIUM_SCORING, NODULE_DETECTION, AIR_TRAPPING).</param>
        /// <param name="findingName">Finding name. Could be null, denoting all findings.</param>
        void Request(string findingType, string findingName);

        /// <summary>
        /// Reports the requested finding
        /// </summary>
        /// <param name="datasetUID">Dicom dataset UID.</param>
        /// <param name="finding">Finding.</param>
        void Report(string datasetUID, IFinding finding);

        /// <summary>
        /// Event to subscribe to for finding display or creation requests.
        /// </summary>
        event FindingRequestedHandler FindingRequested;

        /// <summary>
        /// Event to subscribe to for reporting finding detections.
        /// </summary>
        event FindingReportedHandler FindingReported;
    }
}
