/*
 * Shows window width and centre from the view, stored at Update and read again each time Text is
 * read.
 */
using Meltavex.Libraries.Dicom;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Services;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using System;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer
{
    public class WindowLevelDicomImageLabel : DicomImageLabel
    {
        public WindowLevelDicomImageLabel(bool newLine, LabelPreferences.DicomLabelProperties labelProperties)
            : base(DicomDataset.Tag.WINDOW_CENTER, DicomLabelLevel.SERIES, "", newLine, labelProperties)
        {
        }

        public override void Update(IDicomImageView imageView, ImageDocumentViewModel document)
        {
            Refresh(document);
            // Only the view is kept; the label text is not computed here.
            _imageView = imageView;
        }

        public override string Text
        {
            get
            {
                // Values are read live from the stored view, so window changes show without
                // another Update. Text must not be read before Update has stored a view.
                return String.Format(Strings.DicomImageLabel0003, _imageView.WindowWidth, _imageView.WindowCenter);
            }
            set
            {
            }
        }
        private IDicomImageView _imageView;
    }
}
