/*
 * Internal mediator message identifiers for setting, refreshing and stepping through mammography
 * and series or study hanging protocols.
 */
namespace Meltavex.Applications.PacsViewer.DicomViewer.Messages.Mediators
{
    public enum InternalViewerMessages
    {
        SetMammographyHangingProtocol,
        SetSeriesStudyHangingProtocol,
        HpMammoSetNextPresentation,
        HpMammoSetPreviousPresentation,
        SeriesStudyHangingProtocolSelected,
        SeriesStudyHangingProtocolRefresh,
        MammographyHangingProtocolRefresh
    }
}
