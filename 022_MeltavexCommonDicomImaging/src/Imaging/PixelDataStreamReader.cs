using System;
using System.Linq;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomImaging.Imaging
{
	/// <summary>Provides a reader for a PixelDataStream related to color depth.</summary>
	public class PixelDataStreamReader
	{
		private PixelDataStream _parentPixelDataStream;

		/// <summary>
		/// Offsets are added to this pointer as bytes, through a Byte* cast.
		/// </summary>
		private unsafe void* _sourceData;		// Pointer to the source data.
		private long _sourceDataSize;			// The size of the source data. (In Bytes!)
		/// <summary>
		/// Every read advances the position by exactly this many bytes, whatever the output format.
		/// </summary>
		private uint _sourceStridePerPixel;		// The amount of byte that have to be skipped to find the next pixel. (In byte count as this will have to used on a void-pointer!)
		private PixelDataFormat _sourceFormat;	// The format of the source data.

		/// <summary>
		/// This field is uint, whereas the size it is compared with is long.
		/// </summary>
		private uint _currentPosition;			// Current position in memory relative to source pointer in Bytes.

		#region Read Pixel for different source pixel data formats

		/// <summary>Reads the next pixel of 8bpp data from the source stream.</summary>
		/// <returns>The next pixel in the right color depth.</returns>
		public unsafe Byte ReadPixel8bpp()
		{
			// This initial 0 is the value returned for the DICOM raw formats, which leave it
			// untouched.
			Byte outputValue = 0;

			// Only the start offset is checked against the byte size. Once the end is reached
			// every further call throws and the position no longer moves.
			if (_currentPosition >= _sourceDataSize)
			{
				throw new InvalidOperationException("End of stream reached.");
			}

			// Get pointer to the current position in the source data.
			void* memoryPos = (void*)((Byte*)_sourceData + _currentPosition);

			switch (_sourceFormat)
			{
			// The DICOM raw formats fill in nothing, so the default of 0 is returned, yet the
			// position still advances by one stride.
			case PixelDataFormat.FormatDicomBigEndian:
			case PixelDataFormat.FormatDicomLittleEndian:
				{
					break;
				}
			case PixelDataFormat.Format8bppGrayScale:
				{
					outputValue = *(Byte*)memoryPos;
					break;
				}
			case PixelDataFormat.Format16bppGrayScale:
				{
					// Only the high byte of the 16-bit sample is kept, so the range is scaled
					// rather than clipped. For example, 0x1234 gives 0x12 and 65535 gives 255.
					outputValue = (Byte)(*(UInt16*)memoryPos >> 8);
					break;
				}
			case PixelDataFormat.Format24bppBgr:
			case PixelDataFormat.Format32bppAbgr:
				{
					// BGR layouts store blue first, so byte 2 is passed as red and byte 0 as blue.
					// This keeps the luminance weights on the right channels. In the 32-bit
					// variant the fourth byte is ignored here.
					outputValue = (Byte)ConvertRgbToGrayscale(((Byte*)memoryPos)[2], ((Byte*)memoryPos)[1], *(Byte*)memoryPos);
					break;
				}
			case PixelDataFormat.Format24bppRgb:
			case PixelDataFormat.Format32bppArgb:
				{
					// RGB layouts already match the argument order of the converter. Alpha in byte
					// 3 is not used for grayscale.
					outputValue = (Byte)ConvertRgbToGrayscale(((Byte*)memoryPos)[0], ((Byte*)memoryPos)[1], ((Byte*)memoryPos)[2]);
					break;
				}
			case PixelDataFormat.Format48bppRgb:
			case PixelDataFormat.Format64bppArgb:
				{
					// The 16-bit overload computes the luminance at full precision, and only the
					// final result is reduced to its high byte. For example, a luminance of 40000
					// (0x9C40) gives 0x9C, which is 156.
					outputValue = (Byte)(ConvertRgbToGrayscale(*(UInt16*)memoryPos, ((UInt16*)memoryPos)[1], ((UInt16*)memoryPos)[2]) >> 8);
					break;
				}
			case PixelDataFormat.Format48bppBgr:
			case PixelDataFormat.Format64bppAbgr:
				{
					// For 48/64-bit BGR, word 2 holds red and word 0 holds blue, so they are
					// passed swapped.
					outputValue = (Byte)(ConvertRgbToGrayscale(((UInt16*)memoryPos)[2], ((UInt16*)memoryPos)[1], *(UInt16*)memoryPos) >> 8);
					break;
				}
			default:
				{
					// The exception is thrown before the position is advanced, so the reader stays
					// on the same pixel.
					throw new DicomDataException(string.Format("Unsupported source PixelDataFormat: {0}.", _sourceFormat.ToString()), DicomDataExceptionErrorCodes.FeatureNotImplementedYet);
				}
			}

			// Increase the source position by one pixel.
			_currentPosition += _sourceStridePerPixel;

			// Return the converted value.
			return outputValue;
		}

		/// <summary>Reads the next pixel of 16bpp unsigned data from the source stream.</summary>
		/// <returns>The next pixel in the right color depth.</returns>
		public unsafe UInt16 ReadPixel16bpp()
		{
			UInt16 outputValue = 0;

			if (_currentPosition >= _sourceDataSize)
			{
				throw new InvalidOperationException("End of stream reached.");
			}

			// Get pointer to the current position in the source data.
			void* memoryPos = (void*)((Byte*)_sourceData + _currentPosition);

			switch (_sourceFormat)
			{
			case PixelDataFormat.FormatDicomBigEndian:
			case PixelDataFormat.FormatDicomLittleEndian:
				{
					break;
				}
			case PixelDataFormat.Format8bppGrayScale:
				{
					// The 8-bit value is widened without scaling, so 255 stays 255 and does not
					// become 65535.
					outputValue = (UInt16)(*(Byte*)memoryPos);
					break;
				}
			case PixelDataFormat.Format16bppGrayScale:
				{
					outputValue = *(UInt16*)memoryPos;
					break;
				}
			case PixelDataFormat.Format24bppBgr:
			case PixelDataFormat.Format32bppAbgr:
				{
					// The byte overload of the converter is chosen here, so the result stays in
					// 0..255 even though the output is 16 bits wide.
					outputValue = (UInt16)ConvertRgbToGrayscale(((Byte*)memoryPos)[2], ((Byte*)memoryPos)[1], *(Byte*)memoryPos);
					break;
				}
			case PixelDataFormat.Format24bppRgb:
			case PixelDataFormat.Format32bppArgb:
				{
					outputValue = (UInt16)ConvertRgbToGrayscale(((Byte*)memoryPos)[0], ((Byte*)memoryPos)[1], ((Byte*)memoryPos)[2]);
					break;
				}
			case PixelDataFormat.Format48bppRgb:
			case PixelDataFormat.Format64bppArgb:
				{
					// The UInt16 overload returns the full 16-bit luminance, so no shift or cast
					// is needed.
					outputValue = ConvertRgbToGrayscale(*(UInt16*)memoryPos, ((UInt16*)memoryPos)[1], ((UInt16*)memoryPos)[2]);
					break;
				}
			case PixelDataFormat.Format48bppBgr:
			case PixelDataFormat.Format64bppAbgr:
				{
					outputValue = ConvertRgbToGrayscale(((UInt16*)memoryPos)[2], ((UInt16*)memoryPos)[1], *(UInt16*)memoryPos);
					break;
				}
			default:
				{
					throw new DicomDataException(string.Format("Unsupported source PixelDataFormat: {0}.", _sourceFormat.ToString()), DicomDataExceptionErrorCodes.FeatureNotImplementedYet);
				}
			}

			// Increase the source position by one pixel.
			_currentPosition += _sourceStridePerPixel;

			// Return the converted value.
			return outputValue;
		}

		/// <summary>Reads the next pixel of 16bpp signed data from the source stream.</summary>
		/// <returns>The next pixel in the right color depth.</returns>
		public unsafe Int16 ReadPixel16bppSigned()
		{
			Int16 outputValue = 0;

			if (_currentPosition >= _sourceDataSize)
			{
				throw new InvalidOperationException("End of stream reached.");
			}

			// Get pointer to the current position in the source data.
			void* memoryPos = (void*)((Byte*)_sourceData + _currentPosition);

			switch (_sourceFormat)
			{
			case PixelDataFormat.FormatDicomBigEndian:
			case PixelDataFormat.FormatDicomLittleEndian:
				{
					break;
				}
			case PixelDataFormat.Format8bppGrayScale:
				{
					// The unsigned byte widens into Int16 as 0..255, so it never turns negative.
					outputValue = *(Byte*)memoryPos;
					break;
				}
			case PixelDataFormat.Format16bppGrayScale:
				{
					// The two bytes are reinterpreted as signed, so a stored 0xFFFF reads as -1.
					outputValue = *(Int16*)memoryPos;
					break;
				}
			case PixelDataFormat.Format24bppBgr:
			case PixelDataFormat.Format32bppAbgr:
				{
					outputValue = (Int16)ConvertRgbToGrayscale(((Byte*)memoryPos)[2], ((Byte*)memoryPos)[1], *(Byte*)memoryPos);
					break;
				}
			case PixelDataFormat.Format24bppRgb:
			case PixelDataFormat.Format32bppArgb:
				{
					outputValue = (Int16)ConvertRgbToGrayscale(((Byte*)memoryPos)[0], ((Byte*)memoryPos)[1], ((Byte*)memoryPos)[2]);
					break;
				}
			case PixelDataFormat.Format48bppRgb:
			case PixelDataFormat.Format64bppArgb:
				{
					// The unsigned 16-bit luminance is cast to Int16 without checking, so results
					// above 32767 wrap negative. For example, 40000 becomes -25536.
					outputValue = (Int16)ConvertRgbToGrayscale(*(UInt16*)memoryPos, ((UInt16*)memoryPos)[1], ((UInt16*)memoryPos)[2]);
					break;
				}
			case PixelDataFormat.Format48bppBgr:
			case PixelDataFormat.Format64bppAbgr:
				{
					outputValue = (Int16)ConvertRgbToGrayscale(((UInt16*)memoryPos)[2], ((UInt16*)memoryPos)[1], *(UInt16*)memoryPos);
					break;
				}
			default:
				{
					throw new DicomDataException(string.Format("Unsupported source PixelDataFormat: {0}.", _sourceFormat.ToString()), DicomDataExceptionErrorCodes.FeatureNotImplementedYet);
				}
			}

			// Increase the source position by one pixel.
			_currentPosition += _sourceStridePerPixel;

			// Return the converted value.
			return outputValue;
		}

		/// <summary>Reads the next pixel of 24bpp data (3 bytes for RGB values) from the source stream.</summary>
		/// <returns>The next pixel in the right color depth.</returns>
		public unsafe Byte[] ReadPixel24bppRgb()
		{
			// The array length comes from the sample count of the target format. The cases below
			// fill indexes 0 to 2 in R, G, B order.
			Byte[] outputValue = new Byte[PixelDataInfo.GetSamplesPerPixelFromPixelDataFormat(PixelDataFormat.Format24bppRgb)];

			if (_currentPosition >= _sourceDataSize)
			{
				throw new InvalidOperationException("End of stream reached.");
			}

			// Get pointer to the current position in the source data.
			void* memoryPos = (void*)((Byte*)_sourceData + _currentPosition);

			switch (_sourceFormat)
			{
			case PixelDataFormat.FormatDicomBigEndian:
			case PixelDataFormat.FormatDicomLittleEndian:
				{
					break;
				}
			case PixelDataFormat.Format8bppGrayScale:
				{
					// Grayscale is copied to all three channels, so the pixel shows as neutral
					// gray.
					outputValue[0] = outputValue[1] = outputValue[2] = *(Byte*)memoryPos;
					break;
				}
			case PixelDataFormat.Format16bppGrayScale:
				{
					outputValue[0] = outputValue[1] = outputValue[2] = (Byte)(*(UInt16*)memoryPos >> 8);
					break;
				}
			case PixelDataFormat.Format24bppBgr:
			case PixelDataFormat.Format32bppAbgr:
				{
					// The BGR source is written out reversed, so red lands at index 0. The alpha
					// byte of Abgr is dropped.
					outputValue[0] = ((Byte*)memoryPos)[2];
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = *(Byte*)memoryPos;
					break;
				}
			case PixelDataFormat.Format24bppRgb:
			case PixelDataFormat.Format32bppArgb:
				{
					outputValue[0] = ((Byte*)memoryPos)[0];
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = ((Byte*)memoryPos)[2];
					break;
				}
			case PixelDataFormat.Format48bppRgb:
			case PixelDataFormat.Format64bppArgb:
				{
					// Each 16-bit channel keeps only its high byte. For example, 0xABCD gives
					// 0xAB.
					outputValue[0] = (Byte)(*(UInt16*)memoryPos >> 8);
					outputValue[1] = (Byte)(((UInt16*)memoryPos)[1] >> 8);
					outputValue[2] = (Byte)(((UInt16*)memoryPos)[2] >> 8);
					break;
				}
			case PixelDataFormat.Format48bppBgr:
			case PixelDataFormat.Format64bppAbgr:
				{
					outputValue[0] = (Byte)(((UInt16*)memoryPos)[2] >> 8);
					outputValue[1] = (Byte)(((UInt16*)memoryPos)[1] >> 8);
					outputValue[2] = (Byte)(*(UInt16*)memoryPos >> 8);
					break;
				}
			default:
				{
					throw new DicomDataException(string.Format("Unsupported source PixelDataFormat: {0}.", _sourceFormat.ToString()), DicomDataExceptionErrorCodes.FeatureNotImplementedYet);
				}
			}

			// Increase the source position by one pixel.
			_currentPosition += _sourceStridePerPixel;

			// Return the converted value.
			return outputValue;
		}

		/// <summary>Reads the next pixel of 24bpp data (3 bytes for BGR values) from the source stream.</summary>
		/// <returns>The next pixel in the right color depth.</returns>
		public unsafe Byte[] ReadPixel24bppBgr()
		{
			// In this method index 0 holds blue, so the BGR sources are copied straight and the
			// RGB sources are reversed.
			Byte[] outputValue = new Byte[PixelDataInfo.GetSamplesPerPixelFromPixelDataFormat(PixelDataFormat.Format24bppBgr)];

			if (_currentPosition >= _sourceDataSize)
			{
				throw new InvalidOperationException("End of stream reached.");
			}

			// Get pointer to the current position in the source data.
			void* memoryPos = (void*)((Byte*)_sourceData + _currentPosition);

			switch (_sourceFormat)
			{
			case PixelDataFormat.FormatDicomBigEndian:
			case PixelDataFormat.FormatDicomLittleEndian:
				{
					break;
				}
			case PixelDataFormat.Format8bppGrayScale:
				{
					outputValue[0] = outputValue[1] = outputValue[2] = *(Byte*)memoryPos;
					break;
				}
			case PixelDataFormat.Format16bppGrayScale:
				{
					outputValue[0] = outputValue[1] = outputValue[2] = (Byte)(*(UInt16*)memoryPos >> 8);
					break;
				}
			case PixelDataFormat.Format24bppBgr:
			case PixelDataFormat.Format32bppAbgr:
				{
					outputValue[0] = *(Byte*)memoryPos;
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = ((Byte*)memoryPos)[2];
					break;
				}
			case PixelDataFormat.Format24bppRgb:
			case PixelDataFormat.Format32bppArgb:
				{
					outputValue[0] = ((Byte*)memoryPos)[2];
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = *(Byte*)memoryPos;
					break;
				}
			case PixelDataFormat.Format48bppRgb:
			case PixelDataFormat.Format64bppArgb:
				{
					outputValue[0] = (Byte)(((UInt16*)memoryPos)[2] >> 8);
					outputValue[1] = (Byte)(((UInt16*)memoryPos)[1] >> 8);
					outputValue[2] = (Byte)(*(UInt16*)memoryPos >> 8);
					break;
				}
			case PixelDataFormat.Format48bppBgr:
			case PixelDataFormat.Format64bppAbgr:
				{
					outputValue[0] = (Byte)(*(UInt16*)memoryPos >> 8);
					outputValue[1] = (Byte)(((UInt16*)memoryPos)[1] >> 8);
					outputValue[2] = (Byte)(((UInt16*)memoryPos)[2] >> 8);
					break;
				}
			default:
				{
					throw new DicomDataException(string.Format("Unsupported source PixelDataFormat: {0}.", _sourceFormat.ToString()), DicomDataExceptionErrorCodes.FeatureNotImplementedYet);
				}
			}

			// Increase the source position by one pixel.
			_currentPosition += _sourceStridePerPixel;

			// Return the converted value.
			return outputValue;
		}

		/// <summary>Reads the next pixel of 32bpp data (4 bytes for ARGB values) from the source stream.</summary>
		/// <returns>The next pixel in the right color depth.</returns>
		public unsafe Byte[] ReadPixel32bppArgb()
		{
			// This alpha is used only for sources that have no alpha channel. Sources with alpha
			// copy their own value instead.
			Byte alpha = 0xFF;						// Alpha value (always 255)
			Byte[] outputValue = new Byte[PixelDataInfo.GetSamplesPerPixelFromPixelDataFormat(PixelDataFormat.Format32bppArgb)];

			if (_currentPosition >= _sourceDataSize)
			{
				throw new InvalidOperationException("End of stream reached.");
			}

			// Get pointer to the current position in the source data.
			void* memoryPos = (void*)((Byte*)_sourceData + _currentPosition);

			switch (_sourceFormat)
			{
			case PixelDataFormat.FormatDicomBigEndian:
			case PixelDataFormat.FormatDicomLittleEndian:
				{
					break;
				}
			case PixelDataFormat.Format8bppGrayScale:
				{
					outputValue[0] = outputValue[1] = outputValue[2] = *(Byte*)memoryPos;
					// Index 3 holds alpha, following the three color channels.
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format16bppGrayScale:
				{
					outputValue[0] = outputValue[1] = outputValue[2] = (Byte)(*(UInt16*)memoryPos >> 8);
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format24bppBgr:
				{
					outputValue[0] = ((Byte*)memoryPos)[2];
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = *(Byte*)memoryPos;
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format32bppAbgr:
				{
					outputValue[0] = ((Byte*)memoryPos)[2];
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = *(Byte*)memoryPos;
					// In 32bpp Abgr the alpha byte sits at offset 3, after the three color bytes,
					// just as it does in Argb.
					outputValue[3] = ((Byte*)memoryPos)[3];
					break;
				}
			case PixelDataFormat.Format24bppRgb:
				{
					outputValue[0] = ((Byte*)memoryPos)[0];
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = ((Byte*)memoryPos)[2];
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format32bppArgb:
				{
					outputValue[0] = ((Byte*)memoryPos)[0];
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = ((Byte*)memoryPos)[2];
					outputValue[3] = ((Byte*)memoryPos)[3];
					break;
				}
			case PixelDataFormat.Format48bppRgb:
				{
					outputValue[0] = (Byte)(*(UInt16*)memoryPos >> 8);
					outputValue[1] = (Byte)(((UInt16*)memoryPos)[1] >> 8);
					outputValue[2] = (Byte)(((UInt16*)memoryPos)[2] >> 8);
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format64bppArgb:
				{
					outputValue[0] = (Byte)(*(UInt16*)memoryPos >> 8);
					outputValue[1] = (Byte)(((UInt16*)memoryPos)[1] >> 8);
					outputValue[2] = (Byte)(((UInt16*)memoryPos)[2] >> 8);
					// The 16-bit alpha is reduced to its high byte like the color channels.
					outputValue[3] = (Byte)(((UInt16*)memoryPos)[3] >> 8);
					break;
				}
			case PixelDataFormat.Format48bppBgr:
				{
					outputValue[0] = (Byte)(((UInt16*)memoryPos)[2] >> 8);
					outputValue[1] = (Byte)(((UInt16*)memoryPos)[1] >> 8);
					outputValue[2] = (Byte)(*(UInt16*)memoryPos >> 8);
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format64bppAbgr:
				{
					outputValue[0] = (Byte)(((UInt16*)memoryPos)[2] >> 8);
					outputValue[1] = (Byte)(((UInt16*)memoryPos)[1] >> 8);
					outputValue[2] = (Byte)(*(UInt16*)memoryPos >> 8);
					outputValue[3] = (Byte)(((UInt16*)memoryPos)[3] >> 8);
					break;
				}
			default:
				{
					throw new DicomDataException(string.Format("Unsupported source PixelDataFormat: {0}.", _sourceFormat.ToString()), DicomDataExceptionErrorCodes.FeatureNotImplementedYet);
				}
			}

			// Increase the source position by one pixel.
			_currentPosition += _sourceStridePerPixel;

			// Return the converted value.
			return outputValue;
		}

		/// <summary>Reads the next pixel of 32bpp data (4 bytes for RGBA values) from the source stream.</summary>
		/// <returns>The next pixel in the right color depth.</returns>
		public unsafe Byte[] ReadPixel32bppAbgr()
		{
			// In this method indexes 0 to 2 hold B, G, R and index 3 holds alpha.
			Byte alpha = 0xFF;						// Alpha value (always 255)
			Byte[] outputValue = new Byte[PixelDataInfo.GetSamplesPerPixelFromPixelDataFormat(PixelDataFormat.Format32bppAbgr)];

			if (_currentPosition >= _sourceDataSize)
			{
				throw new InvalidOperationException("End of stream reached.");
			}

			// Get pointer to the current position in the source data.
			void* memoryPos = (void*)((Byte*)_sourceData + _currentPosition);

			switch (_sourceFormat)
			{
			case PixelDataFormat.FormatDicomBigEndian:
			case PixelDataFormat.FormatDicomLittleEndian:
				{
					break;
				}
			case PixelDataFormat.Format8bppGrayScale:
				{
					outputValue[0] = outputValue[1] = outputValue[2] = *(Byte*)memoryPos;
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format16bppGrayScale:
				{
					outputValue[0] = outputValue[1] = outputValue[2] = (Byte)(*(UInt16*)memoryPos >> 8);
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format24bppBgr:
				{
					outputValue[0] = *(Byte*)memoryPos;
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = ((Byte*)memoryPos)[2];
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format32bppAbgr:
				{
					outputValue[0] = *(Byte*)memoryPos;
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = ((Byte*)memoryPos)[2];
					outputValue[3] = ((Byte*)memoryPos)[3];
					break;
				}
			case PixelDataFormat.Format24bppRgb:
				{
					// The RGB source is reversed, so blue from byte 2 lands at index 0.
					outputValue[0] = ((Byte*)memoryPos)[2];
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = *(Byte*)memoryPos;
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format32bppArgb:
				{
					outputValue[0] = ((Byte*)memoryPos)[2];
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = *(Byte*)memoryPos;
					outputValue[3] = ((Byte*)memoryPos)[3];
					break;
				}
			case PixelDataFormat.Format48bppRgb:
				{
					outputValue[0] = (Byte)(((UInt16*)memoryPos)[2] >> 8);
					outputValue[1] = (Byte)(((UInt16*)memoryPos)[1] >> 8);
					outputValue[2] = (Byte)(*(UInt16*)memoryPos >> 8);
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format64bppArgb:
				{
					outputValue[0] = (Byte)(((UInt16*)memoryPos)[2] >> 8);
					outputValue[1] = (Byte)(((UInt16*)memoryPos)[1] >> 8);
					outputValue[2] = (Byte)(*(UInt16*)memoryPos >> 8);
					outputValue[3] = (Byte)(((UInt16*)memoryPos)[3] >> 8);
					break;
				}
			case PixelDataFormat.Format48bppBgr:
				{
					outputValue[0] = (Byte)(*(UInt16*)memoryPos >> 8);
					outputValue[1] = (Byte)(((UInt16*)memoryPos)[1] >> 8);
					outputValue[2] = (Byte)(((UInt16*)memoryPos)[2] >> 8);
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format64bppAbgr:
				{
					outputValue[0] = (Byte)(*(UInt16*)memoryPos >> 8);
					outputValue[1] = (Byte)(((UInt16*)memoryPos)[1] >> 8);
					outputValue[2] = (Byte)(((UInt16*)memoryPos)[2] >> 8);
					outputValue[3] = (Byte)(((UInt16*)memoryPos)[3] >> 8);
					break;
				}
			default:
				{
					throw new DicomDataException(string.Format("Unsupported source PixelDataFormat: {0}.", _sourceFormat.ToString()), DicomDataExceptionErrorCodes.FeatureNotImplementedYet);
				}
			}

			// Increase the source position by one pixel.
			_currentPosition += _sourceStridePerPixel;

			// Return the converted value.
			return outputValue;
		}

		/// <summary>Reads the next pixel of 48bpp data (6 bytes / 3 UInt16 for RGB values) from the source stream.</summary>
		/// <returns>The next pixel in the right color depth.</returns>
		public unsafe UInt16[] ReadPixel48bppRgb()
		{
			// The 16-bit output keeps 8-bit sources unscaled in 0..255, while 16-bit sources are
			// copied at full range.
			UInt16[] outputValue = new UInt16[PixelDataInfo.GetSamplesPerPixelFromPixelDataFormat(PixelDataFormat.Format48bppRgb)];

			if (_currentPosition >= _sourceDataSize)
			{
				throw new InvalidOperationException("End of stream reached.");
			}

			// Get pointer to the current position in the source data.
			void* memoryPos = (void*)((Byte*)_sourceData + _currentPosition);

			switch (_sourceFormat)
			{
			case PixelDataFormat.FormatDicomBigEndian:
			case PixelDataFormat.FormatDicomLittleEndian:
				{
					break;
				}
			case PixelDataFormat.Format8bppGrayScale:
				{
					// The 8-bit gray value is widened without scaling into all three channels.
					outputValue[0] = outputValue[1] = outputValue[2] = *(Byte*)memoryPos;
					break;
				}
			case PixelDataFormat.Format16bppGrayScale:
				{
					outputValue[0] = outputValue[1] = outputValue[2] = *(UInt16*)memoryPos;
					break;
				}
			case PixelDataFormat.Format24bppBgr:
			case PixelDataFormat.Format32bppAbgr:
				{
					// The BGR source is reversed into R, G, B order, and each byte is widened
					// unscaled.
					outputValue[0] = ((Byte*)memoryPos)[2];
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = *(Byte*)memoryPos;
					break;
				}
			case PixelDataFormat.Format24bppRgb:
			case PixelDataFormat.Format32bppArgb:
				{
					outputValue[0] = *(Byte*)memoryPos;
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = ((Byte*)memoryPos)[2];
					break;
				}
			case PixelDataFormat.Format48bppBgr:
			case PixelDataFormat.Format64bppAbgr:
				{
					outputValue[0] = ((UInt16*)memoryPos)[2];
					outputValue[1] = ((UInt16*)memoryPos)[1];
					outputValue[2] = *(UInt16*)memoryPos;
					break;
				}
			case PixelDataFormat.Format48bppRgb:
			case PixelDataFormat.Format64bppArgb:
				{
					// These are direct copies, and any fourth word holding alpha is not read.
					outputValue[0] = *(UInt16*)memoryPos;
					outputValue[1] = ((UInt16*)memoryPos)[1];
					outputValue[2] = ((UInt16*)memoryPos)[2];
					break;
				}
			default:
				{
					throw new DicomDataException(string.Format("Unsupported source PixelDataFormat: {0}.", _sourceFormat.ToString()), DicomDataExceptionErrorCodes.FeatureNotImplementedYet);
				}
			}

			// Increase the source position by one pixel.
			_currentPosition += _sourceStridePerPixel;

			// Return the converted value.
			return outputValue;
		}

		/// <summary>Reads the next pixel of 48bpp data (6 bytes / 3 UInt16 for BGR values) from the source stream.</summary>
		/// <returns>The next pixel in the right color depth.</returns>
		public unsafe UInt16[] ReadPixel48bppBgr()
		{
			// Index 0 holds blue, so the BGR sources are copied straight and the RGB sources are
			// reversed.
			UInt16[] outputValue = new UInt16[PixelDataInfo.GetSamplesPerPixelFromPixelDataFormat(PixelDataFormat.Format48bppBgr)];

			if (_currentPosition >= _sourceDataSize)
			{
				throw new InvalidOperationException("End of stream reached.");
			}

			// Get pointer to the current position in the source data.
			void* memoryPos = (void*)((Byte*)_sourceData + _currentPosition);

			switch (_sourceFormat)
			{
			case PixelDataFormat.FormatDicomBigEndian:
			case PixelDataFormat.FormatDicomLittleEndian:
				{
					break;
				}
			case PixelDataFormat.Format8bppGrayScale:
				{
					outputValue[0] = outputValue[1] = outputValue[2] = *(Byte*)memoryPos;
					break;
				}
			case PixelDataFormat.Format16bppGrayScale:
				{
					outputValue[0] = outputValue[1] = outputValue[2] = *(UInt16*)memoryPos;
					break;
				}
			case PixelDataFormat.Format24bppBgr:
			case PixelDataFormat.Format32bppAbgr:
				{
					outputValue[0] = *(Byte*)memoryPos;
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = ((Byte*)memoryPos)[2];
					break;
				}
			case PixelDataFormat.Format24bppRgb:
			case PixelDataFormat.Format32bppArgb:
				{
					outputValue[0] = ((Byte*)memoryPos)[2];
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = *(Byte*)memoryPos;
					break;
				}
			case PixelDataFormat.Format48bppBgr:
			case PixelDataFormat.Format64bppAbgr:
				{
					outputValue[0] = *(UInt16*)memoryPos;
					outputValue[1] = ((UInt16*)memoryPos)[1];
					outputValue[2] = ((UInt16*)memoryPos)[2];
					break;
				}
			case PixelDataFormat.Format48bppRgb:
			case PixelDataFormat.Format64bppArgb:
				{
					outputValue[0] = ((UInt16*)memoryPos)[2];
					outputValue[1] = ((UInt16*)memoryPos)[1];
					outputValue[2] = *(UInt16*)memoryPos;
					break;
				}
			default:
				{
					throw new DicomDataException(string.Format("Unsupported source PixelDataFormat: {0}.", _sourceFormat.ToString()), DicomDataExceptionErrorCodes.FeatureNotImplementedYet);
				}
			}

			// Increase the source position by one pixel.
			_currentPosition += _sourceStridePerPixel;

			// Return the converted value.
			return outputValue;
		}

		/// <summary>Reads the next pixel of 64bpp data (8 bytes / 4 UInt16 for ARGB values) from the source stream.</summary>
		/// <returns>The next pixel in the right color depth.</returns>
		public unsafe UInt16[] ReadPixel64bppArgb()
		{
			// The fixed alpha 0x1FFF (8191) is used only for sources without alpha. Alpha bytes
			// from 8-bit sources are copied unscaled in 0..255, and 16-bit alpha is copied as
			// stored.
			UInt16 alpha = 0x1FFF;					// Alpha value (always 8191)
			UInt16[] outputValue = new UInt16[PixelDataInfo.GetSamplesPerPixelFromPixelDataFormat(PixelDataFormat.Format64bppArgb)];

			if (_currentPosition >= _sourceDataSize)
			{
				throw new InvalidOperationException("End of stream reached.");
			}

			// Get pointer to the current position in the source data.
			void* memoryPos = (void*)((Byte*)_sourceData + _currentPosition);

			switch (_sourceFormat)
			{
			case PixelDataFormat.FormatDicomBigEndian:
			case PixelDataFormat.FormatDicomLittleEndian:
				{
					break;
				}
			case PixelDataFormat.Format8bppGrayScale:
				{
					// The 8-bit sample is widened without scaling, so the channels stay within
					// 0..255.
					outputValue[0] = outputValue[1] = outputValue[2] = *(Byte*)memoryPos;
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format16bppGrayScale:
				{
					outputValue[0] = outputValue[1] = outputValue[2] = (UInt16)(*(UInt16*)memoryPos);
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format24bppBgr:
				{
					outputValue[0] = ((Byte*)memoryPos)[2];
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = *(Byte*)memoryPos;
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format32bppAbgr:
				{
					outputValue[0] = ((Byte*)memoryPos)[2];
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = *(Byte*)memoryPos;
					// The 8-bit alpha is copied as is, not scaled to 16 bits.
					outputValue[3] = ((Byte*)memoryPos)[3];
					break;
				}
			case PixelDataFormat.Format24bppRgb:
				{
					outputValue[0] = *(Byte*)memoryPos;
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = ((Byte*)memoryPos)[2];
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format32bppArgb:
				{
					outputValue[0] = *(Byte*)memoryPos;
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = ((Byte*)memoryPos)[2];
					outputValue[3] = ((Byte*)memoryPos)[3];
					break;
				}
			case PixelDataFormat.Format48bppBgr:
				{
					outputValue[0] = ((UInt16*)memoryPos)[2];
					outputValue[1] = ((UInt16*)memoryPos)[1];
					outputValue[2] = *(UInt16*)memoryPos;
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format64bppAbgr:
				{
					outputValue[0] = ((UInt16*)memoryPos)[2];
					outputValue[1] = ((UInt16*)memoryPos)[1];
					outputValue[2] = *(UInt16*)memoryPos;
					outputValue[3] = ((UInt16*)memoryPos)[3];
					break;
				}
			case PixelDataFormat.Format48bppRgb:
				{
					outputValue[0] = *(UInt16*)memoryPos;
					outputValue[1] = ((UInt16*)memoryPos)[1];
					outputValue[2] = ((UInt16*)memoryPos)[2];
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format64bppArgb:
				{
					outputValue[0] = *(UInt16*)memoryPos;
					outputValue[1] = ((UInt16*)memoryPos)[1];
					outputValue[2] = ((UInt16*)memoryPos)[2];
					outputValue[3] = ((UInt16*)memoryPos)[3];
					break;
				}
			default:
				{
					throw new DicomDataException(string.Format("Unsupported source PixelDataFormat: {0}.", _sourceFormat.ToString()), DicomDataExceptionErrorCodes.FeatureNotImplementedYet);
				}
			}

			// Increase the source position by one pixel.
			_currentPosition += _sourceStridePerPixel;

			// Return the converted value.
			return outputValue;
		}

		/// <summary>Reads the next pixel of 64bpp data (8 bytes / 4 UInt16 for BGRA values) from the source stream.</summary>
		/// <returns>The next pixel in the right color depth.</returns>
		public unsafe UInt16[] ReadPixel64bppAbgr()
		{
			// The same fixed alpha applies to sources without alpha. Here indexes 0 to 2 hold B,
			// G, R.
			UInt16 alpha = 0x1FFF;				// Alpha value (always 8191)
			UInt16[] outputValue = new UInt16[PixelDataInfo.GetSamplesPerPixelFromPixelDataFormat(PixelDataFormat.Format64bppAbgr)];

			if (_currentPosition >= _sourceDataSize)
			{
				throw new InvalidOperationException("End of stream reached.");
			}

			// Get pointer to the current position in the source data.
			void* memoryPos = (void*)((Byte*)_sourceData + _currentPosition);

			switch (_sourceFormat)
			{
			case PixelDataFormat.FormatDicomBigEndian:
			case PixelDataFormat.FormatDicomLittleEndian:
				{
					break;
				}
			case PixelDataFormat.Format8bppGrayScale:
				{
					outputValue[0] = outputValue[1] = outputValue[2] = *(Byte*)memoryPos;
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format16bppGrayScale:
				{
					outputValue[0] = outputValue[1] = outputValue[2] = *(UInt16*)memoryPos;
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format24bppBgr:
				{
					outputValue[0] = *(Byte*)memoryPos;
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = ((Byte*)memoryPos)[2];
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format32bppAbgr:
				{
					outputValue[0] = *(Byte*)memoryPos;
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = ((Byte*)memoryPos)[2];
					outputValue[3] = ((Byte*)memoryPos)[3];
					break;
				}
			case PixelDataFormat.Format24bppRgb:
				{
					// The RGB source is reversed so that blue from byte 2 comes first.
					outputValue[0] = ((Byte*)memoryPos)[2];
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = *(Byte*)memoryPos;
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format32bppArgb:
				{
					outputValue[0] = ((Byte*)memoryPos)[2];
					outputValue[1] = ((Byte*)memoryPos)[1];
					outputValue[2] = *(Byte*)memoryPos;
					outputValue[3] = ((Byte*)memoryPos)[3];
					break;
				}
			case PixelDataFormat.Format48bppRgb:
				{
					outputValue[0] = ((UInt16*)memoryPos)[2];
					outputValue[1] = ((UInt16*)memoryPos)[1];
					outputValue[2] = *(UInt16*)memoryPos;
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format64bppArgb:
				{
					outputValue[0] = ((UInt16*)memoryPos)[2];
					outputValue[1] = ((UInt16*)memoryPos)[1];
					outputValue[2] = *(UInt16*)memoryPos;
					outputValue[3] = ((UInt16*)memoryPos)[3];
					break;
				}
			case PixelDataFormat.Format48bppBgr:
				{
					outputValue[0] = *(UInt16*)memoryPos;
					outputValue[1] = ((UInt16*)memoryPos)[1];
					outputValue[2] = ((UInt16*)memoryPos)[2];
					outputValue[3] = alpha;
					break;
				}
			case PixelDataFormat.Format64bppAbgr:
				{
					outputValue[0] = *(UInt16*)memoryPos;
					outputValue[1] = ((UInt16*)memoryPos)[1];
					outputValue[2] = ((UInt16*)memoryPos)[2];
					outputValue[3] = ((UInt16*)memoryPos)[3];
					break;
				}
			default:
				{
					throw new DicomDataException(string.Format("Unsupported source PixelDataFormat: {0}.", _sourceFormat.ToString()), DicomDataExceptionErrorCodes.FeatureNotImplementedYet);
				}
			}

			// Increase the source position by one pixel.
			_currentPosition += _sourceStridePerPixel;

			// Return the converted value.
			return outputValue;
		}

		#endregion

		#region Helper functions for pixel data conversion

		/// <summary>Converts 8bit color data to grayscale.</summary>
		/// <param name="colorA">First component.</param>
		/// <param name="colorB">Second component.</param>
		/// <param name="colorC">Third component.</param>
		/// <returns>The converted value.</returns>
		private Byte ConvertRgbToGrayscale(Byte colorA, Byte colorB, Byte colorC)
		{
			// The weights add up to 1.0, so three equal inputs map to about the same value and the
			// result stays inside the byte range. The cast truncates the fraction rather than
			// rounding it. For example, (100, 50, 10) gives 29.9 + 29.35 + 1.14 = 60.39, which
			// becomes 60. Argument order matters: the first argument takes the red weight and the
			// third takes the blue weight.
			return (Byte)(colorA * 0.299f + colorB * 0.587f + colorC * 0.114f);
		}

		/// <summary>Converts 16bit color data to grayscale.</summary>
		/// <param name="colorA">First component.</param>
		/// <param name="colorB">Second component.</param>
		/// <param name="colorC">Third component.</param>
		/// <returns>The converted value.</returns>
		private UInt16 ConvertRgbToGrayscale(UInt16 colorA, UInt16 colorB, UInt16 colorC)
		{
			// Single precision holds 16-bit sample sums closely enough for the truncated result.
			// For example, (1000, 2000, 3000) gives 299 + 1174 + 342 = 1815.
			return (UInt16)(colorA * 0.299f + colorB * 0.587f + colorC * 0.114f);
		}

		/// <summary>Converts 16bit signed color data to grayscale.</summary>
		/// <param name="colorA">First component.</param>
		/// <param name="colorB">Second component.</param>
		/// <param name="colorC">Third component.</param>
		/// <returns>The converted value.</returns>
		private Int16 ConvertRgbToGrayscale(Int16 colorA, Int16 colorB, Int16 colorC)
		{
			// The cast truncates toward zero, so a weighted sum of -10.6 becomes -10 and not -11.
			return (Int16)(colorA * 0.299f + colorB * 0.587f + colorC * 0.114f);
		}

		/// <summary>Inverts 8bit color data.</summary>
		/// <param name="data">The raw data.</param>
		/// <param name="max">The bit mask (max value).</param>
		/// <returns>The inverted color value.</returns>
		private Byte InvertColor(Byte data, UInt64 max)
		{
			// This starting value is always overwritten by one of the two branches below.
			Byte retVal = 0;

			if ((data & (Byte)max) != 0)
			{
				// When the masked bit is set, the remaining bits are negated and the mask is
				// added, all wrapped to a byte. For example, data 0x85 with max 0x80 gives 0x05,
				// then -5 becomes 251, and 251 + 128 = 379 wraps to 123.
				retVal = (Byte)((Byte)((data & (Byte)~max) * -1) + (Byte)max);
			}
			else
			{
				// When the masked bit is clear, the mask is added and the sum wraps to a byte. For
				// example, data 5 with max 0x80 gives 133.
				retVal = (Byte)(data + (Byte)max);
			}

			return retVal;
		}

		/// <summary>Inverts 16bit color data.</summary>
		/// <param name="data">The raw data.</param>
		/// <param name="max">The bit mask (max value).</param>
		/// <returns>The inverted color value.</returns>
		private UInt16 InvertColor(Int16 data, UInt64 max)
		{
			// This starting value is always overwritten by one of the two branches below.
			UInt16 retVal = 0;

			if ((data & (Int16)max) != 0)
			{
				// This is the same scheme in 16 bits, where (Int16)max of 0x8000 is -32768. For
				// example, data 0x8005 masks to 5, then -5 + -32768 = -32773, and that result is
				// read back as the unsigned value 32763.
				retVal = (UInt16)((Int16)((data & (Int16)~max) * -1) + (Int16)max);
			}
			else
			{
				// For example, data 5 with max 0x8000 gives 5 + -32768 = -32763, which is returned
				// as the unsigned value 32773 (0x8005).
				retVal = (UInt16)(data + (Int16)max);
			}

			return retVal;
		}

		/// <summary>Swaps the byte order of a 16bit value.</summary>
		/// <param name="data">16bit data value.</param>
		/// <returns>The byte-swapped 16bit data value.</returns>
		private UInt16 Flip16Bit(UInt16 data)
		{
			// The shift happens on the value promoted to int, and the cast back keeps the low 16
			// bits. For example, 0x1234 becomes 0x3412.
			return (UInt16)((data >> 8) | (data << 8));
		}

		/// <summary>Swaps the bytes within each 16bit half of a 32bit value.</summary>
		/// <param name="data">32bit data value.</param>
		/// <returns>The byte-swapped 32bit data value.</returns>
		private UInt32 Flip32Bit(UInt32 data)
		{
			// Bytes are swapped inside each 16-bit half, but the halves themselves stay in place.
			// For example, 0x11223344 becomes 0x22114433. The left shift drops the top byte
			// because the value is a 32-bit uint.
			return  ((data >>  8) & 0x00FF00FF)
				|	((data <<  8) & 0xFF00FF00);
		}

		#endregion
	}
}
