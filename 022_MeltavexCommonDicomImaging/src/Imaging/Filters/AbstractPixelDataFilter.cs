namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using Meltavex.Common.DicomData;
  using Meltavex.Common.DicomImaging.Interfaces;

  /// <summary>
  /// Abstract class that all pixel data filters should derived from.
  /// </summary>
  public abstract class AbstractPixelDataFilter : IPixelDataFilter
  {
    private DicomFile datasetField;

    /// <summary>
    /// A common, protected, constructor for all derived concrete types.
    /// </summary>
    protected AbstractPixelDataFilter()
    {
    }

    /// <summary>
    /// All derived concrete types must implement this method, to define their
    /// intended behavior.
    /// </summary>
    /// <param name="stream">The pixel data to be processed by the filter.</param>
    /// <returns>The pixel data returned after being processed by the filter.</returns>
    public abstract PixelDataStream Apply(PixelDataStream stream);

    /// <summary>
    /// A dataset used by a pixel data filter, possibly for reading parameter values.
    /// Parameter values needed by a filter may be stored in a variety of locations
    /// and in a variety of element types (items, elements, PixelMed data sets, etc)
    /// in a dataset.
    /// </summary>
    public DicomFile Dataset
    {
      get
      {
        return this.datasetField;
      }

      set
      {
        if (this.datasetField != value)
        {
          this.OnDatasetChanging(this.datasetField);
          this.OnDatasetChanged(this.datasetField = value);
        }
      }
    }

    /// <summary>
    /// Called when the property Dataset is about to be changed, allowing
    /// member variables to be set to properly handle the forthcoming change.
    /// Overridden methods should always call the base method, in case other
    /// code has been added to the base method implementation.
    /// </summary>
    /// <param name="dataset">The dataset being changed.</param>
    protected virtual void OnDatasetChanging(DicomFile dataset)
    {
    }

    /// <summary>
    /// Called when the property Dataset has been changed, allowing
    /// member variable deaults to be restored if necessary.
    /// Overridden methods should always call the base method, in case other
    /// code has been added to the base method implementation.
    /// </summary>
    /// <param name="dataset">The dataset that has been changed.</param>
    protected virtual void OnDatasetChanged(DicomFile dataset)
    {
    }
  }
}
