/*
 * Lists the output formats a PixelDataStream can carry; UncompressedCodec sets a PixelDataFormat
 * value from the target transfer syntax when encoding.
 */
using System;
using Meltavex.Common.DicomImaging.Imaging;

namespace Meltavex.Common.DicomImaging.Imaging
{
  /// <summary>
  /// This enumeration specifies the data output formats of the <see cref="PixelDataStream"/>.
  /// </summary>
  [Flags]
  public enum PixelDataFormat : int
  {
    /// <summary>
    /// Unknown is zero, which is the default value of any field of this enum type and, under Flags,
    /// means no flag is set.
    /// </summary>
    Unknown = 0x000000,
    FormatDicomLittleEndian = 0x000001,
    FormatDicomBigEndian = 0x000002,
    FormatDicomJpeg = 0x000003,
    FormatDicomJpeg2000 = 0x000004,
    FormatDicomJpeg2000Lossless = 0x000005,
    FormatDicomRleLossless = 0x000006,
    Format1bppMask = 0x000007,
    Format8bppGrayScale = 0x000008,
    Format16bppGrayScale = 0x101004,
    Format24bppRgb = 0x021808,
    Format24bppBgr = 0x021809,
    Format32bppArgb = 0x26200A,
    Format32bppAbgr = 0x26200B,
    Format48bppRgb = 0x10300C,
    Format48bppBgr = 0x10300D,
    Format64bppArgb = 0x34400D,
    Format64bppAbgr = 0x34400E,
    FormatGrayScaleFloat = 0x34400F
  }
}
