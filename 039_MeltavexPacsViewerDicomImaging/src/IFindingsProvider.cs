/*
 * Draws findings for a frame of the given datasets and takes requests for findings by type and
 * name. It also accepts reported findings per dataset UID and raises matching requested and
 * reported events.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public interface IFindingsProvider
    {
        void Draw(IGraphicsRenderer g, Rectangle clientRect, Rectangle destRect, Rectangle imageRect, List<string> datasetUIDs, int frame);
        FindingPartType ShowFindingPart { get; set; }
        void Request(string findingType, string findingName);

        void Report(string datasetUID, IFinding finding);

        event FindingRequestedHandler FindingRequested;
        event FindingReportedHandler FindingReported;
    }
}
