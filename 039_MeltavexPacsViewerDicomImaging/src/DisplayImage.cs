using System.Drawing;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// Container for data that goes into (PixelStorageImageRow)PixelStorageImage.CreateData()
    /// </summary>
    public class DisplayImage
    {
        /// <summary>
        /// Plain public fields with no checks, so keeping the size, the data and the rectangles
        /// consistent is up to the caller.
        /// </summary>
        public int ImageDataSize;
        public byte[] ImageData;
        public Rectangle SourceRect;
        public Rectangle DataRect;
        public Size ImageSize;
        public DisplayDataType DisplayDataType; // If color then the slope and intercept should be applied seperately

        public DisplayImage() // Default constructor - Required by XmlSerializable
        {}
    }
}
