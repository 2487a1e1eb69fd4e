/*
 * Converts an intermediate pixel stream into the native DICOM layout that an ImagePixelModuleIOD
 * describes. ProcessM1M2RGBPixelStream picks a handler from the stream's source PixelDataFormat.
 * Each handler then branches on the IOD's photometric interpretation, its BitsAllocated and its
 * PixelRepresentation, and calls one ProcessFormatNTo... converter. MONOCHROME1 and MONOCHROME2
 * accept 8 or 16 bits allocated, while RGB accepts only 8, and every other combination throws. The
 * helper region writes one grayscale or RGB(A) pixel from components normalised to 0-1 into any
 * supported byte layout. SetStreamProperties fills the stream header fields so they match a given
 * format.
 */
using System;
using System.Linq;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Common.DicomImaging.Imaging
{
    public static partial class DicomPixelDataConverter
    {
        /*
         * Export to and from a standard byte oriented pixel format:
         * 8/16-bit Grayscale and 24/32/48/64-bit RGB.
         */

        static PixelDataStream ProcessM1M2RGBPixelStream(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            // output stays null only if no case assigns it, and every such path throws before it
            // is used.
            PixelDataStream output = null;

            // convert pixel-format
            switch (stream.PixelDataInfo.PixelDataFormat)
            {
                // Each grayscale width has its own handler, while each colour depth's two channel
                // orders share one.
                case PixelDataFormat.Format8bppGrayScale:
                    {
                        output = ProcessM1M2RGBFormat8(iod, stream);
                        break;
                    }
                case PixelDataFormat.Format16bppGrayScale:
                    {
                        output = ProcessM1M2RGBFormat16(iod, stream);
                        break;
                    }
                case PixelDataFormat.Format24bppBgr:
                case PixelDataFormat.Format24bppRgb:
                    {
                        output = ProcessM1M2RGBFormat24(iod, stream);
                        break;
                    }
                case PixelDataFormat.Format48bppBgr:
                case PixelDataFormat.Format48bppRgb:
                    {
                        output = ProcessM1M2RGBFormat48(iod, stream);
                        break;
                    }
                case PixelDataFormat.Format32bppAbgr:
                case PixelDataFormat.Format32bppArgb:
                    {
                        output = ProcessM1M2RGBFormat32(iod, stream);
                        break;
                    }
                case PixelDataFormat.Format64bppAbgr:
                case PixelDataFormat.Format64bppArgb:
                    {
                        output = ProcessM1M2RGBFormat64(iod, stream);
                        break;
                    }
                // FormatGrayScaleFloat, Unknown and any other value throw ImageIODataError here,
                // before any conversion work is done.
                default:
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported PixelDataFormat: {0}.", stream.PixelDataInfo.PixelDataFormat),
                        DicomDataExceptionErrorCodes.ImageIODataError);
            }

            // ensure the stream is wound back at the beginning
            stream.Position = 0;
            // Both the input and the converted stream are rewound so callers read each from the
            // start; this line dereferences output, so a converter that returned null would fail
            // here with NullReferenceException.
            output.Position = 0;

            return output;
        }

        /// <summary>
        /// Processes an 8bpp pixel-data stream formatted in the following
        /// formats: Grayscale (Format8bppGrayScale),
        /// RGB (Format24bppBgr, Format24bppRgb), RGBA (Format32bppAbgr, Format32bppArgb).
        /// The storage location is reduced to 8-bits and the DICOM stream contains
        /// the original data-format.
        /// </summary>
        /// <param name="iod">The pixel-module.</param>
        /// <param name="stream">The pixel-data stream.</param>
        /// <returns>A PixelData stream containing the native dicom format.</returns>
        static PixelDataStream ProcessM1M2RGBFormat8(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            PixelDataStream output = null;

            // The target interpretation comes from the IOD, not from the stream; the string switch
            // compares exactly and is case-sensitive, so "monochrome2" or a space-padded value
            // reaches the default branch.
            string fullName = iod.PhotometricInterpretation;

            switch (fullName)
            {
                case "MONOCHROME1":
                    {
                        // BitsAllocated selects the storage width of the native result; only 8 and
                        // 16 are accepted for MONOCHROME1.
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    // PixelRepresentation 0 selects the unsigned converter; every
                                    // other value, not just 1, selects the signed one.
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat8ToMonochrome1Unsigned8(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat8ToMonochrome1Signed8(iod, stream);
                                    }
                                    break;
                                }
                            case 16:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat8ToMonochrome1Unsigned16(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat8ToMonochrome1Signed16(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                // Any other width throws ImageIODataError, the error code used for
                                // layout problems rather than for unsupported content.
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                        break;
                    }
                // MONOCHROME2 has the same 8/16-bit and signed/unsigned grid as MONOCHROME1, with
                // separate converters for each cell.
                case "MONOCHROME2":
                    {
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat8ToMonochrome2Unsigned8(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat8ToMonochrome2Signed8(iod, stream);
                                    }
                                    break;
                                }
                            case 16:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat8ToMonochrome2Unsigned16(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat8ToMonochrome2Signed16(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                    }
                    break;

                // RGB output exists only with 8 bits allocated; an RGB IOD asking for 16 bits
                // throws, even though the source here is 8-bit grayscale.
                case "RGB":
                    {
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat8ToRgbUnsigned24(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat8ToRgbSigned24(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                    }
                    break;

                // Unknown interpretations throw UnsupportedImageContent, whereas bad bit depths
                // throw ImageIODataError, so callers can tell a content limit from a layout error.
                default:
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported PhotometricInterpretation: {0}.", iod.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
            }

            // modify DICOM Image fields - stream fields are dealt with earlier.
            output.Position = 0;

            // Position was reset just above, and the outer dispatcher resets it again.
            return output;
        }

        /// <summary>
        /// Processes an 16bpp pixel-data stream formatted in the following
        /// formats: Grayscale (Format16bppGrayScale),
        /// RGB (Format24bppBgr, Format24bppRgb), RGBA (Format32bppAbgr, Format32bppArgb),
        /// RGB (Format48bppBgr, Format48bppRgb), RGBA (Format64bppAbgr, Format64bppArgb).
        /// The storage location is reduced to 16-bits and the DICOM stream contains
        /// the original data-format.
        /// </summary>
        /// <param name="iod">The pixel-module.</param>
        /// <param name="stream">The pixel-data stream.</param>
        /// <returns>A PixelData stream containing the native dicom format.</returns>
        static PixelDataStream ProcessM1M2RGBFormat16(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            PixelDataStream output = null;

            // The same three-level decision (interpretation, BitsAllocated, PixelRepresentation)
            // runs for a 16-bit grayscale source, with converters named for that source.
            string fullName = iod.PhotometricInterpretation;

            switch (fullName)
            {
                case "MONOCHROME1":
                    {
                        // For MONOCHROME1 the 16-bit source may be stored in 8 or 16 allocated
                        // bits; any other width is refused below.
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    // PixelRepresentation 0 again means unsigned storage, and any
                                    // nonzero value means signed storage.
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat16ToMonochrome1Unsigned8(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat16ToMonochrome1Signed8(iod, stream);
                                    }
                                    break;
                                }
                            // A 16-bit allocation for a 16-bit source has its own signed and
                            // unsigned converters, separate from the 8-bit cell above.
                            case 16:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat16ToMonochrome1Unsigned16(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat16ToMonochrome1Signed16(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                        break;
                    }
                // MONOCHROME2 targets use a separate set of four converters, so the polarity is
                // fixed by the converter that is called, not by a flag.
                case "MONOCHROME2":
                    {
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat16ToMonochrome2Unsigned8(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat16ToMonochrome2Signed8(iod, stream);
                                    }
                                    break;
                                }
                            case 16:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat16ToMonochrome2Unsigned16(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat16ToMonochrome2Signed16(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                    }
                    break;

                // RGB again accepts only 8 bits allocated, so a 16-bit grayscale source can be
                // stored as RGB only in 8-bit samples.
                case "RGB":
                    {
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat16ToRgbUnsigned24(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat16ToRgbSigned24(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                    }
                    break;

                // The default case throws before output is touched, so the Position reset below
                // only runs on a successful conversion.
                default:
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported PhotometricInterpretation: {0}.", iod.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
            }

            // modify DICOM Image fields - stream fields are dealt with earlier.
            output.Position = 0;

            return output;
        }

        /// <summary>
        /// Process a 24-bpp stream into an 8-bit/native Dicom stream.
        /// </summary>
        /// <param name="iod">The source pixel-IOD.</param>
        /// <param name="stream">The pixel-data stream.</param>
        /// <returns>The 8-bit Dicom pixel stream.</returns>
        static PixelDataStream ProcessM1M2RGBFormat24(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            PixelDataStream output = null;

            // A 24-bit colour source, in either channel order, can be written as grayscale or RGB;
            // the interpretation decides which.
            string fullName = iod.PhotometricInterpretation;

            switch (fullName)
            {
                case "MONOCHROME1":
                    {
                        // A colour source going to MONOCHROME1 still offers both 8- and 16-bit
                        // storage.
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    // The unsigned/signed split follows the same
                                    // PixelRepresentation rule as the grayscale handlers.
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat24ToMonochrome1Unsigned8(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat24ToMonochrome1Signed8(iod, stream);
                                    }
                                    break;
                                }
                            case 16:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat24ToMonochrome1Unsigned16(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat24ToMonochrome1Signed16(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                        break;
                    }
                // MONOCHROME2 targets from a 24-bit source mirror the MONOCHROME1 grid with their
                // own converters.
                case "MONOCHROME2":
                    {
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat24ToMonochrome2Unsigned8(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat24ToMonochrome2Signed8(iod, stream);
                                    }
                                    break;
                                }
                            case 16:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat24ToMonochrome2Unsigned16(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat24ToMonochrome2Signed16(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                    }
                    break;

                case "RGB":
                    {
                        // Only 8 bits allocated is valid for an RGB target from a 24-bit source.
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat24ToRgbUnsigned24(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat24ToRgbSigned24(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                    }
                    break;

                // Unlike the 8- and 16-bit handlers, this one does not reset output.Position;
                // ProcessM1M2RGBPixelStream rewinds it after this returns.
                default:
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported PhotometricInterpretation: {0}.", iod.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
            }

            // Callers other than ProcessM1M2RGBPixelStream would receive the stream at whatever
            // position the converter left.
            return output;
        }

        /// <summary>
        /// Process a 32-bpp stream into an 8-bit/native Dicom stream.
        /// </summary>
        /// <param name="iod">The source pixel-IOD.</param>
        /// <param name="stream">The pixel-data stream.</param>
        /// <returns>The 8-bit Dicom pixel stream.</returns>
        static PixelDataStream ProcessM1M2RGBFormat32(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            PixelDataStream output = null;

            // The 32-bit ABGR/ARGB source uses the same decision grid; what happens to alpha is
            // left to the converters called.
            string fullName = iod.PhotometricInterpretation;

            switch (fullName)
            {
                case "MONOCHROME1":
                    {
                        // BitsAllocated 8 or 16 is accepted for MONOCHROME1; other widths reach
                        // the throwing default.
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    // PixelRepresentation 0 picks the unsigned converter for 8-bit
                                    // storage of a 32-bit source.
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat32ToMonochrome1Unsigned8(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat32ToMonochrome1Signed8(iod, stream);
                                    }
                                    break;
                                }
                            case 16:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat32ToMonochrome1Unsigned16(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat32ToMonochrome1Signed16(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                        break;
                    }
                // MONOCHROME2 from a 32-bit source mirrors the MONOCHROME1 cases with distinct
                // converters.
                case "MONOCHROME2":
                    {
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat32ToMonochrome2Unsigned8(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat32ToMonochrome2Signed8(iod, stream);
                                    }
                                    break;
                                }
                            case 16:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat32ToMonochrome2Unsigned16(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat32ToMonochrome2Signed16(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                    }
                    break;

                case "RGB":
                    {
                        // RGB from a 32-bit source accepts only 8 bits allocated, so the four
                        // stored components become three samples per pixel in whichever converter
                        // is chosen.
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat32ToRgbUnsigned24(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat32ToRgbSigned24(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                    }
                    break;

                // Unsupported interpretations throw UnsupportedImageContent with the IOD's value
                // in the message.
                default:
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported PhotometricInterpretation: {0}.", iod.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
            }

            // The position is not reset here; the outer dispatcher rewinds it.
            return output;
        }

        /// <summary>
        /// Process a 48-bpp stream into an 8-bit/native Dicom stream.
        /// </summary>
        /// <param name="iod">The source pixel-IOD.</param>
        /// <param name="stream">The pixel-data stream.</param>
        /// <returns>The 8-bit Dicom pixel stream.</returns>
        static PixelDataStream ProcessM1M2RGBFormat48(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            PixelDataStream output = null;

            // A 48-bit source (16 bits per colour component) uses the same interpretation,
            // BitsAllocated and PixelRepresentation grid.
            string fullName = iod.PhotometricInterpretation;

            switch (fullName)
            {
                case "MONOCHROME1":
                    {
                        // 8- or 16-bit storage is accepted for MONOCHROME1 from a 48-bit source.
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    // PixelRepresentation 0 chooses unsigned storage; anything
                                    // else chooses signed storage.
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat48ToMonochrome1Unsigned8(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat48ToMonochrome1Signed8(iod, stream);
                                    }
                                    break;
                                }
                            case 16:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat48ToMonochrome1Unsigned16(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat48ToMonochrome1Signed16(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                        break;
                    }
                case "MONOCHROME2":
                    {
                        // MONOCHROME2 from a 48-bit source offers the same four converters in its
                        // own family.
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat48ToMonochrome2Unsigned8(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat48ToMonochrome2Signed8(iod, stream);
                                    }
                                    break;
                                }
                            case 16:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat48ToMonochrome2Unsigned16(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat48ToMonochrome2Signed16(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                    }
                    break;

                case "RGB":
                    {
                        // RGB storage from a 48-bit source is restricted to 8 bits allocated, as
                        // for every other source format.
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat48ToRgbUnsigned24(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat48ToRgbSigned24(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                    }
                    break;

                default:
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported PhotometricInterpretation: {0}.", iod.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
            }

            // The outer dispatcher rewinds output after this returns.
            return output;
        }

        /// <summary>
        /// Process a 64-bpp stream into an 8-bit/native Dicom stream.
        /// </summary>
        /// <param name="iod">The source pixel-IOD.</param>
        /// <param name="stream">The pixel-data stream.</param>
        /// <returns>The 8-bit Dicom pixel stream.</returns>
        static PixelDataStream ProcessM1M2RGBFormat64(ImagePixelModuleIOD iod, PixelDataStream stream)
        {
            PixelDataStream output = null;

            // A 64-bit source (16 bits per component with alpha) is the last handler and uses the
            // same grid.
            string fullName = iod.PhotometricInterpretation;

            switch (fullName)
            {
                case "MONOCHROME1":
                    {
                        // MONOCHROME1 accepts 8 or 16 bits allocated for a 64-bit source.
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    // PixelRepresentation 0 selects unsigned, and any other value
                                    // selects signed.
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat64ToMonochrome1Unsigned8(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat64ToMonochrome1Signed8(iod, stream);
                                    }
                                    break;
                                }
                            case 16:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat64ToMonochrome1Unsigned16(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat64ToMonochrome1Signed16(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                        break;
                    }
                case "MONOCHROME2":
                    {
                        // MONOCHROME2 from a 64-bit source branches to its own four converters.
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat64ToMonochrome2Unsigned8(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat64ToMonochrome2Signed8(iod, stream);
                                    }
                                    break;
                                }
                            case 16:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat64ToMonochrome2Unsigned16(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat64ToMonochrome2Signed16(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                    }
                    break;

                case "RGB":
                    {
                        // RGB from a 64-bit source again allows only 8 bits allocated.
                        switch (iod.BitsAllocated)
                        {
                            case 8:
                                {
                                    if (iod.PixelRepresentation == 0)
                                    {
                                        output = ProcessFormat64ToRgbUnsigned24(iod, stream);
                                    }
                                    else
                                    {
                                        output = ProcessFormat64ToRgbSigned24(iod, stream);
                                    }
                                    break;
                                }
                            default:
                                throw new DicomDataException(
                                    String.Format("Unsupported bit depth: {0}.", iod.BitsAllocated),
                                    DicomDataExceptionErrorCodes.ImageIODataError);
                        }
                    }
                    break;

                default:
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported PhotometricInterpretation: {0}.", iod.PhotometricInterpretation),
                        DicomDataExceptionErrorCodes.UnsupportedImageContent);
            }

            // As with the other colour handlers, the outer method rewinds the returned stream.
            return output;
        }

        #region Conversion helper functions

        /// <summary>
        /// Helper method to set all components of a pixel to a single grayscale value.
        /// </summary>
        /// <param name="ptr">The destination pixel.</param>
        /// <param name="format">The destination pixel-format.</param>
        /// <param name="value">The new pixel value.</param>
        static unsafe void SetGrayscalePixel(void* ptr, PixelDataFormat format, float value)
        {
            // value is a gray level normalised to 0-1 and is not clamped; the caller must keep it
            // in range and point ptr at a whole pixel of the given format.
            float gray = 0;

            // The same gray level is written to every colour component, so the channel order of
            // the layout does not matter in this method.
            switch (format)
            {
                case PixelDataFormat.Format8bppGrayScale:
                    // Scales to the 8-bit range: 0.5 gives 127.5, which the cast truncates to 127,
                    // and 1.0 gives 255.
                    gray = value * 255;
                    (*(byte*)ptr) = (byte)gray;
                    break;

                case PixelDataFormat.Format16bppGrayScale:
                    // The 16-bit range is used the same way: 0.5 gives 32767.5, stored as 32767.
                    gray = value * 65535;
                    (*(ushort*)ptr) = (ushort)gray;
                    break;

                case PixelDataFormat.Format24bppBgr:
                case PixelDataFormat.Format24bppRgb:
                    // All three bytes are equal, so BGR and RGB share one case.
                    gray = value * 255;
                    ((byte*)ptr)[0] = (byte)gray;
                    ((byte*)ptr)[1] = (byte)gray;
                    ((byte*)ptr)[2] = (byte)gray;
                    break;

                case PixelDataFormat.Format32bppAbgr:
                case PixelDataFormat.Format32bppArgb:
                    // Byte 3 is set to 255 (fully opaque) whatever value is passed, so the result
                    // never carries transparency.
                    gray = value * 255;
                    ((byte*)ptr)[0] = (byte)gray;
                    ((byte*)ptr)[1] = (byte)gray;
                    ((byte*)ptr)[2] = (byte)gray;
                    ((byte*)ptr)[3] = 255;
                    break;

                case PixelDataFormat.Format48bppBgr:
                case PixelDataFormat.Format48bppRgb:
                    // 16-bit components are written through a ushort pointer, so ptr must point at
                    // a full 6-byte pixel.
                    gray = value * 65535;
                    ((ushort*)ptr)[0] = (ushort)gray;
                    ((ushort*)ptr)[1] = (ushort)gray;
                    ((ushort*)ptr)[2] = (ushort)gray;
                    break;

                case PixelDataFormat.Format64bppAbgr:
                case PixelDataFormat.Format64bppArgb:
                    // The fourth 16-bit component is set to 65535, the opaque maximum.
                    gray = value * 65535;
                    ((ushort*)ptr)[0] = (ushort)gray;
                    ((ushort*)ptr)[1] = (ushort)gray;
                    ((ushort*)ptr)[2] = (ushort)gray;
                    ((ushort*)ptr)[3] = 65535;
                    break;

                // FormatGrayScaleFloat and Unknown are not writable here and throw
                // ImageIODataError.
                default:
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported output PixelDataFormat: {0}", format.ToString()),
                        DicomDataExceptionErrorCodes.ImageIODataError);
            }
        }

        /// <summary>
        /// Helper method to set individual pixel-components of an opaque RGB pixel.
        /// </summary>
        /// <param name="ptr">The destination pixel.</param>
        /// <param name="format">The destination pixel-format.</param>
        /// <param name="red">The new red Pixel.</param>
        /// <param name="green">The new green Pixel.</param>
        /// <param name="blue">The new blue Pixel.</param>
        static unsafe void SetRgbPixel(void* ptr, PixelDataFormat format, float red, float green, float blue)
        {
            // The opaque overload passes alpha 1, which becomes 255 or 65535 in formats that have
            // an alpha component.
            SetRgbPixel(ptr, format, red, green, blue, 1f);
        }

        /// <summary>
        /// Helper method to set individual pixel-components of an RGBA pixel.
        /// </summary>
        /// <param name="ptr">The destination pixel.</param>
        /// <param name="format">The destination pixel-format.</param>
        /// <param name="red">The new red Pixel.</param>
        /// <param name="green">The new green Pixel.</param>
        /// <param name="blue">The new blue Pixel.</param>
        /// <param name="alpha">The new alpha Pixel.</param>
        static unsafe void SetRgbPixel(void* ptr, PixelDataFormat format, float red, float green, float blue, float alpha)
        {
            // Each component is scaled separately; like the grayscale helper, inputs are expected
            // in 0-1 and are not clamped.
            float r = 0;
            float g = 0;
            float b = 0;
            float a = 0;

            switch (format)
            {
                case PixelDataFormat.Format8bppGrayScale:
                    // Grayscale targets fold the colour to one luminance value with weights
                    // 0.299/0.587/0.114, e.g. pure red (1,0,0) gives 255*0.299 = 76.2, stored as
                    // 76.
                    r = red * 255;
                    g = green * 255;
                    b = blue * 255;
                    (*(byte*)ptr) = Byte((byte)r, (byte)g, (byte)b);
                    break;

                case PixelDataFormat.Format16bppGrayScale:
                    // The 16-bit grayscale target uses the same weights on 0-65535 components,
                    // e.g. pure green gives 65535*0.587, stored as 38469.
                    r = red * 65535;
                    g = green * 65535;
                    b = blue * 65535;
                    (*(ushort*)ptr) = UInt16((ushort)r, (ushort)g, (ushort)b);
                    break;

                case PixelDataFormat.Format24bppBgr:
                    // BGR layouts store blue at offset 0 and red at offset 2.
                    r = red * 255;
                    g = green * 255;
                    b = blue * 255;
                    ((byte*)ptr)[0] = (byte)b;
                    ((byte*)ptr)[1] = (byte)g;
                    ((byte*)ptr)[2] = (byte)r;
                    break;

                // RGB layouts store red first, which is the reverse of the BGR case above.
                case PixelDataFormat.Format24bppRgb:
                    r = red * 255;
                    g = green * 255;
                    b = blue * 255;
                    ((byte*)ptr)[0] = (byte)r;
                    ((byte*)ptr)[1] = (byte)g;
                    ((byte*)ptr)[2] = (byte)b;
                    break;

                case PixelDataFormat.Format32bppAbgr:
                    r = red * 255;
                    g = green * 255;
                    b = blue * 255;
                    // Alpha is the fourth byte in both 32-bit layouts; only the order of the first
                    // three bytes differs between ABGR and ARGB.
                    a = alpha * 255;
                    ((byte*)ptr)[0] = (byte)b;
                    ((byte*)ptr)[1] = (byte)g;
                    ((byte*)ptr)[2] = (byte)r;
                    ((byte*)ptr)[3] = (byte)a;
                    break;

                case PixelDataFormat.Format32bppArgb:
                    // ARGB writes red, green, blue and then alpha, so alpha is at byte 3 here as
                    // well, not at byte 0.
                    r = red * 255;
                    g = green * 255;
                    b = blue * 255;
                    a = alpha * 255;
                    ((byte*)ptr)[0] = (byte)r;
                    ((byte*)ptr)[1] = (byte)g;
                    ((byte*)ptr)[2] = (byte)b;
                    ((byte*)ptr)[3] = (byte)a;
                    break;

                case PixelDataFormat.Format48bppBgr:
                    // The 48-bit BGR layout reverses the components as the 24-bit one does, using
                    // 16-bit words.
                    r = red * 65535;
                    g = green * 65535;
                    b = blue * 65535;
                    ((ushort*)ptr)[0] = (ushort)b;
                    ((ushort*)ptr)[1] = (ushort)g;
                    ((ushort*)ptr)[2] = (ushort)r;
                    break;

                case PixelDataFormat.Format48bppRgb:
                    // The 48-bit RGB layout stores red in the first 16-bit word.
                    r = red * 65535;
                    g = green * 65535;
                    b = blue * 65535;
                    ((ushort*)ptr)[0] = (ushort)r;
                    ((ushort*)ptr)[1] = (ushort)g;
                    ((ushort*)ptr)[2] = (ushort)b;
                    break;

                case PixelDataFormat.Format64bppAbgr:
                    // In the 64-bit layouts alpha is always the fourth 16-bit word, scaled to
                    // 0-65535.
                    r = red * 65535;
                    g = green * 65535;
                    b = blue * 65535;
                    a = alpha * 65535;
                    ((ushort*)ptr)[0] = (ushort)b;
                    ((ushort*)ptr)[1] = (ushort)g;
                    ((ushort*)ptr)[2] = (ushort)r;
                    ((ushort*)ptr)[3] = (ushort)a;
                    break;

                case PixelDataFormat.Format64bppArgb:
                    r = red * 65535;
                    g = green * 65535;
                    b = blue * 65535;
                    a = alpha * 65535;
                    ((ushort*)ptr)[0] = (ushort)r;
                    ((ushort*)ptr)[1] = (ushort)g;
                    ((ushort*)ptr)[2] = (ushort)b;
                    ((ushort*)ptr)[3] = (ushort)a;
                    break;

                // Float grayscale and Unknown throw, as they do in SetGrayscalePixel.
                default:
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported output PixelDataFormat: {0}", format.ToString()),
                        DicomDataExceptionErrorCodes.ImageIODataError);
            }
        }

        /// <summary>
        /// Set default properties when exporting as an image.
        /// </summary>
        /// <param name="output">The PixelDataStream.</param>
        static void SetStreamProperties(PixelDataStream output)
        {
            // Header fields are derived only from the stream's PixelDataFormat, and every result
            // is marked unsigned with all allocated bits stored.
            switch (output.PixelDataInfo.PixelDataFormat)
            {
                // 8-bit grayscale gives BitsAllocated 8, BitsStored 8 and HighBit 7, so values
                // occupy the whole byte.
                case PixelDataFormat.Format8bppGrayScale:
                    output.PixelDataInfo.BitsAllocated = 8;
                    output.PixelDataInfo.BitsStored = 8;
                    output.PixelDataInfo.HighBit = 7;
                    // MONOCHROME2 is always chosen, so 0 is treated as black; an image meant to be
                    // MONOCHROME1 is not marked so by this method.
                    output.PixelDataInfo.PhotometricInterpretation = "MONOCHROME2";
                    output.PixelDataInfo.SamplesPerPixel = 1;
                    output.PixelDataInfo.Signed = false;
                    break;
                case PixelDataFormat.Format16bppGrayScale:
                    output.PixelDataInfo.BitsAllocated = 16;
                    output.PixelDataInfo.BitsStored = 16;
                    output.PixelDataInfo.HighBit = 15;
                    output.PixelDataInfo.PhotometricInterpretation = "MONOCHROME2";
                    output.PixelDataInfo.SamplesPerPixel = 1;
                    output.PixelDataInfo.Signed = false;
                    break;
                // Both 24-bit orders get the same header, so the header alone cannot show whether
                // the bytes are BGR or RGB.
                case PixelDataFormat.Format24bppBgr:
                case PixelDataFormat.Format24bppRgb:
                    output.PixelDataInfo.BitsAllocated = 8;
                    output.PixelDataInfo.BitsStored = 8;
                    output.PixelDataInfo.HighBit = 7;
                    output.PixelDataInfo.PhotometricInterpretation = "RGB";
                    // PlanarConfigurationByPixel true means a pixel's samples are stored next to
                    // each other (interleaved), not as separate planes.
                    output.PixelDataInfo.PlanarConfigurationByPixel = true;
                    output.PixelDataInfo.SamplesPerPixel = 3;
                    output.PixelDataInfo.Signed = false;
                    break;
                case PixelDataFormat.Format32bppAbgr:
                case PixelDataFormat.Format32bppArgb:
                    output.PixelDataInfo.BitsAllocated = 8;
                    output.PixelDataInfo.BitsStored = 8;
                    output.PixelDataInfo.HighBit = 7;
                    // Formats with alpha are labelled "ARGB" with four samples per pixel; the
                    // multi-plane parser rejects that label, so these headers do not round-trip
                    // through it.
                    output.PixelDataInfo.PhotometricInterpretation = "ARGB";
                    output.PixelDataInfo.PlanarConfigurationByPixel = true;
                    output.PixelDataInfo.SamplesPerPixel = 4;
                    output.PixelDataInfo.Signed = false;
                    break;
                // 48-bit formats keep three samples but with 16 bits allocated and stored per
                // sample.
                case PixelDataFormat.Format48bppBgr:
                case PixelDataFormat.Format48bppRgb:
                    output.PixelDataInfo.BitsAllocated = 16;
                    output.PixelDataInfo.BitsStored = 16;
                    output.PixelDataInfo.HighBit = 15;
                    output.PixelDataInfo.PhotometricInterpretation = "RGB";
                    output.PixelDataInfo.PlanarConfigurationByPixel = true;
                    output.PixelDataInfo.SamplesPerPixel = 3;
                    output.PixelDataInfo.Signed = false;
                    break;
                // 64-bit formats are four 16-bit samples per pixel, again with the ARGB label.
                case PixelDataFormat.Format64bppAbgr:
                case PixelDataFormat.Format64bppArgb:
                    output.PixelDataInfo.BitsAllocated = 16;
                    output.PixelDataInfo.BitsStored = 16;
                    output.PixelDataInfo.HighBit = 15;
                    output.PixelDataInfo.PhotometricInterpretation = "ARGB";
                    output.PixelDataInfo.PlanarConfigurationByPixel = true;
                    output.PixelDataInfo.SamplesPerPixel = 4;
                    output.PixelDataInfo.Signed = false;
                    break;
                // FormatGrayScaleFloat and Unknown have no header mapping and throw.
                default:
                    throw new DicomDataException(
                        String.Format("Unknown or unsupported PixelDataFormat: {0}.", output.PixelDataInfo.PixelDataFormat.ToString()),
                        DicomDataExceptionErrorCodes.ImageIODataError);
            }
        }
        #endregion
    }
}
