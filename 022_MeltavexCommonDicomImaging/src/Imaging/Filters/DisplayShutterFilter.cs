namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using Meltavex.Common.DicomData;

  /// <summary>
  /// A filter to apply DICOM display shutter to a pixel data stream.
  /// </summary>
  public class DisplayShutterFilter : AbstractPixelDataFilter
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
        throw new System.ArgumentNullException("stream");
      }

      stream.Position = 0;

      return stream;
    }

    #region AbstractPixelDataFilter Members

    /// <summary>
    /// Called when the property Dataset has been changed, allowing
    /// member variable deaults to be restored if necessary.
    /// </summary>
    /// <param name="dataset">The dataset that has been changed.</param>
    protected override void OnDatasetChanged(DicomFile dataset)
    {
      // Always call the base method, in case other code has been added
      base.OnDatasetChanged(dataset);
    }

    #endregion
  }
}
