namespace Meltavex.Common.DicomImaging.Imaging.Analysis
{
    /// <summary>
    /// The 16-bit analyzers: each sample of each channel adds one to its bin, as the 8-bit ones
    /// do; a mask byte other than 0 leaves the pixel out; the Bgr/Abgr orders swap the first and
    /// third samples.
    /// </summary>
    public partial class Histogram
    {
        private void AnalyzeFormat16bppGrayScale(PixelDataStream stream)
        {
            AnalyzeSamples16(stream, 1, false);
        }

        private void AnalyzeFormat48bppRgb(PixelDataStream stream)
        {
            AnalyzeSamples16(stream, 3, stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format48bppBgr);
        }

        private void AnalyzeFormat64bppArgb(PixelDataStream stream)
        {
            AnalyzeSamples16(stream, 4, stream.PixelDataInfo.PixelDataFormat == PixelDataFormat.Format64bppAbgr);
        }

        private unsafe void AnalyzeSamples16(PixelDataStream stream, int channels, bool swapped)
        {
            int count = (int)(stream.PixelDataInfo.Rows * stream.PixelDataInfo.Columns);
            bool signed = stream.PixelDataInfo.Signed;
            byte[] mask = stream.Mask == null ? null : stream.Mask.GetBuffer();
            fixed (byte* p = stream.GetBuffer())
            {
                ushort* ptr = (ushort*)p;
                for (int i = 0; i < count; i++, ptr += channels)
                {
                    if (mask != null && mask[i] != 0)
                    {
                        continue;
                    }
                    for (int c = 0; c < channels; c++)
                    {
                        int source = swapped && c < 3 ? 2 - c : c;
                        int value = signed ? (int)(short)ptr[source] : (int)ptr[source];
                        _channelHistograms[c][value].Increment();
                    }
                }
            }
        }
    }
}
