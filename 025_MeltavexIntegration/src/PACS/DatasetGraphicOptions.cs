using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.PACS
{
    [Serializable]
    [DataContract]
    public class DatasetGraphicOptions
    {
        /// <summary>
        /// Numeric values are set explicitly, so keep existing ones unchanged when adding formats.
        /// </summary>
        [DataContract]
        public enum DatasetGraphicFormat
        {
            Jpeg = 0,
            Gif = 1,
            Png = 2,
            Ico = 3
        }

        /// <summary>
        /// The format in which the image should be returned.
        /// </summary>
        [DataMember]
        public DatasetGraphicFormat Format { get; set; }

        /// <summary>
        /// The width, in pixels, of the image.
        /// </summary>
        [DataMember]
        public int Width { get; set; }

        /// <summary>
        /// The height, in pixels, of the image.
        /// </summary>
        [DataMember]
        public int Height { get; set; }
    }
}
