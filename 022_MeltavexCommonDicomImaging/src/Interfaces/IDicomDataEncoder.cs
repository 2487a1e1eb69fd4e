using System.IO;

namespace Meltavex.Common.DicomImaging.Interfaces
{
  /// <summary>
  /// This interface should be implemented by any class/object that needs to 
  /// implement the capability to encode a <see cref="Stream"/> object into the DICOM standard.
  /// </summary>
  public interface IDicomDataEncoder
  {
    /// <summary>
    /// The encode method should encode the input pixel data according to the DICOM standard. It should
    /// be <see cref="DicomImageFormat"/> aware; this means it should know how to export an indexed pixel
    /// format or a grayscale format to DICOM specification.
    /// </summary>
    /// <param name="stream">Input <see cref="Stream"/> object</param>
    /// <param name="parameters">Input encoding parameters</param>
    /// <returns>A <see cref="Stream"/> object (by decreasing level of preference)</returns>
    Stream Encode(Stream stream, DicomDataCodecIOD parameters);
  }
}
