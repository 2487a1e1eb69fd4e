/*
 * Holds an Annotation together with a DicomImageView so the two travel as one object.
 */
namespace Meltavex.Libraries.Dicom {
    public class AnnotationReference {

        private Annotation annotation;

        private DicomImageView imageView;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AnnotationReference(Annotation annotation, DicomImageView imageView) {
            // Assigns through the properties, which store any value as given, null included.
            this.Annotation = annotation;
            this.ImageView = imageView;
        }

        public Annotation Annotation {
            get { return annotation; }
            set { annotation = value; }
        }

        public DicomImageView ImageView {
            get { return imageView; }
            set { imageView = value; }
        }
    }
}
