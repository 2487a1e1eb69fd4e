/*
 * Shows the image's 1-based position within its parent and the parent's image count, both
 * formatted through a resource string; Update simply delegates to Refresh.
 */
using Meltavex.Libraries.Dicom;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Services;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using System;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer
{
    public class ImageIndexLabel : DicomImageLabel
    {
        public ImageIndexLabel(string label, bool newLine, LabelPreferences.DicomLabelProperties labelProperties)
            : base(DicomDataset.Tag.INSTANCE_NUMBER, DicomLabelLevel.SERIES, label, newLine, labelProperties)
        {
        }

        public override void Update(IDicomImageView imageView, ImageDocumentViewModel document)
        {
            Refresh(document);
        }

        public override void Refresh(ImageDocumentViewModel document)
        {
            int count = document.Parent.ImageCount;

            // Text is rebuilt only when the parent's image count differs from the cached count.
            // The cache starts at 0, so a parent with no images leaves text unset.
            if (_count != count)
            {
                _count = count;
                // IndexOf is zero-based, so the third image of ten is shown as 3 of 10.
                _index = document.Parent.IndexOf(document) + 1;
                text = String.Format(Strings.Image_Index_Of, _index, _count);
            }
        }

        private int _index;
        private int _count;
    }
}
