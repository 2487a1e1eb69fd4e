/*
 * Maps monochrome pixel data through a look-up table made by an ILutGenerator for a given
 * NumericRange. Setting InputRange or LutGenerator clears both cached tables and rebuilds them
 * once a generator and a range are both present. The width of the 8-bit table then decides whether
 * output is grayscale, three-sample or four-sample. Apply rewinds the stream and picks a helper by
 * pixel format and sign, and CreateOutputStream builds a destination whose layout follows the
 * cached table's shape. Non-monochrome input, or a filter with no tables yet, comes back as the
 * same stream untouched.
 */
using System; using System.Collections.Generic; using System.Text; using System.Drawing;
using Meltavex.Common.DicomData; using Meltavex.Common.DicomImaging.Imaging.Analysis; using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Common.DicomImaging.Imaging.Filters {
	public partial class ApplyGrayscaleLutFilter : AbstractPixelDataFilter {
		/// <summary>
		/// Source of both tables; while it is null no table is built and Apply passes data through.
		/// </summary>
		private ILutGenerator lutGenerator;

		private NumericRange inputRange;

		/// <summary>
		/// Cached 8-bit table; its second dimension is the number of output channels and drives the
		/// output layout.
		/// </summary>
		private byte[,] lut8Bit;

		private ushort[,] lut16Bit;

		/// <summary>
		/// True until a table is built, then set only when the 8-bit table has fewer than 3
		/// channels.
		/// </summary>
		private bool isSingleChannelLut = true;

		/// <summary>
		/// Set when the 8-bit table has 4 or more channels; for example, a width of 4 selects the
		/// four-sample layout.
		/// </summary>
		private bool hasAlphaChannel;

		public NumericRange InputRange {
			get {
				return inputRange;
			}
			set {
				// Both caches are cleared first, so a table built for the old range never
				// survives, even when no generator is set yet.
				inputRange = value;
				lut8Bit = null;
				lut16Bit = null;
				if (lutGenerator != null) {
					lut8Bit = lutGenerator.Generate8BitLut(inputRange);
					lut16Bit = lutGenerator.Generate16BitLut(inputRange);
					// Channel flags are read only from the 8-bit table; the 16-bit table's shape
					// is not checked.
					isSingleChannelLut = lut8Bit.GetLength(1) < 3;
					hasAlphaChannel = lut8Bit.GetLength(1) >= 4;
				}
			}
		}

		public ILutGenerator LutGenerator {
			get {
				return lutGenerator;
			}
			set {
				lutGenerator = value;
				lut8Bit = null;
				lut16Bit = null;
				// Needs both a generator and a range, so setting the generator before InputRange
				// leaves the caches null until the range is set.
				if (lutGenerator != null && inputRange != null) {
					lut8Bit = lutGenerator.Generate8BitLut(inputRange);
					lut16Bit = lutGenerator.Generate16BitLut(inputRange);
					isSingleChannelLut = lut8Bit.GetLength(1) < 3;
					hasAlphaChannel = lut8Bit.GetLength(1) >= 4;
				}
			}
		}

		public override PixelDataStream Apply(PixelDataStream stream) {
			if (stream == null) {
				throw new ArgumentNullException("stream");
			}
			// Rewinds the input so helpers start reading at the first sample.
			stream.Position = 0L;
			PixelDataStream result = null;
			try {
				if (stream.PixelDataInfo.PhotometricInterpretation == "MONOCHROME1" || stream.PixelDataInfo.PhotometricInterpretation == "MONOCHROME2") {
					// Without both tables the switch is skipped, and the finally block returns the
					// input unchanged.
					if (lut8Bit != null && lut16Bit != null) {
						switch (stream.PixelDataInfo.PixelDataFormat) {
						case PixelDataFormat.Format8bppGrayScale:
							if (stream.PixelDataInfo.Signed) {
								result = Apply8BitSigned(stream);
								break;
							}
							result = Apply8BitUnsigned(stream);
							break;
						case PixelDataFormat.Format16bppGrayScale:
							if (stream.PixelDataInfo.Signed) {
								result = Apply16BitSigned(stream);
								break;
							}
							result = Apply16BitUnsigned(stream);
							break;
						// Float samples have no sign branch; one helper covers them.
						case PixelDataFormat.FormatGrayScaleFloat:
							result = ApplyToFloat(stream);
							break;
						default:
							throw new DicomDataException(string.Format("Unknown or unsupported PixelDataFormat: {0}.", stream.PixelDataInfo.PixelDataFormat.ToString()), DicomDataExceptionErrorCodes.UnsupportedParameterFeature);
						}
					}
				}
			} finally {
				// Falls back to the input on every path that produced no new stream; an exception
				// still propagates.
				if (result == null) {
					result = stream;
				}
			}
			return result;
		}

		private PixelDataStream CreateOutputStream(PixelDataStream sourceData) {
			PixelDataStream pixelDataStream = null;
			uint rows = sourceData.PixelDataInfo.Rows;
			uint columns = sourceData.PixelDataInfo.Columns;
			uint bitsAllocated = sourceData.PixelDataInfo.BitsAllocated;
			// Float input is written as 16-bit output, so it takes the 16-bit layouts below.
			if (sourceData.PixelDataInfo.PixelDataFormat == PixelDataFormat.FormatGrayScaleFloat) {
				bitsAllocated = 16u;
			}
			if (lut8Bit != null && lut16Bit != null) {
				if (isSingleChannelLut) {
					switch (bitsAllocated) {
					case 8u:
						pixelDataStream = new PixelDataStream(rows, columns, PixelDataFormat.Format8bppGrayScale);
						pixelDataStream.PixelDataInfo.BitsAllocated = 8u;
						pixelDataStream.PixelDataInfo.BitsStored = 8u;
						pixelDataStream.PixelDataInfo.HighBit = 7u;
						pixelDataStream.PixelDataInfo.SamplesPerPixel = 1u;
						pixelDataStream.PixelDataInfo.PhotometricInterpretation = "MONOCHROME2";
						pixelDataStream.PixelDataInfo.Signed = false;
						break;
					case 16u:
						pixelDataStream = new PixelDataStream(rows, columns, PixelDataFormat.Format16bppGrayScale);
						pixelDataStream.PixelDataInfo.BitsAllocated = 16u;
						pixelDataStream.PixelDataInfo.BitsStored = 16u;
						pixelDataStream.PixelDataInfo.HighBit = 15u;
						pixelDataStream.PixelDataInfo.SamplesPerPixel = 1u;
						pixelDataStream.PixelDataInfo.PhotometricInterpretation = "MONOCHROME2";
						pixelDataStream.PixelDataInfo.Signed = false;
						break;
					default:
						throw new DicomDataException(string.Format("Unsupported bit-depth: {0}.", bitsAllocated), DicomDataExceptionErrorCodes.UnsupportedParameterFeature);
					}
				} else if (hasAlphaChannel) {
					// Four-channel table: four samples per pixel, labelled ARGB.
					switch (bitsAllocated) {
					case 8u:
						pixelDataStream = new PixelDataStream(rows, columns, PixelDataFormat.Format24bppRgb);
						pixelDataStream.PixelDataInfo.BitsAllocated = 8u;
						pixelDataStream.PixelDataInfo.BitsStored = 8u;
						pixelDataStream.PixelDataInfo.HighBit = 7u;
						pixelDataStream.PixelDataInfo.SamplesPerPixel = 4u;
						pixelDataStream.PixelDataInfo.PhotometricInterpretation = "ARGB";
						pixelDataStream.PixelDataInfo.Signed = false;
						break;
					case 16u:
						pixelDataStream = new PixelDataStream(rows, columns, PixelDataFormat.Format48bppRgb);
						pixelDataStream.PixelDataInfo.BitsAllocated = 16u;
						pixelDataStream.PixelDataInfo.BitsStored = 16u;
						pixelDataStream.PixelDataInfo.HighBit = 15u;
						pixelDataStream.PixelDataInfo.SamplesPerPixel = 4u;
						pixelDataStream.PixelDataInfo.PhotometricInterpretation = "ARGB";
						pixelDataStream.PixelDataInfo.Signed = false;
						break;
					default:
						throw new DicomDataException(string.Format("Unsupported bit-depth: {0}.", bitsAllocated), DicomDataExceptionErrorCodes.UnsupportedParameterFeature);
					}
				} else {
					// Three-channel table: three samples per pixel, labelled RGB.
					switch (bitsAllocated) {
					case 8u:
						pixelDataStream = new PixelDataStream(rows, columns, PixelDataFormat.Format32bppArgb);
						pixelDataStream.PixelDataInfo.BitsAllocated = 8u;
						pixelDataStream.PixelDataInfo.BitsStored = 8u;
						pixelDataStream.PixelDataInfo.HighBit = 7u;
						pixelDataStream.PixelDataInfo.SamplesPerPixel = 3u;
						pixelDataStream.PixelDataInfo.PhotometricInterpretation = "RGB";
						pixelDataStream.PixelDataInfo.Signed = false;
						break;
					case 16u:
						pixelDataStream = new PixelDataStream(rows, columns, PixelDataFormat.Format64bppArgb);
						pixelDataStream.PixelDataInfo.BitsAllocated = 16u;
						pixelDataStream.PixelDataInfo.BitsStored = 16u;
						pixelDataStream.PixelDataInfo.HighBit = 15u;
						pixelDataStream.PixelDataInfo.SamplesPerPixel = 3u;
						pixelDataStream.PixelDataInfo.PhotometricInterpretation = "RGB";
						pixelDataStream.PixelDataInfo.Signed = false;
						break;
					default:
						throw new DicomDataException(string.Format("Unsupported bit-depth: {0}.", bitsAllocated), DicomDataExceptionErrorCodes.UnsupportedParameterFeature);
					}
				}
			}
			pixelDataStream.Position = 0L;
			// Sizes the buffer as rows × columns × bytes per pixel; for example, 512 × 512 at 2
			// bytes gives 524,288 bytes.
			pixelDataStream.SetLength(pixelDataStream.PixelDataInfo.Rows * pixelDataStream.PixelDataInfo.Columns * pixelDataStream.PixelDataInfo.BytesPerPixel);
			return pixelDataStream;
		}
	}
}
