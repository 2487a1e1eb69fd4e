/*
 * Converts MONOCHROME1 pixel data to MONOCHROME2 by inverting each stored sample against the
 * stream's maximum sample value. Apply picks a helper by bytes per pixel and sign, then relabels
 * the photometric interpretation on the stream the helper returned. The unsigned 8-bit helper
 * writes into the input buffer in place and recomputes the stored pixel value range, skipping
 * masked pixels.
 */
namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using System;

  /// <summary>
  /// A filter the will convert a MONOCHROME1 pixel data stream into a
  /// MONCHROME2 pixel data stream.
  /// </summary>
  public partial class Monochrome1ToMonochrome2Filter : AbstractPixelDataFilter
  {
    /// <summary>
    /// The main apply method.
    /// </summary>
    /// <param name="stream">The pixel data to be processed by the filter.</param>
    /// <returns>The pixel data returned after being processed by the filter.</returns>
    public override PixelDataStream Apply(PixelDataStream stream)
    {
      if (stream == null)
      {
        throw new ArgumentNullException("stream");
      }

      stream.Position = 0;
      PixelDataStream filteredData = null;

      try
      {
        // Other interpretations, and pixel sizes other than 1 or 2 bytes, leave filteredData null,
        // so the stream is returned unchanged.
        if (stream.PixelDataInfo.PhotometricInterpretation == "MONOCHROME1")
        {
          switch (stream.PixelDataInfo.BytesPerPixel)
          {
            case 1:
              if (stream.PixelDataInfo.Signed)
              {
                filteredData = Apply8BitSigned(stream);
              }
              else // Not signed...
              {
                filteredData = Apply8BitUnsigned(stream);
              }

              break;
            case 2:
              if (stream.PixelDataInfo.Signed)
              {
                filteredData = Apply16BitSigned(stream);
              }
              else // Not signed...
              {
                filteredData = Apply16BitUnsigned(stream);
              }

              break;
          }
        }
      }
      finally
      {
        // Relabels only when a helper returned a stream; if a helper threw, filteredData stays
        // null and nothing is relabelled.
        if (filteredData != null)
        {
          filteredData.PixelDataInfo.PhotometricInterpretation = "MONOCHROME2";
        }
      }

      // Returns the input itself; the 8-bit unsigned helper below inverts it in place and returns
      // that same object.
      return stream;
    }
    #region Private Helper Methods...
    private unsafe PixelDataStream Apply8BitUnsigned(PixelDataStream stream)
    {
      int maximumSampleValue = stream.PixelDataInfo.MaximumSampleValue;
      uint rows = stream.PixelDataInfo.Rows;
      uint columns = stream.PixelDataInfo.Columns;
      int largestStoredPixelValue = stream.PixelDataInfo.LargestStoredPixelValue;
      int smallestStoredPixelValue = stream.PixelDataInfo.SmallestStoredPixelValue;
      fixed (byte* ptrStart = stream.GetBuffer())
      {
        byte* currentInputPointer = ptrStart;
        if (stream.Mask == null)
        {
          // Inverts each sample in place; for example, with a maximum of 255 a stored 40 becomes
          // 215.
          for (int i = 0; i < rows * columns; ++i)
          {
            *currentInputPointer = (byte)(maximumSampleValue - *currentInputPointer);
            // The variable named largest keeps the running minimum, starting from the old largest
            // value, and the one named smallest keeps the running maximum; the write-back below
            // assigns each to the opposite property.
            if (*currentInputPointer < largestStoredPixelValue)
            {
              largestStoredPixelValue = *currentInputPointer;
            }

            if (*currentInputPointer > smallestStoredPixelValue)
            {
              smallestStoredPixelValue = *currentInputPointer;
            }

            ++currentInputPointer;
          }
        }
        else
        {
          fixed (byte* ptrMask = stream.Mask.GetBuffer())
          {
            byte* currentMaskPointer = ptrMask;
            for (int i = 0; i < rows * columns; ++i)
            {
              *currentInputPointer = (byte)(maximumSampleValue - *currentInputPointer);
              // Every sample is inverted, but only pixels whose mask byte is 0 count toward the
              // new range.
              if (*currentMaskPointer == 0)
              {
                if (*currentInputPointer < largestStoredPixelValue)
                {
                  largestStoredPixelValue = *currentInputPointer;
                }

                if (*currentInputPointer > smallestStoredPixelValue)
                {
                  smallestStoredPixelValue = *currentInputPointer;
                }
              }

              ++currentInputPointer;
              ++currentMaskPointer;
            }
          }
        }
      }

      // Cross-assigned because inversion swaps which end of the range each tracker holds.
      stream.PixelDataInfo.SmallestStoredPixelValue = largestStoredPixelValue;
      stream.PixelDataInfo.LargestStoredPixelValue = smallestStoredPixelValue;

      return stream;
    }
 #endregion
  }
}
