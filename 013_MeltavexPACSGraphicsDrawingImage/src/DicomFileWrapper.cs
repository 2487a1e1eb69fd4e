/*
 * Adapts one frame of a DICOM image to the IImage interface. The data comes from a caller-supplied
 * DicomFile, a file path or a memory stream. Load parses the document on first use and fills the
 * inherited _pixelInfo, _pixelRegion and _pixelOrientation from the dataset's modules for the
 * chosen frame. GetPixelStream then decodes that frame's pixels through a chain of filters and
 * crops them to the region set by Load, so Load should run first. ReleaseMemory, KeepInMemory and
 * DisposeManaged govern when the parsed document is freed.
 */
#region

using System;
using System.IO;
using System.Text;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomImaging;
using Meltavex.Common.DicomImaging.Codecs;
using Meltavex.Common.DicomImaging.Imaging;
using Meltavex.Common.DicomImaging.Imaging.Filters;
using Meltavex.Common.DicomImaging.Interfaces;
using Meltavex.PACS.Graphics.Drawing;

#endregion

namespace Meltavex.PACS.Graphics.Drawing.ImageLoader
{
 public class
  DicomFileWrapper : DicomBaseWrapper, IImage
 {
  /// <summary>
  /// Zero-based frame index passed to every module reader and to the pixel decoder; it stays 0
  /// unless given to the DicomFile constructor.
  /// </summary>
  private int _frame;

  private bool _isLoaded;
  private string filePath;
  private MemoryStream memoryStream;
  private bool keepInMemory;
  /// <summary>
  /// Doc returns the primary file, falling back to the secondary one; the secondary is the private
  /// in-memory copy made by KeepInMemory.
  /// </summary>
  private DicomFile primaryDicomFile, secondaryDicomFile;
  /// <summary>
  /// Cleared only when the caller supplies the DicomFile, so ReleaseMemory never disposes a
  /// document this wrapper does not own.
  /// </summary>
  private bool isDocPrivate = true;

  public DicomFileWrapper(DicomFile dicomFile, int frame)
  {
   primaryDicomFile = dicomFile;
   _frame = frame;
   isDocPrivate = false;
  }

  public DicomFileWrapper(string path)
  {
   filePath = path;
  }

  public DicomFileWrapper(MemoryStream stream)
  {
   memoryStream = stream;
  }

  #region Estimate Memory Size

  /// <summary>
  /// Tries cheaper and less exact sources in turn: uncompressed frame size from the parsed dataset,
  /// then the open file stream's length, then the file length on disk, then the memory stream's
  /// length, else 0.
  /// </summary>
  public override long GetMemorySize()
  {
   if (primaryDicomFile != null && primaryDicomFile.DataSet != null)
   {
    var img = new ImagePixelModuleIOD(primaryDicomFile.DataSet);
    // For example, 512 columns × 512 rows × 1 sample × (16 / 8) gives 524,288 bytes; integer
    // division makes BitsAllocated below 8 yield 0.
    return img.Columns * img.Rows * img.SamplesPerPixel * (img.BitsAllocated / 8);
   }
   if (primaryDicomFile != null && primaryDicomFile.FileStream != null && primaryDicomFile.FileStream.CanSeek &&
       primaryDicomFile.FileStream.Length > 0)
   {
    return primaryDicomFile.FileStream.Length;
   }
   if (filePath != null)
   {
    var fileinfo = new FileInfo(filePath);
    return fileinfo.Length;
   }
   if (memoryStream != null)
   {
    return memoryStream.Length;
   }
   return 0;
  }

  #endregion Estimate Memory Size

  #region Load and Dispose methods

  protected override void DisposeManaged()
  {
   // Cleared before releasing memory so the disposal path runs regardless of an earlier
   // KeepInMemory call.
   keepInMemory = false;
   ReleaseMemory();

   if (secondaryDicomFile != null)
   {
    secondaryDicomFile.Dispose();
    secondaryDicomFile = null;
   }
   base.DisposeManaged();
  }

  public override void ReleaseMemory()
  {
   // The setter only replaces the primary reference, so after release Doc may still return the
   // secondary copy.
   if (isDocPrivate && Doc != null)
   {
    Doc.Dispose();
    Doc = null;
   }
   if (memoryStream != null)
   {
    memoryStream.Dispose();
    memoryStream = null;
   }
  }

  public DicomFile Doc
  {
   get { return primaryDicomFile ?? secondaryDicomFile; }
   private set { primaryDicomFile = value; }
  }

  /// <summary>
  /// Set that this pixel does not require its memory to be released even if allowed by ReleaseMemory()
  /// </summary>
  public override void KeepInMemory()
  {
   keepInMemory = true;

   // Saves the primary document to a fresh stream and re-reads it, giving an independent copy that
   // ReleaseMemory does not dispose; it is created at most once.
   if (keepInMemory && secondaryDicomFile == null && primaryDicomFile != null)
   {
    var copyStream = new MemoryStream();
    primaryDicomFile.Save(copyStream);
    // The stream is rewound because Save leaves the position at the end and FromStream reads from
    // the current position.
    copyStream.Seek(0, SeekOrigin.Begin);

    secondaryDicomFile = DicomFile.FromStream(copyStream);
   }
  }

  /// <summary>
  /// Returns 0 when the tag is missing, the value is neither a string nor a stream, or stream text
  /// fails to parse; a string value goes through float.Parse, which throws on malformed text.
  /// </summary>
  private float GetFloatFromDicomTag(ElementList dicomDataSet, VrDictionary.Tags tag, int valueNumber)
  {
   var element = dicomDataSet.Get(tag);
   if (element != null)
   {
    var value = element.GetValue(valueNumber);
    if (value is string)
    {
     return float.Parse((string)value);
    }
    if (value is MemoryStream)
    {
     var memoryStreamTemp = (MemoryStream)value;
     if (memoryStreamTemp != null && memoryStreamTemp.Length > 0)
     {
      var stringBytes = new byte[memoryStreamTemp.Length];
      // Stream-valued elements carry raw bytes, which are decoded as ASCII text before parsing.
      memoryStreamTemp.Read(stringBytes, 0, (int)memoryStreamTemp.Length);

      using (var byteStream = new MemoryStream(stringBytes, 0, stringBytes.Length))
      {
       using (var reader = new System.IO.StreamReader(byteStream, Encoding.ASCII, true))
       {
        float result;
        if (float.TryParse(reader.ReadToEnd(), out result))
        {
         return result;
        }
       }
      }
     }
    }
   }
   return 0;
  }

  public override bool Load()
  {
   // Load is idempotent: once it succeeds, later calls return immediately and keep the earlier
   // metadata.
   if (_isLoaded)
   {
    return true;
   }

   if (Doc == null)
   {
    // A file path takes precedence over a memory stream when both are set; an existing Doc skips
    // both.
    if (!String.IsNullOrEmpty(filePath))
    {
     Doc = DicomFile.FromFile(filePath);
    }
    else if (memoryStream != null)
    {
     Doc = DicomFile.FromStream(memoryStream);
    }
   }

   if (Doc == null)
   {
    return false;
   }

   var pm = new ImagePixelModuleIOD(Doc.DataSet) { CurrentFrame = _frame };
   var pp = new ImagePlaneModuleIOD(Doc.DataSet) { CurrentFrame = _frame };
   var gs = new GeneralSeriesModuleIOD(Doc.DataSet) { CurrentFrame = _frame };
   var gi = new GeneralImageModuleIOD(Doc.DataSet) { CurrentFrame = _frame };
   var mlut = new ModalityLUTModuleIOD(Doc.DataSet) { CurrentFrame = _frame };
   var vlut = new VOILUTModuleIOD(Doc.DataSet) { CurrentFrame = _frame };
   var gep = new GeneralEquipmentModuleIOD(Doc.DataSet) { CurrentFrame = _frame };
   var foi = new FrameOfReferenceModuleIOD(Doc.DataSet) { CurrentFrame = _frame };

   if (vlut.WindowCenter.Count > 0)
   {
    _pixelInfo.WindowCenter = float.Parse((string)vlut.WindowCenter.BaseElement.GetValue(0));
   }
   if (vlut.WindowWidth.Count > 0)
   {
    _pixelInfo.WindowWidth = float.Parse((string)vlut.WindowWidth.BaseElement.GetValue(0));
   }
   // A zero slope is treated as absent and replaced by the identity mapping (slope 1, intercept
   // 0).
   if (mlut.RescaleSlope != 0)
   {
    _pixelInfo.RescaleSlope = (float)mlut.RescaleSlope;
    _pixelInfo.RescaleIntercept = (float)mlut.RescaleIntercept;
   }
   else
   {
    _pixelInfo.RescaleSlope = 1.0f;
    _pixelInfo.RescaleIntercept = 0;
   }

   _pixelInfo.SeriesUID = (string)gs.SeriesInstanceUID;
   _pixelInfo.PresentationId = _pixelInfo.SeriesUID;

   _pixelRegion.X2 = pm.Columns;
   _pixelRegion.Y2 = pm.Rows;

   // Falls back to the series UID when the frame of reference UID is blank, so images still group
   // by series.
   _pixelOrientation.FrameOfReferenceUID = (string)(string.IsNullOrWhiteSpace((string)foi.FrameOfReferenceUID) ? gs.SeriesInstanceUID : foi.FrameOfReferenceUID);
   _pixelOrientation.ColSpacing = (float)pp.PixelSpacing.ColumnSpacing;
   _pixelOrientation.RowSpacing = (float)pp.PixelSpacing.RowSpacing;
   _pixelOrientation.ImageOrientationX = new Vector3((float)pp.ImageOrientationPatient.RowX, (float)pp.ImageOrientationPatient.RowY,
    (float)pp.ImageOrientationPatient.RowZ);
   _pixelOrientation.ImageOrientationY = new Vector3((float)pp.ImageOrientationPatient.ColumnX,
    (float)pp.ImageOrientationPatient.ColumnY, (float)pp.ImageOrientationPatient.ColumnZ);

   // A missing or unreadable image position leaves ImagePosition at its previous value instead of
   // aborting the load.
   try
   {
    _pixelOrientation.ImagePosition = new Vector3((float)pp.ImagePositionPatient.X, (float)pp.ImagePositionPatient.Y,
     (float)pp.ImagePositionPatient.Z);
   }
   catch (Exception)
   {
   }
   _pixelOrientation.SliceThickness = (float)pp.SliceThickness;
   _pixelOrientation.SliceSpacing = GetFloatFromDicomTag(Doc.DataSet, VrDictionary.Tags.SpacingBetweenSlices, 0);

   Meltavex.Dicom.PatientPosition patientPos = default(Meltavex.Dicom.PatientPosition);
   if (Enum.TryParse<Meltavex.Dicom.PatientPosition>(gs.PatientPosition.Position.ToString(), out patientPos))
   {
    _pixelOrientation.PatientPosition = patientPos;
   }

   // PixelRepresentation 1 means signed samples, so the padding value below is read as short
   // rather than ushort.
   _pixelInfo.SignShifted = pm.PixelRepresentation == 1;

   if (gep.HasPixelPaddingValue)
   {
    _pixelInfo.HasPixelPadding = true;
    if (_pixelInfo.SignShifted)
    {
     _pixelInfo.PixelPaddingMax = _pixelInfo.PixelPaddingMin = PixelValue.FromShort((short)gep.PixelPaddingValue);
    }
    else
    {
     _pixelInfo.PixelPaddingMax = _pixelInfo.PixelPaddingMin =
      PixelValue.FromUShort((ushort)gep.PixelPaddingValue);
    }
   }

   _pixelInfo.Modality = gs.Modality;

   // An explicit rescale type wins; otherwise CT data defaults to Hounsfield units and other
   // modalities keep their current Units.
   if (mlut.HasRescaleType && !string.IsNullOrWhiteSpace(mlut.RescaleType))
   {
    _pixelInfo.Units = mlut.RescaleType;
   }
   else if (_pixelInfo.Modality.ToUpper() == "CT")
   {
    _pixelInfo.Units = "HU";
   }

   _pixelInfo.TriggerTime = 0;
   if (_pixelInfo.Modality.ToUpper() == "MR")
   {
    var mr = new MRImageModuleIOD(Doc.DataSet) { CurrentFrame = _frame };
    _pixelInfo.TriggerTime = mr.TriggerTime;
    mr.Dispose();
   }

   if (_pixelInfo.Modality.ToUpper() == "PT")
   {
    var ps = new PatientStudyModuleIOD(Doc.DataSet) { CurrentFrame = _frame };
    var pts = new PETSeriesModuleIOD(Doc.DataSet) { CurrentFrame = _frame };
    var ptI = new PETImageIOD(Doc.DataSet);
    var ptIm = ptI.PETImageModule;
    ptI.CurrentFrame = _frame;
    ptIm.CurrentFrame = _frame;

    var rpss = Doc.DataSet.Get(VrDictionary.Tags.RadiopharmaceuticalInformationSequence);
    _pixelInfo.SuvScaleFactor = 0;
    // One pass per radiopharmaceutical item; no item leaves SuvScaleFactor at 0.
    for (int item = 0, numItem = rpss == null ? 0 : rpss.SequenceItemCount; item < numItem; item++)
    {
     var petIso = new PETIsotopeModuleIOD(rpss.GetSequenceItem(item)) { CurrentFrame = _frame };
     // SUV is only derived for data corrected for attenuation and decay, with decay referenced to
     // the series start.
     if (pts.CorrectedImage.Contains("ATTN") && pts.CorrectedImage.Contains("DECY") &&
         pts.DecayCorrection == "START")
     {
      switch (pts.Units)
      {
       case "GML":
        break;

       case "BQML":
        var sdt = pts.SeriesDateTime;
        var s = petIso.RadioPharmaceuticalStartTime;
        // The start time carries only a time of day, so it is moved onto the series date before
        // the elapsed time is taken.
        s = new DateTime(sdt.Year, sdt.Month, sdt.Day, s.Hour, s.Minute, s.Second, s.Millisecond);
        var diff = sdt - s;
        var halflife = petIso.RadioNuclideHalfLife;
        // Decays the injected dose to series time: dose × 2^(−elapsed / half-life). If one
        // half-life has passed, 370,000,000 Bq becomes 185,000,000 Bq.
        var injectedDose = (double)petIso.RadioNuclideTotalDose * Math.Pow(2.0, -diff.TotalSeconds / (double)halflife);
        var weight = (double)ps.PatientsWeight;
        // Weight in kg × 1000 divided by the decayed dose; with 70 kg and 185,000,000 Bq this adds
        // about 0.000378. Several items sum their factors.
        _pixelInfo.SuvScaleFactor += (float)(weight * 1000.0 / injectedDose);
        _pixelInfo.Units = "SUV";
        break;

       case "CNTS":
        // Use the Philips SUV factor if the (somewhat standard) private tag 7053,1000 is found
        // For Philips PET data, we need to use private tag 7053,1000

        var suv = GetFloatFromDicomTag(Doc.DataSet, (VrDictionary.Tags)0x70531000,
         0);
        // Unlike BQML, this overwrites rather than adds, and a zero result leaves the factor and
        // units untouched.
        if (suv != 0)
        {
         _pixelInfo.SuvScaleFactor = suv;
         _pixelInfo.Units = "SUV";
        }
        break;
      }
     }
     petIso.Dispose();
    }
    pts.Dispose();
    ptI.Dispose();
    ptIm.Dispose();

    ps.Dispose();
   }

   // Enforces at least one sample and eight bits so the pixel type derived below is always
   // defined.
   _pixelInfo.SamplesPerPixel = Math.Max(1, pm.SamplesPerPixel);
   _pixelInfo.BitsAllocated = Math.Max(8, pm.BitsAllocated);
   // Three-sample data is described as four samples to match the 32-bit ARGB output produced by
   // GetPixelStream.
   if (_pixelInfo.SamplesPerPixel == 3) // Force RGBA
   {
    _pixelInfo.SamplesPerPixel = 4;
   }
   _pixelInfo.SetPixelTypeFromBitsAndSamples();

   _pixelInfo.AcquisitionTime = 0;
   if (gi.HasAcquisitionTime)
   {
    try
    {
     var dt = gi.AcquisitionTime;
     // Stored as seconds since midnight, e.g. 14:30:05 becomes 52,205; an unreadable time leaves
     // 0.
     _pixelInfo.AcquisitionTime = (int)dt.TimeOfDay.TotalSeconds;
    }
    catch
    {
    }
   }

   using (var generalStudyIod = new GeneralStudyModuleIOD(Doc.DataSet))
   {
    _pixelInfo.StudyID = generalStudyIod.StudyID;
   }
   using (var patiendIod = new PatientModuleIOD(Doc.DataSet))
   {
    _pixelInfo.PatientID = patiendIod.PatientID;
   }
   _pixelInfo.SeriesDescription = gs.SeriesDescription;

   // The module readers are disposed only when Load gets this far; an exception earlier skips
   // these calls and leaves _isLoaded false.
   pm.Dispose();
   pp.Dispose();
   gs.Dispose();
   gi.Dispose();
   mlut.Dispose();
   vlut.Dispose();
   gep.Dispose();
   foi.Dispose();
   _isLoaded = true;
   return true;
  }

  #endregion Load and Dispose methods

  #region Get Pixel Stream methods

  /// <summary>
  /// Get the pixels that corresponds to this Dicom Dataset
  /// </summary>
  /// <returns></returns>
  public override PixelStream GetPixelStream()
  {
   // Any failure, including a null Doc when Load has not succeeded, is swallowed and reported as a
   // null result.
   try
   {
    var codec = new DicomDataCodecFactory();
    var dataDecoder = (IDicomDataDecoder)codec.CreateClass(0x7FE00010u);
    var stream = dataDecoder.Decode(Doc,
     new PixelDataDecoderIOD(Doc.DataSet, _frame)) as PixelDataStream;
    if (stream != null)
    {
     // Filters apply in insertion order: display shutter, then the optional linear adjustment,
     // then signed-to-unsigned conversion.
     var conversions = new PixelDataFilters();
     conversions.Dataset = Doc;
     conversions.Items.Add(new DisplayShutterFilter());
     // The linear filter is added only when the adjustment differs from identity, which avoids a
     // no-op pass.
     if (_adjustmentSlope != 1.0f || _adjustmentIntercept != 0.0f)
      conversions.Items.Add(new LinearTransformationFilter(_adjustmentSlope,_adjustmentIntercept));
     // Only single-sample data gets the sign conversion; colour data passes through without it.
     if (stream.PixelDataInfo.SamplesPerPixel == 1)
     {
      conversions.Items.Add(new SignedToUnsignedPixelDataFilter());
     }

     stream = DicomPixelDataConverter.PixelStreamFromUncompressedNativeDicomPixelStream(stream, conversions);
         // This will convert to unsigned
     if (stream.PixelDataInfo.PhotometricInterpretation == "RGB") // Force RGBA32
     {
      stream = DicomPixelDataConverter.TransformPixelStream(stream,
       PixelDataFormat.Format32bppArgb);
     }
     // The region comes from Load, so the crop is empty unless Load ran first.
     return new PixelStream(stream, _pixelRegion);
    }
   }
   catch (Exception)
   {
   }
   return null;
  }

  /// <summary>
  /// Returns whichever document Doc resolves to, which may be null before Load or after
  /// ReleaseMemory.
  /// </summary>
  public DicomFile GetDicomFile()
  {
   return Doc;
  }

  #endregion Get Pixel Stream methods
 }
}
