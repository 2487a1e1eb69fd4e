using System;
using Meltavex.Common.DicomImaging.Imaging.Analysis;

namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  /// <summary>
  /// A filter that applies a histogram expansion to a referenced pixel data stream.
  /// </summary>
  public partial class HistogramExpansionRampFilter : AbstractPixelDataFilter
  {
    private short slopeSignField = 0;

    /// <summary>
    /// Gets/Sets an indication as to whether the transform should appear to move left or right.
    /// 0 (the default) indicates no change to the plot and no need to do a transform.  1
    /// is a flipping of the plot in the X-axis.  -1 mean no plot flip.
    /// </summary>
    public short SlopeSign
    {
      get { return this.slopeSignField; }
      set 
      {
        if (value != -1 && value != 0 && value != 1)
          throw new ArgumentOutOfRangeException(string.Format("value must be equal to: -1, 0 or 1: {0}",value));

        if (value == -1)
          this.slopeSignField = 1;
        else if (value == 1)
          this.slopeSignField = -1;
        else
          this.slopeSignField = 0;
      }
    }

    /// <summary>
    /// Expands the source bins via a linear ramping function.
    /// </summary>
    /// <param name="sourceBins">The source set of bins to be expanded.</param>
    /// <returns>The expanded bins.</returns>
    private HistogramBinCollection ExpandSourceBins(HistogramBinCollection sourceBins)
    {
      HistogramBinCollection destinationBins = new HistogramBinCollection(sourceBins.MinimumBinValue, sourceBins.MaximumBinValue);

      int smallestStoredValue = sourceBins.SmallestStoredValue;
      int largestStoredValue = sourceBins.LargestStoredValue;
      int maximumBinValue = sourceBins.MaximumBinValue;

      int i = smallestStoredValue + 1;
      double sum = 0;
      while (i <= largestStoredValue)
      {
        sum += (sourceBins[i-1].Count + sourceBins[i].Count) / 2d;
        destinationBins[i].SetCount((uint)(sum + 0.5));

        ++i;
      }

      i = largestStoredValue + 1;
      while (i < maximumBinValue)
      {
        destinationBins[i].SetCount(destinationBins[i-1].Count);
        ++i;
      }

      return destinationBins;
    }
  }
}
