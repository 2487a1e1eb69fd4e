using System.IO;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomImaging.Interfaces
{
  /// <summary>
  /// This interface should be implemented by any class/object that needs to 
  /// implement the capability to decode the DICOM elements into a <see cref="Stream"/> object.
  /// </summary>
  public interface IDicomDataDecoder
  {
    /// <summary>
    /// The decode method should decode the dataset according to the DICOM standard.
    /// </summary>
    /// <param name="dataset">Input is a <see cref="DicomFile"/> object</param>
    /// <param name="parameters">Input decoding parameters. This will typical depend on the object that implements the IDicomDataCodec interface.</param>
    /// <returns>A <see cref="Stream"/>-subtype object containing the decoded data in its <see cref="Stream"/> part.</returns>
    Stream Decode(DicomFile dataset, DicomDataCodecIOD parameters);
  }
}
