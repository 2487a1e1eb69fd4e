namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using System;

  /// <summary>
  /// A filter that applies a histogram expansion to a referenced pixel data stream.
  /// </summary>
  public partial class HistogramExpansionFilter : AbstractPixelDataFilter
  {
    private double range = 100;

    /// <summary>
    /// Gets the expansion range.  Valid values are in the range [0.0 thru 100.0] percent.
    /// </summary>
    public double Range
    {
      get { return this.range; }
      set
      {
        if (value > 100)
          throw new ArgumentOutOfRangeException("value must be in the range 0 - 100.");

        this.range = value;
      }
    }
  }
}
