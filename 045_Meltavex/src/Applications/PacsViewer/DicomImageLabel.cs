/*
 * Builds and defines on-image labels that show values from a DICOM image. Create maps a tag to a
 * specialised label class, falling back to a plain string label for any other tag. Subclasses set
 * the protected text field in Update, which the shown subclasses start by calling Refresh; Text
 * returns that field and ignores writes.
 */
using Meltavex.Libraries.Dicom;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Services;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer
{
    public abstract class DicomImageLabel : ImageLabel
    {
        private DicomDataset.Tag tag;
        private DicomLabelLevel level;
        protected string text;

        /// <summary>
        /// Rows and Columns share one image size label, and Window Center and Width share one
        /// window level label. Every class except the string label fixes its own tag and the SERIES
        /// level, ignoring the level passed in.
        /// </summary>
        public static DicomImageLabel Create(DicomDataset.Tag tag, DicomLabelLevel level, string label, bool newLine, LabelPreferences.DicomLabelProperties labelProperties)
        {
            DicomImageLabel retVal = null;

            switch(tag)
            {
                case DicomDataset.Tag.IMAGE_POSITION_PATIENT:
                    retVal = new PositionDicomImageLabel(label, newLine, labelProperties);
                    break;

                case DicomDataset.Tag.ROWS:
                case DicomDataset.Tag.COLUMNS:
                    retVal = new ImageSizeDicomImageLabel(label, newLine, labelProperties);
                    break;

                case DicomDataset.Tag.SLICE_LOCATION:
                    retVal = new SliceLocationDicomImageLabel(label, newLine, labelProperties);
                    break;

                case DicomDataset.Tag.INSTANCE_NUMBER:
                    retVal = new ImageNumberDicomImageLabel(label, newLine, labelProperties);
                    break;

                // The internal image index tag produces a label whose Tag property reports
                // INSTANCE_NUMBER, not the tag asked for.
                case DicomDataset.Tag.NR_INTERNAL_IMAGE_INDEX:
                    retVal = new ImageIndexLabel(label, newLine, labelProperties);
                    break;

                // The window level label is built without the caller's label text.
                case DicomDataset.Tag.WINDOW_CENTER:
                case DicomDataset.Tag.WINDOW_WIDTH:
                    retVal = new WindowLevelDicomImageLabel(newLine, labelProperties);
                    break;

                default:
                    retVal = new StringDicomImageLabel(tag, level, label, newLine, labelProperties);
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// The label level is cast directly to LabelType, so the two enums must share numeric
        /// values.
        /// </summary>
        protected DicomImageLabel(DicomDataset.Tag tag, DicomLabelLevel level, string label, bool newLine, LabelPreferences.DicomLabelProperties labelProperties)
            :base ((LabelType)level, LabelFontSize.MEDIUM, newLine, labelProperties)
        {
            this.tag = tag;
            this.level = level;
            this.Label = label;
        }

        public enum DataType
        {
            STRING =    0,
            POSITION =  1,               
            IMAGE_SIZE =2               
        };

        public static System.Drawing.Font DefaultFont
        {
            get{ return ImageLabel.FontCollection.GetDefaultFont(LabelFontSize.MEDIUM); } 
        }

        /// <summary>
        /// Hides the base GetBrush and indexes Brushes by the level's numeric value, so every level
        /// value needs a brush entry.
        /// </summary>
        public new static System.Drawing.Brush GetBrush(DicomLabelLevel level)
        {
            return Brushes[(int)level];
        }

        /// <summary>
        /// Text is read-only in effect: the setter discards the value and subclasses change text
        /// instead.
        /// </summary>
        public override string Text
        {
            get { return text;}
            set {  }
        }

        public DicomDataset.Tag Tag
        {
            get { return this.tag;}
        }

        public DicomLabelLevel Level
        {
            get { return this.level; }
        }

        /// <summary>
        /// Update recomputes the label from the view and document; Refresh is a no-op here and is
        /// overridden where a label depends only on the document.
        /// </summary>
        public abstract void Update(IDicomImageView imageView, ImageDocumentViewModel document);
        public virtual void Refresh(ImageDocumentViewModel document) { }
    }
}
