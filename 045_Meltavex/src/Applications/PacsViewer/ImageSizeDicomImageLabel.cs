/*
 * Shows the image size as columns then rows, read from the Columns and Rows tags.
 */
using Meltavex.Libraries.Dicom;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Services;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using System;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer
{
    public class ImageSizeDicomImageLabel : DicomImageLabel
    {
        public ImageSizeDicomImageLabel(string label, bool newLine, LabelPreferences.DicomLabelProperties labelProperties)
            : base(DicomDataset.Tag.COLUMNS, DicomLabelLevel.SERIES, label, newLine, labelProperties)
        {
        }

        public override void Update(IDicomImageView imageView, ImageDocumentViewModel document)
        {
            Refresh(document);
            // Both values start at 0 and are passed by reference, so a tag that GetString-style
            // reads leave untouched shows as 0.
            int rows = 0;
            int cols = 0;

            imageView.DicomImage.GetInteger((ImageDicomFileDocumentViewModel.Tag)DicomDataset.Tag.COLUMNS, ref cols);
            imageView.DicomImage.GetInteger((ImageDicomFileDocumentViewModel.Tag)DicomDataset.Tag.ROWS, ref rows);

            text = String.Format(Strings.DicomImageLabel0002, cols, rows);
        }
    }
}
