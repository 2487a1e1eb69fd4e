/*
 * Adds a frame number to a DICOM file document and carries it through copying, cloning, equality
 * and loading. As a result, the same file opened at different frames acts as separate documents.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.Documents
{
    public class ImageDicomFileDocument : DicomFileDocument
    {
        private int frameNumber;

        public ImageDicomFileDocument() : base() { }

        public ImageDicomFileDocument(DicomFileDocumentData documentData) : base(documentData) { }

        public ImageDicomFileDocument(DicomFile df)
            : base(df)
        {
        }

        public ImageDicomFileDocument(ImageDicomFileDocument src) : base(src)
        {
            this.FrameNumber = src.FrameNumber;
        }

        public int FrameNumber
        {
            get { return this.frameNumber; }
            // Raises FrameNumber only on an actual change, so setting the same value is silent.
            set
            {
                if (value != this.frameNumber)
                {
                    this.frameNumber = value;
                    this.OnPropertyChanged("FrameNumber");
                }
            }
        }

        public override DicomDocument Clone()
        {
            // The base clone carries the file state; the frame is copied afterwards because the
            // base knows nothing of it.
            ImageDicomFileDocument clone = base.Clone() as ImageDicomFileDocument;
            clone.FrameNumber = this.FrameNumber;

            return clone;
        }

        public override bool Equals(DicomDocument doc)
        {
            ImageDicomFileDocument dicomFileDocument = doc as ImageDicomFileDocument ;

            // A document that is not an ImageDicomFileDocument never compares equal here, even
            // with the same file. Two image documents need equal base state and the same frame.
            return dicomFileDocument != null && base.Equals(doc) && this.FrameNumber == dicomFileDocument.FrameNumber;
        }

        public override void Load()
        {
            this.LoadDicomFile ( this.FrameNumber );
        }

        public override void Reload()
        {
            this.Reload ( this.FrameNumber );
        }

        protected override DicomDocument CreateInstance()
        {
            return new ImageDicomFileDocument();
        }
    }
}
