namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  /// <summary>
  /// A filter that applies a histogram expansion to a referenced pixel data stream.
  /// </summary>
  public partial class HistogramExpansionExFilter : AbstractPixelDataFilter
  {
    private double normalSlope = 2;
    private double taperSlope = 0.2;
    private double center;

    /// <summary>
    /// Gets/Sets the center of the transform as a ratio of pixel value to maximum
    /// pixel value.  Values should be in the range [0,1].
    /// </summary>
    public double Center
    {
      get { return this.center; }
      set { this.center = value; }
    }

    /// <summary>
    /// The slope used before the clipping point in the transform.  A value
    /// of 1 will mean no change will be applied to the first part of the found.
    /// </summary>
    public double Slope
    {
      get { return this.normalSlope; }
      set { this.normalSlope = value; }
    }

    /// <summary>
    /// The slope used after the clipping point in the transform.  A value
    /// of 0 will completely clip all remaining intensities in the range to
    /// maximum.
    /// </summary>
    public double TaperSlope
    {
      get { return this.taperSlope; }
      set { this.taperSlope = value; }
    }
  }
}
