/*
 * Annotation text that also computes region-of-interest statistics for an image frame, with a
 * separate flow variant and a ROICalculation property.
 */
namespace Meltavex.Pacs.ViewerDicomImaging {
	public interface IAnnotationROI : IAnnotationText {
		ROICalculation GetROICalculation(ImageDicomFileDocumentViewModel image, int frameNumber);
		ROICalculation GetROICalculationForFlow(ImageDicomFileDocumentViewModel image, int frameNumber);
		ROICalculation ROICalculation { get; }
	}
}
