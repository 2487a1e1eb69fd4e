namespace Meltavex.Common.DicomImaging.Interfaces
{
  /// <summary>
  /// A codec for one kind of DICOM data (pixel data, overlays, waveforms, documents): it both
  /// decodes the data set into a <see cref="System.IO.Stream"/> and encodes a stream back.
  /// </summary>
  public interface IDicomDataCodec : IDicomDataDecoder, IDicomDataEncoder
  {
  }
}
