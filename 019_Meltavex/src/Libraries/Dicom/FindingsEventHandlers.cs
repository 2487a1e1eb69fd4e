/*
 * Delegate signatures for IFindingsProvider's FindingRequested and FindingReported events.
 */
namespace Meltavex.Libraries.Dicom
{
    public delegate void FindingRequestedHandler(string findingType, string findingName);

    public delegate void FindingReportedHandler(string datasetUID, IFinding finding);
}
