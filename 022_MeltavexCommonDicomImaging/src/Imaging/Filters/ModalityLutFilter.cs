namespace Meltavex.Common.DicomImaging.Imaging.Filters
{
  using System;
  using Meltavex.Common.DicomData;
  using Meltavex.Common.DicomData.Iod;
  using static Meltavex.Common.DicomData.VrDictionary;

  /// <summary>
  /// A filter that represents a modality look-up table as defined in the DICOM standard.
  /// </summary>
  public partial class ModalityLutFilter : AbstractPixelDataFilter
  {
    #region Constants
    /// <summary>
    /// Indicating constant for the number of palette entries associated with the
    /// LUTDescriptor DICOM tag.
    /// </summary>
    public const int NumberOfPaletteEntries = 0;

    /// <summary>
    /// Indicating constant for the first stored pixel value mapped associated with the
    /// LUTDescriptor DICOM tag.
    /// </summary>
    public const int FirstStoredPixelValueMapped = 1;

    /// <summary>
    /// Indicating constant for the LUT bits allocated associated with the
    /// LUTDescriptor DICOM tag.
    /// </summary>
    public const int LutBitsAllocated = 2;
    #endregion

    private double rescaleSlope = 1;
    private double rescaleIntercept;
    private ushort lutNumberOfEntries;
    private ushort lutFirstStoredPixelValueMapped;
    private ushort lutLastStoredPixelValueMapped;
    private ushort lutDepth;
    private ushort[] lutData;
    private bool doStuff;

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

      try
      {
        if (this.doStuff)
        {
          if (stream.PixelDataInfo.PhotometricInterpretation == "MONOCHROME1" ||
            stream.PixelDataInfo.PhotometricInterpretation == "MONOCHROME2")
          {
            switch (stream.PixelDataInfo.PixelDataFormat)
            {
              case PixelDataFormat.Format8bppGrayScale:
                if (stream.PixelDataInfo.Signed)
                {
                  if (this.lutData == null)
                  {
                    filteredData = Apply8BitSigned(stream);
                  }
                  else
                  {
                    filteredData = Apply8BitSignedWithLut(stream);
                  }
                }
                else
                {
                  if (this.lutData == null)
                  {
                    filteredData = Apply8BitUnsigned(stream);
                  }
                  else
                  {
                    filteredData = Apply8BitUnsignedWithLut(stream);
                  }
                }

                break;
              case PixelDataFormat.Format16bppGrayScale:
                if (stream.PixelDataInfo.Signed)
                {
                  if (this.lutData == null)
                  {
                    filteredData = Apply16BitSigned(stream);
                  }
                  else
                  {
                    filteredData = Apply16BitSignedWithLut(stream);
                  }
                }
                else
                {
                  if (this.lutData == null)
                  {
                    filteredData = Apply16BitUnsigned(stream);
                  }
                  else
                  {
                    filteredData = Apply16BitUnsignedWithLut(stream);
                  }
                }

                break;
              default:
                throw new DicomDataException(
                  string.Format("Unknown or unsupported PixelDataFormat: {0}.",
                    stream.PixelDataInfo.PixelDataFormat.ToString()), DicomDataExceptionErrorCodes.UnsupportedParameterFeature);
            }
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

      this.rescaleSlope = 1d;
      this.rescaleIntercept = 0d;
      this.lutNumberOfEntries = 0;
      this.lutFirstStoredPixelValueMapped = 0;
      this.lutLastStoredPixelValueMapped = 0;
      this.lutDepth = 0;
      this.lutData = null;
      this.doStuff = false;

      if (dataset != null)
      {
        ImagePixelModuleIOD imagePixelModule = new ImagePixelModuleIOD(dataset.DataSet);
        imagePixelModule.Owned = false;
        if (imagePixelModule.PhotometricInterpretation == "MONOCHROME1" ||
            imagePixelModule.PhotometricInterpretation == "MONOCHROME2")
        {
          // Look-Up table stuff...  start with the simplest transformation...
          bool didSomething = true;
          ModalityLUTModuleIOD modalityLutModule = new ModalityLUTModuleIOD(dataset.DataSet);
          modalityLutModule.Owned = false;

          if (modalityLutModule.BaseElementList.Exists(Tags.RescaleIntercept))
          {
            this.rescaleIntercept = (double)modalityLutModule.RescaleIntercept;
            didSomething = false;
            this.doStuff = true;
          }

          if (modalityLutModule.BaseElementList.Exists(Tags.RescaleSlope))
          {
            this.rescaleSlope = (double)modalityLutModule.RescaleSlope;
            didSomething = false;
            this.doStuff = true;
          }

          if (didSomething)
          {
            if (modalityLutModule.LUTDescriptor.Count > 0)
            {
              this.lutNumberOfEntries = (ushort)modalityLutModule.LUTDescriptor[ModalityLutFilter.NumberOfPaletteEntries];
              this.lutFirstStoredPixelValueMapped = (ushort)modalityLutModule.LUTDescriptor[ModalityLutFilter.FirstStoredPixelValueMapped];
              this.lutDepth = (ushort)modalityLutModule.LUTDescriptor[ModalityLutFilter.LutBitsAllocated];
            }

            if (modalityLutModule.Exists(Tags.LutData))
            {
              this.lutData = this.ReadLutData(modalityLutModule, dataset.MetaData.Tsn, Tags.LutData, Tags.LutDescriptor);
              this.doStuff = true;
            }

            this.lutLastStoredPixelValueMapped = (ushort)(this.lutFirstStoredPixelValueMapped + this.lutNumberOfEntries - 1);
          }

          modalityLutModule.Dispose();
          modalityLutModule = null;
        }
      }
    }
    #endregion
    /// <summary>
    /// Reads the raw LUT values from a LUT Descriptor Modality LUT.
    /// </summary>
    /// <param name="modalityLut">The DICOM modality LUT IOD.</param>
    /// <param name="currentTransferSyntax">The DICOM Transfer Syntax model used by the Modality LUT.</param>
    /// <param name="dataTag">The tag that identifies the LUT data element.</param>
    /// <param name="descriptorTag">The tag that identifies the LUT Descriptor element.</param>
    /// <returns>An unsigned short array holding the raw Modality LUT values.</returns>
    private ushort[] ReadLutData(ModalityLUTModuleIOD modalityLut, TransferSyntax currentTransferSyntax, Tags dataTag, Tags descriptorTag)
    {
      Element lutDescriptor = modalityLut.BaseElementList.Get(descriptorTag);
      ushort numberOfEntries = 0;
      if (lutDescriptor.VR == VR.US)
      {
        numberOfEntries = (ushort)lutDescriptor.GetValue(ModalityLutFilter.NumberOfPaletteEntries);
      }
      else
      {
        numberOfEntries = (ushort)(short)lutDescriptor.GetValue(ModalityLutFilter.NumberOfPaletteEntries);
      }

      if (numberOfEntries == 0)
      {
        numberOfEntries = ushort.MaxValue;
      }

      ushort[] lutData = new ushort[numberOfEntries];

      Element lutaData = modalityLut.BaseElementList.Get(dataTag);
      if (lutaData.VR == VR.US)
      {
        int i = -1;
        int j = 0;
        while (j < lutaData.VM && j < lutData.Length)
        {
          ushort lutEntry = (ushort)lutaData.GetValue(j);
          lutData[++i] = lutEntry;
          ++j;
        }
      }
      else
      {
        System.IO.Stream lutDataStream = (System.IO.Stream)lutaData.GetValue(0);
        lutDataStream.Position = 0;
        StreamReader dataStreamReader = new StreamReader(lutDataStream, currentTransferSyntax);

        int i = 0;
        while (i < numberOfEntries)
        {
          ushort lutEntry = dataStreamReader.ReadUInt16();
          lutData[i] = lutEntry;

          ++i;
        }
      }

      return lutData;
    }
  }
}
