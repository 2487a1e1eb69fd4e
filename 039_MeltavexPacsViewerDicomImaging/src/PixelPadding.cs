namespace Meltavex.Pacs.ViewerDicomImaging
{
    using System;
    using Meltavex.Common;
    using Meltavex.Common.DicomData;
    using Meltavex.Common.DicomData.Iod;
    using Meltavex.PACS.Graphics;

    /// <summary>
    /// Represents the pixel padding.
    /// </summary>
    public sealed class PixelPadding
    {
        /// <summary>
        /// Dicom file.
        /// </summary>
        private DicomFile _dicomFile;

        /// <summary>
        /// Mask.
        /// </summary>
        private BitStream _mask;

        /// <summary>
        /// Initializes a new instance of the <see cref="PixelPadding"/> class.
        /// </summary>
        /// <param name="df">The dicom file.</param>
        public PixelPadding(DicomFile df)
        {
            // A null file is rejected up front because the padding values and the mask are read
            // from its data set.
            if (df == null)
            {
                throw new ArgumentNullException("df");
            }

            _dicomFile = df;
            InitializePixelPadding(_dicomFile);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PixelPadding"/> class.
        /// </summary>
        private PixelPadding()
        {
        }

        /// <summary>
        /// Gets an empty pixel padding.
        /// </summary>
        /// <value>An empty pixel padding.</value>
        public static PixelPadding Empty
        {
            // Each call returns a new instance with no padding and no file, so its Mask and
            // CreateMask cannot be used.
            get { return new PixelPadding(); }
        }

        /// <summary>
        /// Gets a value indicating whether this image has pixel padding.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is has pixel padding; otherwise, <c>false</c>.
        /// </value>
        public bool HasPixelPadding { get; private set; }

        /// <summary>
        /// Gets the min value of the pixel padding range.
        /// </summary>
        /// <value>The min value.</value>
        public int MinValue { get; private set; }

        /// <summary>
        /// Gets the max value of the pixel padding range.
        /// </summary>
        /// <value>The max value.</value>
        public int MaxValue { get; private set; }

        /// <summary>
        /// Gets the normalized min value.
        /// </summary>
        /// <value>The normalized min value.</value>
        public float NormalizedMinValue { get; private set; }

        /// <summary>
        /// Gets the normalized max value.
        /// </summary>
        /// <value>The normalized max value.</value>
        public float NormalizedMaxValue { get; private set; }

        /// <summary>
        /// Gets the allowed diff variance.
        /// </summary>
        /// <value>The allowed diff variance.</value>
        public float AllowedDiffVariance { get; private set; }

        /// <summary>
        /// Gets the mask for the given image.
        /// </summary>
        /// <value>The mask for the given image.</value>
        public BitStream Mask
        {
            get
            {
                // Created lazily, one bit per pixel at the image's full columns and rows.
                if (_mask == null)
                {
                    ImagePixelModuleIOD ipd = new ImagePixelModuleIOD(_dicomFile.DataSet);
                    _mask = new BitStream((int)ipd.Columns, (int)ipd.Rows, 1);
                }

                return _mask;
            }
        }

        /// <summary>
        /// Manually computes the pixel padding values.
        /// </summary>
        /// <param name="histogram">The histogram used to compute the pixel padding.</param>
        public void ManuallyComputePixelPadding(UInt32[] histogram)
        {
            if (histogram == null)
            {
                throw new ArgumentNullException("histogram");
            }

            // Padding read from the file is never replaced by an estimate.
            if (!HasPixelPadding)
            {
                // If there's no padding, check to see if it's a mammo. Mammos
                // sometimes have incorrect or no pixel padding. Compute it 
                // manually here.
                GeneralSeriesModuleIOD generalSeries = new GeneralSeriesModuleIOD(_dicomFile.DataSet);
                if (generalSeries.Modality == "MG")
                {
                    uint darkestIntensity = 0;
                    uint darkestCount = 0;

                    // Finds the most frequent intensity; on ties the lowest intensity wins. It is
                    // taken as the background level.
                    for (uint i = 0; i < histogram.Length; ++i)
                    {
                        if (histogram[i] > darkestCount)
                        {
                            darkestIntensity = i;
                            darkestCount = histogram[i];
                        }
                    }

                    ImagePixelModuleIOD imagePixelData = new ImagePixelModuleIOD(_dicomFile.DataSet);
                    if (imagePixelData.PhotometricInterpretation == "MONOCHROME1")
                    {
                        // For MONOCHROME1 the background is bright, so the range runs from one
                        // deviation below the peak up to the top of the stored range. For example,
                        // 12 bits stored gives an upper bound of 4096.
                        MinValue = (int)(
                            darkestIntensity -
                            CalculateStandardDeviation(histogram, darkestIntensity, ((1u << imagePixelData.BitsStored) - 1), 1, true));

                        MaxValue = 1 << imagePixelData.BitsStored;
                    }
                    else
                    {
                        // For other interpretations the background is dark, so the range runs from
                        // 0 up to one deviation above the peak.
                        MinValue = 0;
                        MaxValue = (int)(
                            darkestIntensity +
                            CalculateStandardDeviation(histogram, darkestIntensity, ((1u << imagePixelData.BitsStored) - 1), 1, false));
                    }

                    CalculateNormalizedPixelPadding(imagePixelData);
                    imagePixelData.Dispose();
                    imagePixelData = null;

                    // Set only for MG images; other modalities keep no padding, and CreateMask
                    // will throw for them.
                    HasPixelPadding = true;
                }

                generalSeries.Dispose();
                generalSeries = null;
            }
        }

        /// <summary>
        /// Creates the mask.
        /// </summary>
        /// <param name="imageDisplayData">The image to create the mask from.</param>
        public unsafe void CreateMask(DisplayImage imageDisplayData)
        {
            if (imageDisplayData == null)
            {
                throw new ArgumentNullException("imageDisplayData");
            }

            if (!HasPixelPadding)
            {
                throw new InvalidOperationException("Can't create mask without pixel-padding values present.");
            }

            GeneralSeriesModuleIOD gsIod = new GeneralSeriesModuleIOD(_dicomFile.DataSet);

            if (gsIod.Modality == "MG")
            {
                ImagePixelModuleIOD ipIod = new ImagePixelModuleIOD(_dicomFile.DataSet);

                if (ipIod.PhotometricInterpretation == "MONOCHROME1" ||
                    ipIod.PhotometricInterpretation == "MONOCHROME2")
                {
                    int minValue = MinValue;
                    int maxValue = MaxValue;
                    BitStream mask = Mask;
                    // The mask is cleared on every call, so it reflects only the latest image.
                    mask.ClearAll();

                    int bytesPerPixel = (ipIod.BitsAllocated > 8) ? 2 : 1;
                    // The rectangle is checked before the unsafe reads below, which have no bounds
                    // checks of their own.
                    if (!IsRegionInsideImage(imageDisplayData, bytesPerPixel))
                    {
                        ipIod.Dispose();
                        gsIod.Dispose();
                        throw new ArgumentException("The data rectangle does not fit within the image data.", "imageDisplayData");
                    }

                    int x2 = imageDisplayData.DataRect.X + imageDisplayData.DataRect.Width;
                    int y2 = imageDisplayData.DataRect.Y + imageDisplayData.DataRect.Height;
                    int width = imageDisplayData.ImageSize.Width;

                    fixed (byte* data = imageDisplayData.ImageData)
                    {
                        byte* intPtr = data;

                        int bitsStored = ipIod.BitsStored;
                        // For signed data the offset shifts values up by half the stored range, so
                        // that they compare as unsigned against the padding bounds.
                        int offset = (ipIod.PixelRepresentation > 0) ? (1 << (bitsStored - 1)) : 0;
                        bool pixelIsUnsigned = (ipIod.PixelRepresentation == 0);

                        if (ipIod.BitsAllocated > 8)
                        {
                            // This is 12 bit or 16 bit data
                            short* HUData = (short*)(intPtr);
                            for (int y = imageDisplayData.DataRect.Y, m = 0; y < y2; ++y, ++m)
                            {
                                for (int x = imageDisplayData.DataRect.X, n = 0; x < x2; ++x, ++n)
                                {
                                    ushort value = 0;

                                    if (pixelIsUnsigned)
                                    {
                                        value = *(UInt16*)(HUData + ((y * width) + x));
                                    }
                                    else
                                    {
                                        // The signed value plus the offset is truncated to 16
                                        // bits.
                                        value = (UInt16)(HUData[(y * width) + x] + offset);
                                    }

                                    // Pixels outside the padding range are set in the mask, so the
                                    // mask marks non-padding pixels.
                                    if (value < minValue || value > maxValue)
                                    {
                                        mask.SetAbsolute(x, y, true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            for (int y = imageDisplayData.DataRect.Y, m = 0; y < y2; ++y, ++m)
                            {
                                for (int x = imageDisplayData.DataRect.X, n = 0; x < x2; ++x, ++n)
                                {
                                    // 8-bit values are cast back to a byte after the offset,
                                    // wrapping modulo 256.
                                    byte value = (byte)(intPtr[(y * width) + x] + offset);

                                    if (value < minValue || value > maxValue)
                                    {
                                        mask.SetAbsolute(x, y, true);
                                    }
                                }
                            }
                        }

                        CleanupMask();
                    }
                }

                ipIod.Dispose();
                ipIod = null;
            }

            gsIod.Dispose();
            gsIod = null;
        }

        /// <summary>
        /// Cleans up the mask.
        /// </summary>
        public void CleanupMask()
        {
        }

        /// <summary>
        /// Determines whether the data rectangle of the image lies within its pixel buffer.
        /// </summary>
        /// <param name="image">The image to check.</param>
        /// <param name="bytesPerPixel">The number of bytes per pixel.</param>
        /// <returns><c>true</c> if every pixel of the data rectangle is inside the buffer.</returns>
        private static bool IsRegionInsideImage(DisplayImage image, int bytesPerPixel)
        {
            var rect = image.DataRect;
            // An empty rectangle reads no pixels, so it is accepted.
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return true;
            }

            if (rect.X < 0 || rect.Y < 0)
            {
                return false;
            }

            long stride = image.ImageSize.Width;
            long right = (long)rect.X + rect.Width;
            long bottom = (long)rect.Y + rect.Height;
            if (right > stride)
            {
                return false;
            }

            byte[] data = image.ImageData;
            // The last pixel read is at row bottom-1, column right-1. With a stride of 100 and a
            // rectangle from (10,10) sized 20x20 at 2 bytes per pixel, the buffer needs
            // (29*100+30)*2 = 5860 bytes.
            return data != null && (((bottom - 1) * stride) + right) * bytesPerPixel <= data.Length;
        }

        /// <summary>
        /// Initializes the pixel padding.
        /// </summary>
        /// <param name="df">The image to extract pixel padding from.</param>
        private void InitializePixelPadding(DicomFile df)
        {
            GeneralEquipmentModuleIOD generalEquipmentIOD = new GeneralEquipmentModuleIOD(df.DataSet);
            if (generalEquipmentIOD.HasPixelPaddingValue)
            {
                GeneralImageModuleIOD generalImageIOD = new GeneralImageModuleIOD(df.DataSet);
                ImagePixelModuleIOD imagePixelIOD = new ImagePixelModuleIOD(df.DataSet);

                // Padding is disabled for lossy images, since lossy compression alters the padding
                // values.
                HasPixelPadding = !generalImageIOD.HasLossyImageCompression || !generalImageIOD.LossyImageCompression;
                MinValue = generalEquipmentIOD.PixelPaddingValue;

                if (imagePixelIOD.HasPixelPaddingRangeLimit)
                {
                    MaxValue = imagePixelIOD.PixelPaddingRangeLimit;
                }
                else
                {
                    // Without a range limit, padding is the single value itself.
                    MaxValue = MinValue;
                }

                CalculateNormalizedPixelPadding(imagePixelIOD);
                imagePixelIOD.Dispose();
                generalImageIOD.Dispose();
            }

            generalEquipmentIOD.Dispose();
        }

        /// <summary>
        /// Calculates the normalized pixel padding.
        /// </summary>
        /// <param name="imagePixelModule">The image pixel module.</param>
        private void CalculateNormalizedPixelPadding(ImagePixelModuleIOD imagePixelModule)
        {
            int minValue = MinValue;
            int maxValue = MaxValue;

            // For signed data, we need to adjust the "centerline."
            if (imagePixelModule.PixelRepresentation == 1)
            {
                // For signed data, values are taken as 16-bit signed and shifted by half of the
                // allocated range. For example, -32768 with 16 bits allocated becomes 0.
                int halfPixel = 1 << (imagePixelModule.BitsAllocated - 1);
                minValue = (short)MinValue + halfPixel;
                maxValue = (short)MaxValue + halfPixel;
            }

            // Normalised to the fraction of the full allocated range, e.g. 2048 with 16 bits gives
            // 0.03125.
            NormalizedMinValue = (float)(minValue / Math.Pow(2, imagePixelModule.BitsAllocated));
            NormalizedMaxValue = (float)(maxValue / Math.Pow(2, imagePixelModule.BitsAllocated));
            // The tolerance is half of one allocated step, e.g. 0.5/65536 for 16 bits.
            AllowedDiffVariance = (float)(0.5 / (1 << imagePixelModule.BitsAllocated));
        }

        /// <summary>
        /// Calculates the standard deviation.
        /// </summary>
        /// <param name="histogram">The histogram of the pixel data.</param>
        /// <param name="peakIntensity">The peak intensity in the largest bucket of the historgram.</param>
        /// <param name="maxIntensity">The maximum intensity in the data (not in the histogram).</param>
        /// <param name="numberOfStandardDeviations">The number of deviations to use as a buffer.</param>
        /// <param name="isMonochrome1">Is this a monochrome1 image.</param>
        /// <returns>The absolute number of the standard deviations.</returns>
        private uint CalculateStandardDeviation(
            uint[] histogram,
            uint peakIntensity,
            uint maxIntensity,
            uint numberOfStandardDeviations,
            bool isMonochrome1)
        {
            uint minIntensity = 0;
            uint maxVal = peakIntensity;
            if (isMonochrome1 == true)
            {
                minIntensity = peakIntensity;
                maxVal = maxIntensity;
            }

            long totalCount = 0;
            double variance = 0;

            // The band is from 0 to the peak for dark backgrounds, and from the peak to the
            // maximum for MONOCHROME1. The histogram must cover every index in that band.
            for (uint p = minIntensity; p <= maxVal; ++p)
            {
                if (histogram[p] != 0)
                {
                    // Each term is the count difference from the peak bin, not an intensity
                    // difference, so this measures spread of counts.
                    double stdVal = histogram[peakIntensity] - histogram[p];
                    variance += (stdVal * stdVal);
                    totalCount += histogram[p];
                }
            }

            // If every bin in the band is empty, totalCount is 0 and the division yields NaN
            // before the cast.
            uint standardDeviation = (uint)((Math.Sqrt(variance / totalCount)) * numberOfStandardDeviations);
            return standardDeviation;
        }
    }
}
