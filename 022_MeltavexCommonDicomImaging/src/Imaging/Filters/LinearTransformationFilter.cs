namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using System;
  using Meltavex.Common.DicomData;
  using Meltavex.Common.DicomData.Iod;
  using static Meltavex.Common.DicomData.VrDictionary;

  /// <summary>
  /// A linear transformation describes a function of the form:
  /// y = mx + b, where m is the slope and b is the intercept.
  /// </summary>
  public partial class LinearTransformationFilter : AbstractPixelDataFilter
  {
    #region Member Variables...

    private float slopeField = 1.0f;
    private float interceptField;

    #endregion

    /// <summary>
    /// Designated constructor.
    /// </summary>
    /// <param name="slope">The linear transformation's slope.</param>
    /// <param name="intercept">The linear transformation's intercept.</param>
    public LinearTransformationFilter(float slope, float intercept)
    {
      this.Slope = slope;
      this.Intercept = intercept;
    }

    /// <summary>
    /// Gets/Sets the dataset slope.
    /// </summary>
    public float Slope
    {
      get
      {
        return this.slopeField;
      }

      set
      {
        if (value == 0)
        {
          throw new ArgumentOutOfRangeException("Slope cannot equal 0.");
        }

        this.slopeField = value;
      }
    }

    /// <summary>
    /// Gets/Sets the dataset intercept.
    /// </summary>
    public float Intercept
    {
      get
      {
        return this.interceptField;
      }

      set
      {
        this.interceptField = value;
      }
    }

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

      PixelDataStream filteredData = null;
      stream.Position = 0;

      try
      {
        if (stream.PixelDataInfo.PhotometricInterpretation == "MONOCHROME1" ||
          stream.PixelDataInfo.PhotometricInterpretation == "MONOCHROME2")
        {
          switch (stream.PixelDataInfo.PixelDataFormat)
          {
            case PixelDataFormat.Format8bppGrayScale:
              if (stream.PixelDataInfo.Signed)
              {
                filteredData = Apply8BitSigned(stream);
              }
              else
              {
                filteredData = Apply8BitUnsigned(stream);
              }

              break;
            case PixelDataFormat.Format16bppGrayScale:
              if (stream.PixelDataInfo.Signed)
              {
                filteredData = Apply16BitSigned(stream);
              }
              else
              {
                filteredData = Apply16BitUnsigned(stream);
              }

              break;
            case PixelDataFormat.FormatGrayScaleFloat:
              filteredData = ApplyToFloat(stream);
              break;
            default:
              throw new DicomDataException(
                string.Format(
                  "Unknown or unsupported PixelDataFormat: {0}.",
                  stream.PixelDataInfo.PixelDataFormat.ToString()),
                DicomDataExceptionErrorCodes.UnsupportedParameterFeature);
          }
        }
      }
      finally
      {
        if (filteredData == null)
        {
          filteredData = stream;
        }
      }

      return filteredData;
    }
  }
}
