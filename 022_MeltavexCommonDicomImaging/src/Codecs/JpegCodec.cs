/*
 * Handles only the baseline JPEG syntax Jpeg_1. Decode copies the compressed frame into a RawImage
 * marked Lossy and has the library decompress it. It then relabels the result as 8-bit,
 * three-sample RGB, using the dimensions reported by the decompressed image, and wraps any failure
 * in ApplicationException. Encode first converts input that is not 24bpp RGB, then compresses it
 * and labels the output as 8-bit, three-sample YBR_FULL_422. Either direction returns null when a
 * library step or the format conversion returns null.
 */
using System;
using System.IO;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomImaging.Imaging;
using Meltavex.Libraries.Compression;

namespace Meltavex.Common.DicomImaging.Codecs
{
	public sealed class JpegCodec : ImageCodec
	{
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
			// Do not support anything other than the baseline JPEG transfer-syntax.
			if (tsn != WellKnownTSNs.Jpeg_1)
			{
				throw new DicomDataException(string.Format("Transfer-syntax not supported: {0}", tsn.ToString()), DicomDataExceptionErrorCodes.NotSupported);
			}
            
			RawImage rawImage = new RawImage();
			rawImage.CompressionMethod = ImageCompressionMethod.Lossy;
			rawImage.Height = (UInt32)pixelModule.Rows;
			rawImage.PixelDepth = (UInt32)(pixelModule.BitsStored * pixelModule.SamplesPerPixel);
			rawImage.SignedSamples = (pixelModule.PixelRepresentation == 0 ? false : true);
			rawImage.Width = (UInt32)pixelModule.Columns;
			// The copy reads Length bytes from the current position, relying on the rewind done by
			// the base Decode.
			Byte[] buffer = new Byte[pixelData.Length];
			pixelData.Read(buffer, 0, buffer.Length);
			rawImage.Buffer = buffer;
			PixelDataStream resultStream = null;
			// The compressor is chosen from the RawImage's compression method (Lossy); if the
			// factory returns null, nothing is decompressed and the method returns null.
			IImageCompressor imageCompressor = ImageCompressorFactory.CreateCompressor(rawImage.CompressionMethod, JPEG2000Version.Version1);
			if (null != imageCompressor)
			{
				RawImage uncompressedImage = null;
				// The try covers both decompression and the construction of the result info, so an
				// exception from either surfaces as ApplicationException with the original as its
				// inner exception.
				try
				{
					uncompressedImage = imageCompressor.Decompress(rawImage);
					if (null != uncompressedImage)
					{
						PixelDataInfo pdi = new PixelDataInfo(pixelModule, WellKnownTSNs.ExplicitVrLittleEndian);
						resultStream = new PixelDataStream(uncompressedImage.Buffer, pdi);
						//
						// HACK: We must hack our values here to match the ones we expect from the decompression
						resultStream.PixelDataInfo.BitsAllocated = 8;
						resultStream.PixelDataInfo.BitsStored = 8;
						resultStream.PixelDataInfo.HighBit = 7;
						resultStream.PixelDataInfo.SamplesPerPixel = 3;
						// Dimensions come from the decompressed image rather than the pixel
						// module, so the output describes what the library actually produced.
						resultStream.PixelDataInfo.Columns = uncompressedImage.Width;
						resultStream.PixelDataInfo.Rows = uncompressedImage.Height;
						resultStream.PixelDataInfo.PhotometricInterpretation = "RGB";
					}
				}
				catch (Exception exp)
				{
					throw new ApplicationException("An error occurred in the compression library.", exp);
				}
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
			// Do not support anything other than the baseline JPEG transfer-syntax.
			if (parameters.TransferSyntax != WellKnownTSNs.Jpeg_1)
			{
				throw new DicomDataException(string.Format("Transfer-syntax not supported: {0}", parameters.TransferSyntax.ToString()), DicomDataExceptionErrorCodes.NotSupported);
			}


			PixelDataStream resultStream = null;
			//
			// Ensure format is correct.
			if (pixelData.PixelDataInfo.PixelDataFormat != PixelDataFormat.Format24bppRgb)
			{
				pixelData = DicomPixelDataConverter.TransformPixelStream(pixelData, PixelDataFormat.Format24bppRgb);
			}
			if (null != pixelData)
			{
				RawImage rawImage = new RawImage();
				rawImage.Width = pixelData.PixelDataInfo.Columns;
				rawImage.Height = pixelData.PixelDataInfo.Rows;
				rawImage.PixelDepth = pixelData.PixelDataInfo.BitsStored * pixelData.PixelDataInfo.SamplesPerPixel;
				rawImage.SignedSamples = pixelData.PixelDataInfo.Signed;
				rawImage.ColorComponents = pixelData.PixelDataInfo.SamplesPerPixel;
				Byte[] buffer = new Byte[pixelData.Length];
				pixelData.Read(buffer, 0, buffer.Length);
				rawImage.Buffer = buffer;
				IImageCompressor imageCompressor = ImageCompressorFactory.CreateCompressor(ImageCompressionMethod.Lossy, JPEG2000Version.Version1);
				RawImage compressedImage = imageCompressor.Compress(rawImage);
				if (null != compressedImage)
				{
					// The clone still describes the RGB input, so the lines that follow overwrite
					// its photometric interpretation and sample layout to describe the compressed
					// frame.
					PixelDataInfo pdi = pixelData.PixelDataInfo.Clone();
					pdi.PixelDataFormat = PixelDataInfo.GetPixelDataFormatFromTsn(parameters.TransferSyntax);
					resultStream = new PixelDataStream(compressedImage.Buffer, pdi);
					resultStream.PixelDataInfo.PhotometricInterpretation = "YBR_FULL_422";
					resultStream.PixelDataInfo.BitsAllocated = 8;
					resultStream.PixelDataInfo.BitsStored = 8;
					resultStream.PixelDataInfo.SamplesPerPixel = 3;
					resultStream.PixelDataInfo.HighBit = 7;
				}
			}
			return resultStream;
		}
		#endregion Protected-Functions
	}
}
