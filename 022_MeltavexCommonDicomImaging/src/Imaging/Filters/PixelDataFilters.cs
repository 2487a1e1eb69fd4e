namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using System.Collections.ObjectModel;
  using System.Collections.Specialized;
  using Meltavex.Common.DicomImaging.Interfaces;
  using Meltavex.Common.DicomData;

  /// <summary>
  /// A collection of one or more filters that are all applied to the pixel data in the order
  /// set within the collection.
  /// </summary>
  public sealed class PixelDataFilters : IPixelDataFilter
  {
    private DicomFile datasetField;
    private ObservableCollection<IPixelDataFilter> filtersField;

    /// <summary>
    /// Gets/Sets the dataset to be used for parameter decision making in the contained filters.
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
          this.datasetField = value;
          foreach (var filter in this.Items)
          {
            filter.Dataset = this.datasetField;
          }
        }
      }
    }

    /// <summary>
    /// Gets the collection of pixel data filters.
    /// </summary>
    public ObservableCollection<IPixelDataFilter> Items
    {
      get
      {
        if (this.filtersField == null)
        {
          this.filtersField = new ObservableCollection<IPixelDataFilter>();
          this.filtersField.CollectionChanged += FiltersFieldCollectionChanged;
        }

        return this.filtersField;
      }
    }

    #region Public Methods

    /// <summary>
    /// Applies the set of pixel data filters to the referenced PixelDataStream, in the order
    /// in which they appear in this collection.
    /// </summary>
    /// <param name="stream">The pixel data stream to be processed through the collection of filters.</param>
    /// <returns>The final product of the collection of filters.</returns>
    public PixelDataStream Apply(PixelDataStream stream)
    {
      PixelDataStream sourceData = stream;
      foreach (IPixelDataFilter filter in this.Items)
      {
        sourceData = filter.Apply(sourceData);
      }

      return sourceData;
    }

    #endregion
    private void FiltersFieldCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.OldItems != null)
      {
        foreach (IPixelDataFilter filterOld in e.OldItems)
        {
          filterOld.Dataset = null;
        }
      }

      if (e.NewItems != null)
      {
        foreach (IPixelDataFilter filterNew in e.NewItems)
        {
          filterNew.Dataset = this.Dataset;
        }
      }
    }
  }
}
