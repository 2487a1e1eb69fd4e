/*
 * Wraps uncompressed pixel data without converting any bytes. Decoding pairs the raw stream with a
 * PixelDataInfo built from the pixel module and transfer syntax. Encoding reuses the input buffer
 * with a cloned info whose format is set from the target syntax. Both accept only the two little
 * endian syntaxes and explicit VR big endian.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomImaging.Imaging;
using System.IO;

namespace Meltavex.Common.DicomImaging.Codecs
{
  /// <summary>
  /// This class represents a left or right biased pixel data uncompressed codec.
  /// It is used by the <see cref="PixelDataCodec"/> class.
  /// </summary>
  public sealed class UncompressedCodec : ImageCodec
  {
    protected override PixelDataStream DecodePixelData(
      Stream pixelData, ImagePixelModuleIOD pixelModule, TransferSyntax tsn, PixelDataDecoderIOD parameters)
    {
      if (pixelData == null) { throw new ArgumentNullException("pixelData"); }
      if (pixelModule == null) { throw new ArgumentNullException("pixelModule"); }
      if (tsn == null) { throw new ArgumentNullException("tsn"); }
      if (parameters == null) { throw new ArgumentNullException("parameters"); }

      // FunctionalityExceededError differs from InvalidEncodingError, so PixelDataCodec's fallback
      // rethrows this instead of retrying.
      if (tsn != WellKnownTSNs.ExplicitVrLittleEndian
        && tsn != WellKnownTSNs.ImplicitVrLittleEndian
        && tsn != WellKnownTSNs.ExplicitVrBigEndian)
      {
        throw new DicomDataException(
          string.Format("Unsupported transfer-syntax: {0}", tsn.ToString()),
          DicomDataExceptionErrorCodes.FunctionalityExceededError);
      }

      return new
        PixelDataStream(pixelData, new PixelDataInfo(pixelModule, tsn));
    }

    protected override PixelDataStream EncodePixelData(PixelDataStream pixelData, PixelDataEncoderIOD parameters)
    {
      if (pixelData == null) { throw new ArgumentNullException("pixelData"); }
      if (parameters == null) { throw new ArgumentNullException("parameters"); }

      if (parameters.TransferSyntax != WellKnownTSNs.ExplicitVrLittleEndian
        && parameters.TransferSyntax != WellKnownTSNs.ImplicitVrLittleEndian
        && parameters.TransferSyntax != WellKnownTSNs.ExplicitVrBigEndian)
      {
        throw new DicomDataException(
          string.Format("Unsupported transfer-syntax: {0}", parameters.TransferSyntax.ToString()),
          DicomDataExceptionErrorCodes.FunctionalityExceededError);
      }

      // The format is set on the clone rather than on the input stream's own info object.
      PixelDataInfo pixelDataInfo = pixelData.PixelDataInfo.Clone();
      pixelDataInfo.PixelDataFormat =
        PixelDataInfo.GetPixelDataFormatFromTsn(parameters.TransferSyntax);

      // The buffer's bytes go to the new stream unchanged, and only the format recorded in the
      // info differs from the input.
      return new PixelDataStream(pixelData.GetBuffer(), pixelDataInfo);
    }
  }
}
