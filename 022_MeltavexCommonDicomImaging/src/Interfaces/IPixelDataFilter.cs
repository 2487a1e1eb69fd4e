using Meltavex.Common.DicomData;
using Meltavex.Common.DicomImaging.Imaging;

namespace Meltavex.Common.DicomImaging.Interfaces
{
  /// <summary>
  /// Simple interface for pixel data filters. Allows <see cref="PixelDataStream"/> objects to rip the same level
  /// of filtering.
  /// </summary>
  public interface IPixelDataFilter
  {
    /// <summary>
    /// Gets or sets the <see cref="DicomFile"/> to which pixel data belongs to.
    /// </summary>
    DicomFile Dataset { get; set; }

    /// <summary>
    /// Applies the filter on a <see cref="PixelDataStream"/> instance.
    /// </summary>
    /// <param name="stream">The input stream</param>
    /// <returns>A <see cref="PixelDataStream"/> object that contains the filtered data</returns>
    PixelDataStream Apply(PixelDataStream stream);
  }
}
