/*
 * Shows the trimmed string value of whatever tag the label was created for; it is the fallback
 * class for tags Create does not map.
 */
using Meltavex.Libraries.Dicom;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Services;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using System;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer
{
    public class StringDicomImageLabel : DicomImageLabel
    {
        public StringDicomImageLabel(DicomDataset.Tag tag, DicomLabelLevel level, string label, bool newLine, LabelPreferences.DicomLabelProperties labelProperties)
            : base(tag, level, label, newLine, labelProperties)
        { 
        }

        public override void Update(IDicomImageView imageView, ImageDocumentViewModel document)
        {
            Refresh(document);
            // Text is cleared first so a tag that GetString does not fill shows as empty.
            text = "";
            // The third argument is true only for the single tag value 0x00100010 and false for
            // every other tag.
            imageView.DicomImage.GetString((ImageDicomFileDocumentViewModel.Tag)Tag, ref text, (int)Tag == 0x00100010);
            text = text.Trim();
        }
    }
}
