/*
 * Decodes JPEG 2000 pixel data through the compression library into uncompressed pixel data
 * labelled Explicit VR Little Endian, and encodes uncompressed frames into JPEG 2000. Both
 * directions reject the two Part 2 multi-component syntaxes and describe the frame to the library
 * with a RawImage built from pixel-module or PixelDataInfo values. Both return null when the
 * library returns no image. When the requested compression ratio is above LosslessLimit, encoding
 * truncates the compressed stream and writes the achieved ratio back into the caller's parameters
 * object.
 */
using System;
using System.IO;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomImaging.Imaging;
using Meltavex.Libraries.Compression;

namespace Meltavex.Common.DicomImaging.Codecs
{ 
	public sealed class Jpeg2000Codec : ImageCodec
	{
		#region Constants

		/// <summary>
		/// Maximum 'Compression-Ratio' to produce lossless compression.
		/// </summary>
		public const byte LosslessLimit = 4;
		#endregion Constants
		#region Protected-Functions

		protected override PixelDataStream DecodePixelData(Stream pixelData, ImagePixelModuleIOD pixelModule, TransferSyntax tsn, PixelDataDecoderIOD parameters)
		{
			if (pixelData == null)
			{
				throw new ArgumentNullException("pixelData");
			}
			if (pixelModule == null)
			{
				throw new ArgumentNullException("pixelModule");
			}
			if (tsn == null)
			{
				throw new ArgumentNullException("tsn");
			}
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}
			//
			// Do not support the JPEG 2000 Part 2 transfer-syntaxes.
			if ((tsn == WellKnownTSNs.JPEG2000Part2MultiComponentImageCompression) ||
				(tsn == WellKnownTSNs.JPEG2000Part2MultiComponentImageCompressionLosslessOnly))
			{
				// Decode reports this with a DicomDataException, while EncodePixelData throws
				// NotSupportedException for the same syntaxes.
				throw new DicomDataException(string.Format("Transfer-syntax not supported: {0}", tsn.ToString()), DicomDataExceptionErrorCodes.NotSupported);
			}

			RawImage rawImage = new RawImage();
			rawImage.CompressionMethod = ImageCompressionMethod.JPEG2000;
			rawImage.Width = (UInt32)pixelModule.Columns;
			rawImage.Height = (UInt32)pixelModule.Rows;
			// Depth is bits per sample times samples per pixel; for example, 12 bits with 1 sample
			// gives 12, and 8 bits with 3 samples gives 24.
			rawImage.PixelDepth = (UInt32)(pixelModule.BitsStored * pixelModule.SamplesPerPixel);
			rawImage.SignedSamples = (pixelModule.PixelRepresentation == 0) ? false : true;
			rawImage.ColorComponents = (UInt32)pixelModule.SamplesPerPixel;
			// A PixelDataStream exposes its buffer directly; any other stream is copied by reading
			// Length bytes from its current position, which the base Decode has reset to 0.
			if (pixelData is PixelDataStream)
			{
				rawImage.Buffer = ((PixelDataStream)pixelData).GetBuffer();
			}
			else
			{
				rawImage.Buffer = new Byte[pixelData.Length];
				pixelData.Read(rawImage.Buffer, 0, rawImage.Buffer.Length);
			}
			IImageCompressor imageCompressor = ImageCompressorFactory.CreateCompressor(ImageCompressionMethod.JPEG2000, JPEG2000Version.Version1);
			RawImage uncompressedImage = imageCompressor.Decompress(rawImage);
			PixelDataStream resultStream = null;
			if (null != uncompressedImage)
			{
				// The result keeps the source module's attributes but is labelled Explicit VR
				// Little Endian, which marks the output as uncompressed.
				PixelDataInfo pdi = new PixelDataInfo(pixelModule, WellKnownTSNs.ExplicitVrLittleEndian);
				resultStream = new PixelDataStream(uncompressedImage.Buffer, pdi);
			}
			return resultStream;
		}

		protected override PixelDataStream EncodePixelData(PixelDataStream pixelData, PixelDataEncoderIOD parameters)
		{
			if (pixelData == null)
			{
				throw new ArgumentNullException("pixelData");
			}
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}
			//
			// Do not support the JPEG 2000 Part 2 transfer-syntaxes.
			if ((parameters.TransferSyntax == WellKnownTSNs.JPEG2000Part2MultiComponentImageCompression) ||
				(parameters.TransferSyntax == WellKnownTSNs.JPEG2000Part2MultiComponentImageCompressionLosslessOnly))
			{
				throw new NotSupportedException(string.Format("Transfer-syntax '{0}' is not supported.", parameters.TransferSyntax.ToString()));
			}

			PixelDataStream resultStream = null;
			RawImage rawImage = new RawImage();
			rawImage.CompressionMethod = ImageCompressionMethod.Uncompressed;
			rawImage.Width = pixelData.PixelDataInfo.Columns;
			rawImage.Height = pixelData.PixelDataInfo.Rows;
			rawImage.PixelDepth = pixelData.PixelDataInfo.BitsStored * pixelData.PixelDataInfo.SamplesPerPixel;
			rawImage.SignedSamples = pixelData.PixelDataInfo.Signed;
			rawImage.ColorComponents = pixelData.PixelDataInfo.SamplesPerPixel;
			rawImage.Buffer = new Byte[pixelData.Length];
			pixelData.Read(rawImage.Buffer, 0, rawImage.Buffer.Length);
			IImageCompressor imageCompressor = ImageCompressorFactory.CreateCompressor(ImageCompressionMethod.JPEG2000, JPEG2000Version.Version1);
			RawImage compressedImage = imageCompressor.Compress(rawImage);
			Byte[] compressedBuffer = null;
			if (null != compressedImage)
			{
				compressedBuffer = compressedImage.Buffer;
				if (parameters.CompressionRatio > Jpeg2000Codec.LosslessLimit)
				{
					// The target passed to Truncate is depth divided by ratio; for example, a
					// depth of 16 and a ratio of 8 give 2.0.
					RawImage losslessImage = imageCompressor.Truncate(compressedImage, (Single)(compressedImage.PixelDepth) / parameters.CompressionRatio);
					if (null != losslessImage)
					{
						compressedBuffer = losslessImage.Buffer;
						// The achieved ratio is uncompressed bytes over compressed bytes; for
						// example, 512×512×2 = 524288 bytes over a 65536-byte buffer gives 8.0. If
						// Truncate returns null, the untruncated buffer is kept and the ratio is
						// left unchanged.
						parameters.CompressionRatio = (Single)(compressedImage.Width * compressedImage.Height * compressedImage.BytesPerPixel) / (compressedBuffer.Length);
					}
				}
			}
			if (null != compressedBuffer)
			{
				// Cloning leaves the input stream's info untouched; only the format is changed, to
				// match the target transfer syntax.
				PixelDataInfo pdi = pixelData.PixelDataInfo.Clone();
				pdi.PixelDataFormat = PixelDataInfo.GetPixelDataFormatFromTsn(parameters.TransferSyntax);
				resultStream = new PixelDataStream(compressedBuffer, pdi);
			}
			return resultStream;
		}
		#endregion Protected-Functions
	}
}
