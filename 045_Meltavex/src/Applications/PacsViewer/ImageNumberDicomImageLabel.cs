/*
 * Shows the instance number for a single-frame image, and for a multi-frame image switches the
 * caption to a frame caption and shows the current frame.
 */
using Meltavex.Libraries.Dicom;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Services;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Pacs.Documents;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Applications.PacsViewer
{
    public class ImageNumberDicomImageLabel : DicomImageLabel
    {
        public ImageNumberDicomImageLabel(string label, bool newLine, LabelPreferences.DicomLabelProperties labelProperties)
            : base(DicomDataset.Tag.INSTANCE_NUMBER, DicomLabelLevel.SERIES, label, newLine, labelProperties)
        {
        }

        public override void Update(IDicomImageView imageView, ImageDocumentViewModel document)
        {
            Refresh(document);

            MultiFrameModuleIOD iod = imageView.DicomImage.Model.GetIOD<MultiFrameModuleIOD>();
            // Multi-frame images show the 1-based frame number, so frame 0 appears as "1".
            if (iod.NumberOfFrames > 1)
            {
                Label = Strings.R_DicomImageLabel0006;
                text = (imageView.FrameNumber + 1).ToString();
                return;
            }

            // Text is seeded with "1" and passed by reference, so it stays "1" unless GetString
            // writes the stored instance number.
            text = "1";
            imageView.DicomImage.GetString((ImageDicomFileDocumentViewModel.Tag)DicomDataset.Tag.INSTANCE_NUMBER, ref text);
        }
    }
}
