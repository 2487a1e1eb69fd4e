using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomImaging.Interfaces;
using System.IO;

namespace Meltavex.Common.DicomImaging.Codecs
{
  /// <summary>
  /// This class implements the codec for waveform. It decodes from any DICOM transfer-syntax
  /// to a custom <see cref="WaveformDataStream"/> object.
  /// </summary>
  public class WaveformCodec : IDicomDataCodec
  {
    /// <summary>
    /// Checks both arguments for null and then returns null, producing no stream.
    /// </summary>
    public Stream Decode(DicomFile dataset, DicomDataCodecIOD parameters)
    {
      if (dataset == null) { throw new ArgumentNullException("dataset"); }
      if (parameters == null) { throw new ArgumentNullException("parameters"); }

      return null;
    }

    /// <summary>
    /// Checks both arguments for null and then returns null, producing no stream.
    /// </summary>
    public Stream Encode(Stream stream, DicomDataCodecIOD parameters)
    {
      if (stream == null) { throw new ArgumentNullException("stream"); }
      if (parameters == null) { throw new ArgumentNullException("parameters"); }

      return null;
    }
  }
}
