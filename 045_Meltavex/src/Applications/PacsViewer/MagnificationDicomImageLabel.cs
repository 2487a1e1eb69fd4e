/*
 * Shows the current zoom as a formatted label on a DICOM image, built on a fixed tag. Update
 * refreshes the base label and re-formats the text only when the view's zoom level differs from
 * the stored one. Setting ZoomType always re-formats, and TrueSize replaces the number with a
 * fixed phrase.
 */
using Meltavex.Dicom;
using static Meltavex.Applications.PacsViewer.AppCore.Options.LabelPreferences;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.PACS.Services;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer
{
    public class MagnificationDicomImageLabel : DicomImageLabel
    {
        /// <summary>
        /// Starts at 0, so the first Update with a nonzero zoom level always formats the text.
        /// </summary>
        private float _mag = 0;

        private Meltavex.Dicom.ZoomType _zoomType = Meltavex.Dicom.ZoomType.ToFit;


        public MagnificationDicomImageLabel(bool newLine, DicomLabelProperties labelProperties)
            : base((Meltavex.Libraries.Dicom.DicomDataset.Tag)0x00050035, DicomLabelLevel.IMAGE, "", newLine, labelProperties)
        {
        }

        public float MagnificationLevel
        {
            set
            {
                if (_mag != value)
                {
                    _mag = value;
                    SetText();
                }
            }
        }

        public override void Update(IDicomImageView imageView, ImageDocumentViewModel document)
        {
            Refresh(document);
            // This is an exact float comparison, so any tiny change in zoom rebuilds the text.
            if (_mag != imageView.ZoomLevel)
            {
                _mag = imageView.ZoomLevel;
                SetText();
            }
        }

        private void SetText()
        {
            if (_zoomType == Meltavex.Dicom.ZoomType.TrueSize)
                text = string.Format(Strings.DicomImageLabel0004, "True Size");
            else
                text = string.Format(Strings.DicomImageLabel0004, _mag.ToString(Strings.DicomImageLabel0005));
        }

        public ZoomType ZoomType
        {
            get { return _zoomType; }
            set
            {
                _zoomType = value;
                SetText();
            }
        }
    }
}
