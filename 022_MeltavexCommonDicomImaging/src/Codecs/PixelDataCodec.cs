/*
 * Picks an image codec from the transfer syntax and hands the work to it. Decoding reads the
 * syntax from the dataset's meta data, and encoding reads it from the encoder parameters. The two
 * filter collections are created on first access and kept, so filters set up on this object reach
 * every codec that later calls create. Decode retries a compressed dataset as explicit VR little
 * endian when its codec reports an invalid encoding. Transfer syntaxes outside the listed groups
 * give a null result rather than an error. The explicit interface methods cast with as, so
 * arguments of another type arrive as null and are rejected.
 */
using System;
using System.IO;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomImaging.Imaging;
using Meltavex.Common.DicomImaging.Imaging.Filters;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Common.DicomImaging.Codecs
{
  /// <summary>
  /// This class implements the codec for pixel data. It decodes from any DICOM transfer-syntax
  /// to <see cref="PixelDataStream"/> object.
  /// </summary>
  public class PixelDataCodec : IDicomDataCodec
  {
    private PixelDataFilters decodeFilters;
    private PixelDataFilters encodeFilters;

    //--------------------------------------------------------------------------
    #region Public API
    //--------------------------------------------------------------------------

    /// <summary>
    /// Gets the filters applied while decoding.
    /// </summary>
    public PixelDataFilters DecodeFilters
    {
      get
      {
        // Created on the first read and then kept, so filters added through this property before
        // Decode are the ones the codec receives.
        if (decodeFilters == null)
        {
          decodeFilters = new PixelDataFilters();
        }
        return decodeFilters;
      }
    }

    /// <summary>
    /// Gets the filters applied while encoding.
    /// </summary>
    public PixelDataFilters EncodeFilters
    {
      get
      {
        if (encodeFilters == null)
        {
          encodeFilters = new PixelDataFilters();
        }
        return encodeFilters;
      }
    }

    /// <summary>
    /// Throws ArgumentNullException for a null dataset or parameters, and returns the chosen
    /// codec's stream, or null when no codec matches.
    /// </summary>
    public PixelDataStream Decode(DicomFile dataset, PixelDataDecoderIOD parameters)
    {
      if (dataset == null)
      {
        throw new ArgumentNullException("dataset");
      }
      if (parameters == null)
      {
        throw new ArgumentNullException("parameters");
      }

      PixelDataStream result = null;
      // Read once into a local, so the fallback below still tests the original syntax's Compressed
      // flag after it overwrites the dataset's value.
      TransferSyntax tsn = dataset.MetaData.Tsn;
      ImageCodec codec = null;

      // Explicit VR big endian is accepted here for decoding but is absent from Encode's list,
      // where it yields null.
      if (tsn == WellKnownTSNs.ExplicitVrLittleEndian
        || tsn == WellKnownTSNs.ImplicitVrLittleEndian
        || tsn == WellKnownTSNs.ExplicitVrBigEndian)
      {
        codec = new UncompressedCodec();
      }
      else if (tsn == WellKnownTSNs.Jpeg_1
        || tsn == WellKnownTSNs.Jpeg_10_12
        || tsn == WellKnownTSNs.Jpeg_11_13
        || tsn == WellKnownTSNs.Jpeg_14
        || tsn == WellKnownTSNs.Jpeg_14_1
        || tsn == WellKnownTSNs.Jpeg_15
        || tsn == WellKnownTSNs.Jpeg_16_18
        || tsn == WellKnownTSNs.Jpeg_17_19
        || tsn == WellKnownTSNs.Jpeg_2_4
        || tsn == WellKnownTSNs.Jpeg_20_22
        || tsn == WellKnownTSNs.Jpeg_21_23
        || tsn == WellKnownTSNs.Jpeg_24_26
        || tsn == WellKnownTSNs.Jpeg_25_27
        || tsn == WellKnownTSNs.Jpeg_28
        || tsn == WellKnownTSNs.Jpeg_29
        || tsn == WellKnownTSNs.Jpeg_3_5
        || tsn == WellKnownTSNs.Jpeg_6_8
        || tsn == WellKnownTSNs.Jpeg_7_9
        || tsn == WellKnownTSNs.Jpeg_Lossless
        || tsn == WellKnownTSNs.Jpeg_Lossy)
      {
        codec = new JpegCodec();
      }
      else if (tsn == WellKnownTSNs.JPEG2000
        || tsn == WellKnownTSNs.JPEG2000Lossless
        || tsn == WellKnownTSNs.JPEG2000Part2MultiComponentImageCompression
        || tsn == WellKnownTSNs.JPEG2000Part2MultiComponentImageCompressionLosslessOnly)
      {
        codec = new Jpeg2000Codec();
      }
      else if (tsn == WellKnownTSNs.RleLossless)
      {
        codec = new RleLosslessCodec();
      }

      if (codec != null)
      {
        try
        {
          // The filters are handed to the codec and then given the dataset, so each filter knows
          // which file the pixels come from.
          codec.DecodeFilters = DecodeFilters;
          codec.DecodeFilters.Dataset = dataset;
          result = codec.Decode(dataset, parameters);
        }
        catch (DicomDataException ex)
        {
          // Compressed data that cannot be decoded is read again as uncompressed data
          if (ex.ErrorCode == DicomDataExceptionErrorCodes.InvalidEncodingError && tsn.Compressed)
          {
            // Runs only for InvalidEncodingError on a compressed syntax; any other
            // DicomDataException is rethrown. It overwrites the caller's DicomFile meta data,
            // which afterwards reports explicit VR little endian. An exception from this retry is
            // not caught here.
            dataset.MetaData.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
            codec = new UncompressedCodec();
            codec.DecodeFilters = DecodeFilters;
            codec.DecodeFilters.Dataset = dataset;
            result = codec.Decode(dataset, parameters);
          }
          else
          {
            throw ex;
          }
        }
      }

      // Null when the transfer syntax matched none of the codec groups.
      return result;
    }

    /// <summary>
    /// Throws ArgumentNullException for null arguments. The codec is chosen from
    /// parameters.TransferSyntax, not from the stream's own info, and an unlisted syntax returns
    /// null.
    /// </summary>
    public PixelDataStream Encode(PixelDataStream pixelDataStream, PixelDataEncoderIOD parameters)
    {
      if (pixelDataStream == null)
      {
        throw new ArgumentNullException("pixelDataStream");
      }
      if (parameters == null)
      {
        throw new ArgumentNullException("parameters");
      }

      PixelDataStream result = null;
      TransferSyntax tsn = parameters.TransferSyntax;
      ImageCodec codec = null;

      if (tsn == WellKnownTSNs.ExplicitVrLittleEndian
        || tsn == WellKnownTSNs.ImplicitVrLittleEndian)
      {
        codec = new UncompressedCodec();
      }
      else if (tsn == WellKnownTSNs.Jpeg_1
        || tsn == WellKnownTSNs.Jpeg_10_12
        || tsn == WellKnownTSNs.Jpeg_11_13
        || tsn == WellKnownTSNs.Jpeg_14
        || tsn == WellKnownTSNs.Jpeg_14_1
        || tsn == WellKnownTSNs.Jpeg_15
        || tsn == WellKnownTSNs.Jpeg_16_18
        || tsn == WellKnownTSNs.Jpeg_17_19
        || tsn == WellKnownTSNs.Jpeg_2_4
        || tsn == WellKnownTSNs.Jpeg_20_22
        || tsn == WellKnownTSNs.Jpeg_21_23
        || tsn == WellKnownTSNs.Jpeg_24_26
        || tsn == WellKnownTSNs.Jpeg_25_27
        || tsn == WellKnownTSNs.Jpeg_28
        || tsn == WellKnownTSNs.Jpeg_29
        || tsn == WellKnownTSNs.Jpeg_3_5
        || tsn == WellKnownTSNs.Jpeg_6_8
        || tsn == WellKnownTSNs.Jpeg_7_9
        || tsn == WellKnownTSNs.Jpeg_Lossless
        || tsn == WellKnownTSNs.Jpeg_Lossy)
      {
        codec = new JpegCodec();
      }
      else if (tsn == WellKnownTSNs.JPEG2000
        || tsn == WellKnownTSNs.JPEG2000Lossless
        || tsn == WellKnownTSNs.JPEG2000Part2MultiComponentImageCompression
        || tsn == WellKnownTSNs.JPEG2000Part2MultiComponentImageCompressionLosslessOnly)
      {
        codec = new Jpeg2000Codec();
      }
      else if (tsn == WellKnownTSNs.RleLossless)
      {
        codec = new RleLosslessCodec();
      }

      if (codec != null)
      {
        try
        {
          // Only the encode filters are handed over; unlike Decode, no dataset is attached to
          // them.
          codec.EncodeFilters = EncodeFilters;
          result = codec.Encode(pixelDataStream, parameters);
        }
        catch (DicomDataException ex)
        {
          throw ex;
        }
      }

      return result;
    }

    /// <summary>
    /// The as cast turns parameters of any other DicomDataCodecIOD type into null, which the typed
    /// Decode rejects with ArgumentNullException.
    /// </summary>
    Stream IDicomDataDecoder.Decode(DicomFile dataset, DicomDataCodecIOD parameters)
    {
      return Decode(dataset, parameters as PixelDataDecoderIOD);
    }

    /// <summary>
    /// A stream that is not a PixelDataStream, or parameters that are not a PixelDataEncoderIOD,
    /// become null here and are rejected by the typed Encode.
    /// </summary>
    Stream IDicomDataEncoder.Encode(Stream stream, DicomDataCodecIOD parameters)
    {
      return Encode(stream as PixelDataStream, parameters as PixelDataEncoderIOD);
    }

    #endregion
  }
}
