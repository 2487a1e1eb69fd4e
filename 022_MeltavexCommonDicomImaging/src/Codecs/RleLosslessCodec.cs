using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomImaging.Imaging;
using System.IO;

namespace Meltavex.Common.DicomImaging.Codecs
{
  /// <summary>
  /// RLE pixel data codec implementation.
  /// </summary>
  /// <remarks>
  /// This codec will be based on the details published in the DICOM standard:
  /// PS 3.5 2011 - Section G.3.2.
  /// </remarks>
  public sealed class RleLosslessCodec : ImageCodec
  {
    /// <summary>
    /// Checks both arguments for null and then returns null, producing no pixel data.
    /// </summary>
    public PixelDataStream Decode(DicomFile dataset, DicomDataCodecIOD parameters)
    {
      if (dataset == null) { throw new ArgumentNullException("dataset"); }
      if (parameters == null) { throw new ArgumentNullException("parameters"); }

      return null;
    }

    /// <summary>
    /// Checks both arguments for null and then returns null, producing no pixel data.
    /// </summary>
    public PixelDataStream Encode(PixelDataStream stream, DicomDataCodecIOD parameters)
    {
      if (stream == null) { throw new ArgumentNullException("stream"); }
      if (parameters == null) { throw new ArgumentNullException("parameters"); }

      return null;
    }

    /// <summary>
    /// Returns null for any input, so a decode of RLE pixel data through the base class yields no
    /// stream.
    /// </summary>
    protected override PixelDataStream DecodePixelData(
      Stream pixelData, ImagePixelModuleIOD pixelModule, TransferSyntax tsn, PixelDataDecoderIOD parameters)
    {
      return null;
    }

    protected override PixelDataStream EncodePixelData(PixelDataStream pixelData, PixelDataEncoderIOD parameters)
    {
      return null;
    }
  }
}
