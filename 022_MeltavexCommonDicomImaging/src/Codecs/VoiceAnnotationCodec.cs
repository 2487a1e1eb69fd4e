using System;
using System.IO;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Common.DicomImaging.Codecs
{
  /// <summary>
  /// This class implements the codec for voice-annotation. It decodes from any DICOM transfer-syntax
  /// to <see cref="Stream"/> object.
  /// </summary>
  public class VoiceAnnotationCodec : IDicomDataCodec
  {
    #region Public API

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

    #endregion
  }
}
