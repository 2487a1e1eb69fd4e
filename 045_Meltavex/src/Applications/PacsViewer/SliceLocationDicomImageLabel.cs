/*
 * Shows the image's slice location with one decimal, for example 12.36 as "12.4".
 */
using Meltavex.Libraries.Dicom;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Services;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer
{
    public class SliceLocationDicomImageLabel : DicomImageLabel
    {
        public SliceLocationDicomImageLabel(string label, bool newLine, LabelPreferences.DicomLabelProperties labelProperties)
            : base(DicomDataset.Tag.SLICE_LOCATION, DicomLabelLevel.SERIES, label, newLine, labelProperties) 
        {
        }

        public override void Update(IDicomImageView imageView, ImageDocumentViewModel document)
        {
            Refresh(document);
            text = imageView.DicomImage.SliceLocation.ToString("F1");
        }
    }
}
