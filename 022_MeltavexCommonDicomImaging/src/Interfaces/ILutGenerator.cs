using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomImaging.Imaging;
using Meltavex.Common.DicomImaging.Imaging.Analysis;

namespace Meltavex.Common.DicomImaging.Interfaces
{
  /// <summary>
  /// LUT generation interface
  /// </summary>
  public interface ILutGenerator
  {
    /// <summary>
    /// Generate an LUT
    /// </summary>
    /// <param name="inputRange">Input range of values</param>
    /// <returns>8-bit (two-dimensional for linearity) unsigned LUT values</returns>
    byte[,] Generate8BitLut(NumericRange inputRange);
    /// <summary>
    /// Generate an LUT
    /// </summary>
    /// <param name="inputRange">Input range of values</param>
    /// <returns>16-bit (two-dimensional for linearity) signed or unsigned LUT values</returns>
    ushort[,] Generate16BitLut(NumericRange inputRange);
  }
}
