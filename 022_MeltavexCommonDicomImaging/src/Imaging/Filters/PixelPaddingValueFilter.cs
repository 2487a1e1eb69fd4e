namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using System;
  using Meltavex.Common.DicomData;
  using Meltavex.Common.DicomData.Iod;
  using static Meltavex.Common.DicomData.VrDictionary;

  /// <summary>
  /// A filter that expands the mono-chromatic values in the range 0x0000 thru 0x000F
  /// (see DICOM standard Section C.7.5.1.1.2).
  /// </summary>
  public partial class PixelPaddingValueFilter : AbstractPixelDataFilter
  {
    private int paddingValueField;
    private int paddingMinimumStoredLimitField;
    private int pixelPaddingValueField;
    private bool doSomethingField;

    /// <summary>
    /// Gets/Sets the pixel padding value reported by the stream's dataset model.
    /// </summary>
    public int PaddingValue
    {
      get
      {
        return this.pixelPaddingValueField;
      }

      set
      {
        this.pixelPaddingValueField = value;
      }
    }

    /// <summary>
    /// Main apply method.
    /// </summary>
    /// <param name="stream">The pixel data to be processed by the filter.</param>
    /// <returns>The pixel data returned after being processed by the filter.</returns>
    public override PixelDataStream Apply(PixelDataStream stream)
    {
      if (stream == null)
      {
        throw new ArgumentNullException("stream");
      }

      PixelDataStream result = null;

      try
      {
        // Is this a filter that will do something?
        if (this.doSomethingField)
        {
          // Only support MONOCHROME1 and MONOCHROME2
          if (stream.PixelDataInfo.PhotometricInterpretation == "MONOCHROME1" ||
            stream.PixelDataInfo.PhotometricInterpretation == "MONOCHROME2")
          {
            switch (stream.PixelDataInfo.PixelDataFormat)
            {
              case PixelDataFormat.Format8bppGrayScale:
                if (stream.PixelDataInfo.Signed)
                {
                  result = Apply8BitSigned(stream);
                }
                else // Not Signed...
                {
                  result = Apply8BitUnsigned(stream);
                }

                break;
              case PixelDataFormat.Format16bppGrayScale:
                if (stream.PixelDataInfo.Signed)
                {
                  result = Apply16BitSigned(stream);
                }
                else // Not Signed...
                {
                  result = Apply16BitUnsigned(stream);
                }

                break;
              default:
                throw new DicomDataException(
                  string.Format("Unknown or unsupported PixelDataFormat: {0}.",
                  stream.PixelDataInfo.PixelDataFormat.ToString()),
                  DicomDataExceptionErrorCodes.UnsupportedParameterFeature);
            }
          }
        }
      }
      finally
      {
        if (result == null)
        {
          result = stream;
        }
      }

      return result;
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

      this.doSomethingField = false;
      this.paddingValueField = 0;
      this.paddingMinimumStoredLimitField = 0;

      if (dataset != null)
      {
        ImagePixelModuleIOD imagePixelModule = new ImagePixelModuleIOD(dataset.DataSet);
        imagePixelModule.Owned = false;
        bool isSigned = imagePixelModule.PixelRepresentation == 1;
        if (imagePixelModule.PhotometricInterpretation == "MONOCHROME1" ||
          imagePixelModule.PhotometricInterpretation == "MONOCHROME2")
        {
          GeneralEquipmentModuleIOD equipmentModule = new GeneralEquipmentModuleIOD(dataset.DataSet);
          equipmentModule.Owned = false;

          // Values in this range get mapped to the image minimum value
          if (equipmentModule.BaseElementList.Exists(Tags.PixelPaddingValue))
          {
            // It's possible that this actually ends outside the range of valid pixel sample values...
            if (equipmentModule.PixelPaddingValue <= imagePixelModule.SmallestImagePixelValue ||
              equipmentModule.PixelPaddingValue >= imagePixelModule.LargestImagePixelValue)
            {
              // We could have negative numbers here, need to be careful...
              int paddingVal = isSigned ? (int)(short)equipmentModule.PixelPaddingValue : (int)(ushort)equipmentModule.PixelPaddingValue;
              this.paddingValueField = paddingVal;
              this.paddingMinimumStoredLimitField = paddingVal;
              this.pixelPaddingValueField = CalculatePaddingValue(isSigned, (uint)imagePixelModule.BitsStored, imagePixelModule.PhotometricInterpretation);
              this.doSomethingField = true;
              if (imagePixelModule.BaseElementList.Exists(Tags.PixelPaddingRangeLimit))
              {
                // 0028-0121 is only supported for an image that includes 0028-0120...
                if (imagePixelModule.PixelPaddingRangeLimit <= imagePixelModule.SmallestImagePixelValue ||
                  imagePixelModule.PixelPaddingRangeLimit >= imagePixelModule.LargestImagePixelValue)
                {
                  this.paddingMinimumStoredLimitField = imagePixelModule.PixelPaddingRangeLimit;
                }
              }
            }

            imagePixelModule.Dispose();
            imagePixelModule = null;
          }

          equipmentModule.Dispose();
          equipmentModule = null;
        }
      }
    }
    /// <summary>
    /// Calculates the padding value given rules defined by DICOM in an arbitrary
    /// situation.
    /// </summary>
    /// <param name="isSigned">A flag, true or false, indicating whether the source should be treated as a signed value.</param>
    /// <param name="bitsStored">A value indicating the number of bits used to store the padding value.</param>
    /// <param name="photometricInterpretation">
    /// DICOM has different rules for determining the polarity of a padding value.
    /// These are driven from Photometric Interpretation (MONOCHROME1 vs. MONOCHROME2).
    /// </param>
    /// <returns>The calculated padding value.</returns>
    private int CalculatePaddingValue(bool isSigned, uint bitsStored, string photometricInterpretation)
    {
      int result = 0;

      if (isSigned)
      {
        // Signed images...
        if (photometricInterpretation == "MONOCHROME1")
        {
          result = (short)((1 << (int)bitsStored - 1) - 1);
        }
        else if (photometricInterpretation == "MONOCHROME2")
        {
          result = (short)(-(1 << (int)bitsStored - 1));
        }
      }
      else
      {
        // Unsigned images...
        if (photometricInterpretation == "MONOCHROME1")
        {
          result = (ushort)((1 << (int)bitsStored) - 1);
        }
      }

      return result;
    }
    #endregion
  }
}
