using Meltavex.Pacs.ViewerDicomImaging;

namespace DicomEditor
{
    /// <summary>
    /// Container class to store references to each selected image.
    /// </summary>
    internal class DicomImageItem
    {
        #region Fields

        /// <summary>
        /// The image view.
        /// </summary>
        private DicomImageView m_imageView;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new <see cref="DicomImageItem"/>.
        /// </summary>
        /// <param name="imageView">The image view to which to refer.</param>
        public DicomImageItem(DicomImageView imageView)
        {
            // A null view is allowed; ToString falls back to the default text for it.
            m_imageView = imageView;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The image view represented.
        /// </summary>
        public DicomImageView ImageView
        {
            get { return m_imageView; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a custom string representing this instance.
        /// </summary>
        /// <returns>The string representation.</returns>
        public override string ToString()
        {
            // List controls display this text, so each image appears under its file name.
            if (m_imageView != null)
                return m_imageView.DicomImage.Model.FileName;
            return base.ToString();
        }

        #endregion
    }
}
