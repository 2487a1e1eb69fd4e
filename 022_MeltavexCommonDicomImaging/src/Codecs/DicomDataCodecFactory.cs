/*
 * Maps a DICOM element tag to a codec: CreateClass returns a new PixelDataCodec for the PixelData
 * tag and null for every other tag.
 */
using Meltavex.Common.DicomImaging.Interfaces;
using static Meltavex.Common.DicomData.VrDictionary;

namespace Meltavex.Common.DicomImaging.Codecs
{
    public class DicomDataCodecFactory
    {
        public IDicomDataCodec CreateClass(uint dicomElement)
        {
            IDicomDataCodec codec = null;
            switch ((Tags)dicomElement)
            {
                case Tags.PixelData:
                    codec = new PixelDataCodec();
                    break;
            }
            return codec;
        }
    }
}
