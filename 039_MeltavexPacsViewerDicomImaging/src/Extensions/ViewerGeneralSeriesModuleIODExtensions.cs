/*
 * Classifies a general series module by its modality string: PR yields PresentationState, SR
 * yields StructuredReport, and anything else stays Image.
 */
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.Dicom;
using Meltavex.Libraries.Dicom;

namespace Meltavex.Pacs.ViewerDicomImaging.Extensions {
    public static class ViewerGeneralSeriesModuleIODExtensions {
        public static DicomDataset.DatasetType SeriesType(this NRGeneralSeriesModuleIOD series) {
            DicomDataset.DatasetType seriesType = DicomDataset.DatasetType.Image;

            // The comparison with the enum name is exact and case-sensitive; a null Modality
            // matches neither check and stays Image.
            if (series.Modality == Modality.PR.ToString()) {
                seriesType = DicomDataset.DatasetType.PresentationState;
            }
            if (series.Modality == Modality.SR.ToString()) {
                seriesType = DicomDataset.DatasetType.StructuredReport;
            }

            return seriesType;
        }
    }
}
