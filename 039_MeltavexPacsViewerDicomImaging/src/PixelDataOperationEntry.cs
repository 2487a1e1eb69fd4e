namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// Represents a pixel data operation entry.
    /// </summary>
    internal class PixelDataOperationEntry
    {
        /// <summary>
        /// Gets or sets the operation.
        /// </summary>
        /// <value>The operation.</value>
        public PixelDataOperation Operation { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        public int Height { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PixelDataOperationEntry"/> class.
        /// </summary>
        /// <param name="op">The op.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public PixelDataOperationEntry(PixelDataOperation op, int width, int height)
        {
            // Stores the operation together with the image dimensions it applies to; the values
            // are not validated.
            this.Operation = op;
            this.Width = width;
            this.Height = height;
        }
    }
}
