using System;
using System.Drawing;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
  /// <summary>
  /// PIM specific IOD. This IOD is used for PIM objects such as primary capture
  /// objects, measurements, presentation states, screen saves, etc. This IOD
  /// may be use on DICOM compliant reads since it adheres to DICOM standards,
  /// but it is also specifically designed to hold objects that may already exist
  /// in the PACS database in their original form, such as screen saves and presentation
  /// states. This IOD does most of the job of the old Screen save dos, but works in 
  /// multi pixel and with all the properties of gray scale pixel support.
  /// </summary>
  /// <remarks>
  /// This Iod shares the Meltavex Private Group with the study/series level Iod. However
  /// they do not share private group data, because the group data sizes may conflict. 
  /// Group sizes are also calculated by PIM / PACS when a save occurs, 
  /// so instance level should not declare their group length.
  /// </remarks>
  public class MeltavexGeneralDataIod : PrivateDataIOD
  {
    /// <summary>
    /// Empty object constructor. Initializes to a blank Iod with settings appropriate to a DICOM Screen Save.
    /// </summary>
    public MeltavexGeneralDataIod() : base("MeltavexGeneralData")
    { }
    /// <summary>
    /// Create an Iod object that initializes itself and its properties based on the dataset information given
    /// in the provided <paramref name="elist"/>.
    /// </summary>
    /// <param name="elist">A list of elements that represent the content of a DICOM object that will be interpreted
    /// and stored within the Iod object</param>
    public MeltavexGeneralDataIod(ElementList elist) : base("MeltavexGeneralData", elist)
    { }
    /// <summary>
    /// Create an Iod object that initializes itself and its properties based on the dataset information given
    /// in the provided <paramref name="elist"/>.
    /// </summary>
    /// <remarks>
    /// WARNING: Do not use the static dictionary for an <paramref name="elist"/> retrieved from a recently-read instance-level
    /// file. In order for the dictionary to be treated correctly, the header, as well as all of the sequence elements, must be 
    /// constructed at the instance level (i.e. via VRReader.Read(). ElementList.Owned = false will prevent the dictionary from 
    /// being used for character set determination and item creation in sequences. Lack of MediaStorageSopClassUid in 
    /// instance level files can also cause problems with use of the stored GetClass function.
    /// </remarks>
    /// <param name="elist">A list of elements that represent the content of a DICOM object that will be interpreted
    /// and stored within the Iod object</param>
    /// <param name="owned">Indicator that the <paramref name="elist"/> belongs to this object and should
    /// be destroyed with it.</param>
    public MeltavexGeneralDataIod(ElementList elist, bool owned) : base("MeltavexGeneralData", elist, owned)
    { }

    /// <summary>
    /// Access the measured compression ratio that was applied to the currently represented
    /// image if this ratio is not 1.
    /// </summary>
    public float CompressionRatio
    {
      // Reading migrates: a value found only under the deprecated tag is written to the current
      // tag and the old tag removed, so a getter can change the dataset. With neither tag present
      // the result is 0.
      get
      {
        // The current tag wins whenever it exists; the deprecated tag is only read when the
        // current one is absent.
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_COMPRESSION_RATIO))
          return GetFloat((VrDictionary.Tags)PrivateDictionary.Tags.NR_COMPRESSION_RATIO);
        else if (BaseElementList.Exists(0x30003))   // deprecated value.
        {
          // The deprecated element's first value is cast straight to float, so a value stored with
          // another type throws InvalidCastException here.
          float val = (float)BaseElementList.Get(0x30003).GetValue(0);
          // Assigning through the setter removes the deprecated tag and writes the current one, so
          // the next read takes the fast path.
          CompressionRatio = val;
          return val;
        }
        return 0;
      }
      set
      {
        // The deprecated tag is removed before writing, so both tags never hold competing values
        // after a set.
        RemoveTag(0x30003);
        SetFloat((VrDictionary.Tags)PrivateDictionary.Tags.NR_COMPRESSION_RATIO, value);
      }
    }
    /// <summary>
    /// Get or set the storage of a key image section that should be permanently stored
    /// as part of the object dataset.
    /// </summary>
    public bool KeyImageFlag
    {
      get
      {
        // Any nonzero integer counts as true, e.g. a stored 2 reads back as true.
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_KEY_IMAGE_FLAG))
        {
          if (GetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_KEY_IMAGE_FLAG) != 0)
            return true;
          return false;
        }
        else
        {
          // Under the deprecated tag the flag is shown by the tag's presence alone; its stored
          // value is not read.
          bool val = BaseElementList.Exists(0x30005);   // deprecated value.
          // Only a true flag is migrated; when the old tag is absent, nothing is written and the
          // dataset is left unchanged.
          if (val) KeyImageFlag = val;
          return val;
        }
      }
      set
      {
        RemoveTag(0x30005);
        SetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_KEY_IMAGE_FLAG, (value ? 1 : 0));
      }
    }
    /// <summary>
    /// Get or set the flag indicating this object is to be considered a teaching file.
    /// </summary>
    public bool TeachingFileFlag
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_TEACHING_FILE_FLAG))
        {
          if (GetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_TEACHING_FILE_FLAG) != 0)
            return true;
          return false;
        }
        else
        {
          // Presence of the deprecated tag means true, whatever its content.
          bool val = BaseElementList.Exists(0x30007);   // deprecated value.
          if (val) TeachingFileFlag = val;
          return val;
        }
      }
      set
      {
        RemoveTag(0x30007);
        SetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_TEACHING_FILE_FLAG, (value ? 1 : 0));
      }
    }
    /// <summary>
    /// Get the flag indicating that the study this object belongs to has been marked "of interest"
    /// by the user.
    /// </summary>
    public bool StudyOfInterestFlag
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_IS_STUDY_OF_INTEREST_DEPRECATED))
        {
          if (GetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_IS_STUDY_OF_INTEREST_DEPRECATED) != 0)
            return true;
          return false;
        }
        else
        {
          // Presence of the deprecated tag means true; only a found flag is written forward.
          bool val = BaseElementList.Exists(0x30009);   // deprecated value.
          if (val) StudyOfInterestFlag = val;
          return val;
        }
      }
      set
      {
        RemoveTag(0x30009);
        SetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_IS_STUDY_OF_INTEREST_DEPRECATED, (value ? 1 : 0));
      }
    }
    /// <summary>
    /// Get or set (remove) the flag indicating that this object has an audio annotation attached.
    /// Audio annotations are stored as separate wav files and write multiple instance files in the
    /// PACS database and on disk. PIM looks for this flag and manipulates the wav file when this
    /// series is opened or saved.
    /// </summary>
    public bool HasAudioAnnotation
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_AUDIO_ANNOTATION))
        {
          if (GetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_AUDIO_ANNOTATION) != 0)
            return true;
          return false;
        }
        else
        {
          // Presence of the deprecated tag means true, whatever its content.
          bool val = BaseElementList.Exists(0x3001B);   // deprecated value.
          if (val)
          {
            HasAudioAnnotation = val;
            // The setter has already removed this tag; the second removal has no further effect on
            // the result.
            BaseElementList.Remove(0x3001B);
          }
          return val;
        }
      }
      set
      {
        RemoveTag(0x3001B);
        SetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_AUDIO_ANNOTATION, (value ? 1 : 0));
      }
    }
    /// <summary>
    /// Indicate if this object has been anonymized.
    /// </summary>
    public bool IsAnonymized
    {
      get
      {
        // There is no deprecated tag for this flag, so an absent tag reads as false and nothing is
        // migrated.
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_IS_ANONYMIZED))
        {
          if (GetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_IS_ANONYMIZED) != 0)
            return true;
          return false;
        }
        return false;
      }
      set
      {
        SetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_IS_ANONYMIZED, (value ? 1 : 0));
      }
    }
    /// <summary>
    /// Get the pacs version attached to (BDR) results.
    /// </summary>
    public string PacsVersion
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_PACS_VERSION))
          return GetString((VrDictionary.Tags)PrivateDictionary.Tags.NR_PACS_VERSION);
        else if (BaseElementList.Exists(0x50005))   // deprecated value.
        {
          // The deprecated value is cast to string; if it is empty, the setter call below throws
          // ArgumentNullException during the read.
          string val = (string)BaseElementList.Get(0x50005).GetValue(0);
          PacsVersion = val;
          return val;
        }
        return "";
      }
      set
      {
        // Null and empty are both rejected, so this property can never be cleared through its
        // setter.
        if (string.IsNullOrEmpty(value))
          throw new ArgumentNullException("pacsversion", "pacs version cannot be null");
        RemoveTag(0x50005);
        SetString((VrDictionary.Tags)PrivateDictionary.Tags.NR_PACS_VERSION, VR.CS, value);
      }
    }
    /// <summary>
    /// Get or set the file version number attached to (BDR) results.
    /// </summary>
    public int? FileVersion
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_FILE_VERSION))
          return GetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_FILE_VERSION);
        else
        {
          int? val = null;
          if (BaseElementList.Exists(0x50006))   // deprecated value.
          {
            Element e = BaseElementList.Get(0x50006);
            // The deprecated value is unboxed as short before widening; a value boxed as any other
            // type throws InvalidCastException.
            val = (short)e.GetValue(0);
            FileVersion = val;
          }
          return val;
        }
      }
      set
      {
        RemoveTag(0x50006);
        // Null removes the current tag as well, so after a null set the getter returns null.
        if (value != null)
        {
          // Written as an unsigned short, so values outside 0..65535 cannot round-trip.
          SetUShort((VrDictionary.Tags)PrivateDictionary.Tags.NR_FILE_VERSION, (int)value);
        }
        else
          RemoveTag((uint)(VrDictionary.Tags)PrivateDictionary.Tags.NR_FILE_VERSION);
      }
    }
    /// <summary>
    /// Get or set the site code identifying an institution or site that an object is associated with in
    /// a multi-site environment.
    /// </summary>
    public string SiteCode
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_SITE_CODE))
          return GetString((VrDictionary.Tags)PrivateDictionary.Tags.NR_SITE_CODE);
        else if (BaseElementList.Exists(0x251011))  // deprecated value.
        {
          // The deprecated site code sits under a different group from the other deprecated tags
          // but migrates the same way.
          string val = (string)BaseElementList.Get(0x251011).GetValue(0);
          SiteCode = val;
          return val;
        }
        return "";
      }
      set
      {
        RemoveTag(0x251011);
        SetString((VrDictionary.Tags)PrivateDictionary.Tags.NR_SITE_CODE, VR.LO, value);
      }
    }
    /// <summary>
    /// Get or set the current zoom value for the horizontal component. This value represents the center of the screen
    /// for the image that is being stored.
    /// </summary>
    public int ZoomX
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_ZOOM_X))
          return GetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_ZOOM_X);
        else if (BaseElementList.Exists(0x50035))   // deprecated value.
        {
          // Deprecated zoom values are stored as text and parsed. Unparsable text becomes 0 and is
          // migrated as 0.
          Element e = (Element)BaseElementList.Get(0x50035);
          int val = 0;
          if (!int.TryParse((string)e.GetValue(0), out val))
            val = 0;
          ZoomX = val;
          return val;
        }
        // -1 marks "not stored", as distinct from a migrated or stored 0.
        return -1;
      }
      set
      {
        RemoveTag(0x50035);
        SetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_ZOOM_X, (int)value);
      }
    }
    /// <summary>
    /// Get or set the current zoom value for the vertical component. This value represents the center of the screen
    /// for the image that is being stored.
    /// </summary>
    public int ZoomY
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_ZOOM_Y))
          return GetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_ZOOM_Y);
        else if (BaseElementList.Exists(0x50037))   // deprecated value.
        {
          Element e = (Element)BaseElementList.Get(0x50037);
          int val = 0;
          if (!int.TryParse((string)e.GetValue(0), out val))
            val = 0;
          ZoomY = val;
          return val;
        }
        return -1;
      }
      set
      {
        RemoveTag(0x50037);
        SetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_ZOOM_Y, (int)value);
      }
    }
    /// <summary>
    /// Get or set the width of the visible image inside PIM when the series was last saved. This setting
    /// is combined with the zoomx value to indicate the area that was visible when the sereis was closed.
    /// </summary>
    public int ZoomWidth
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_ZOOM_WIDTH))
          return GetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_ZOOM_WIDTH);
        else if (BaseElementList.Exists(0x50039))   // deprecated value.
        {
          Element e = (Element)BaseElementList.Get(0x50039);
          int val = 0;
          if (!int.TryParse((string)e.GetValue(0), out val))
            val = 0;
          ZoomWidth = val;
          return val;
        }
        return -1;
      }
      set
      {
        RemoveTag(0x50039);
        SetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_ZOOM_WIDTH, (int)value);
      }
    }
    /// <summary>
    /// Get or the height of the visible image inside PIM when the series was last saved. This setting
    /// is combined with the zoomy value to indicate the area that was visible when the sereis was closed.
    /// </summary>
    public int ZoomHeight
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_ZOOM_HEIGHT))
          return GetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_ZOOM_HEIGHT);
        else if (BaseElementList.Exists(0x50041))   // deprecated value.
        {
          Element e = (Element)BaseElementList.Get(0x50041);
          int val = 0;
          if (!int.TryParse((string)e.GetValue(0), out val))
            val = 0;
          ZoomHeight = val;
          return val;
        }
        return -1;
      }
      set
      {
        RemoveTag(0x50041);
        SetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_ZOOM_HEIGHT, (int)value);
      }
    }
    /// <summary>
    /// Get or set the window center when the object was last saved.
    /// </summary>
    public int WindowCenter
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_WINDOW_CENTER))
          return GetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_WINDOW_CENTER);
        else if (BaseElementList.Exists(0x50043))   // deprecated value.
        {
          Element e = (Element)BaseElementList.Get(0x50043);
          int val = 0;
          if (!int.TryParse((string)e.GetValue(0), out val))
            val = 0;
          WindowCenter = val;
          return val;
        }
        // -1 marks "not stored"; a real window center of -1 cannot be told apart from an absent
        // one.
        return -1;
      }
      set
      {
        RemoveTag(0x50043);
        SetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_WINDOW_CENTER, (int)value);
      }
    }
    /// <summary>
    /// Get or set the window width when the object was last saved.
    /// </summary>
    public int WindowWidth
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_WINDOW_WIDTH))
          return GetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_WINDOW_WIDTH);
        else if (BaseElementList.Exists(0x50045))   // deprecated value.
        {
          Element e = (Element)BaseElementList.Get(0x50045);
          int val = 0;
          if (!int.TryParse((string)e.GetValue(0), out val))
            val = 0;
          WindowWidth = val;
          return val;
        }
        return -1;
      }
      set
      {
        RemoveTag(0x50045);
        SetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_WINDOW_WIDTH, (int)value);
      }
    }
    /// <summary>
    /// Get or set the number of chunks contained as extra data surrounding this instance. The number of chunks
    /// given here indicates the number of following frames that belong to this instances information and why
    /// this information exists outside the scope of the original given instance.
    /// </summary>
    public int NumExtraChunks
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_NUMBER_OF_EXTRA_CHUNKS))
          return GetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_NUMBER_OF_EXTRA_CHUNKS);
        else if (BaseElementList.Exists(0x50051))   // deprecated value.
        {
          Element e = (Element)BaseElementList.Get(0x50051);
          int val = 0;
          if (!int.TryParse((string)e.GetValue(0), out val))
            val = 0;
          NumExtraChunks = val;
          return val;
        }
        // Absent means no extra chunks, so the default is 0, not -1.
        return 0;
      }
      set
      {
        RemoveTag(0x50051);
        SetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_NUMBER_OF_EXTRA_CHUNKS, (int)value);
      }
    }
    /// <summary>
    /// Indicator that the associated object is actually not a single images, rather a stored animation that
    /// will be contained inside of PIM. This animation generally is 3d in space, but may in fact have level of detail
    /// in time as well.
    /// </summary>
    public bool MovieFlag
    {
      get
      {
        // Presence of the current tag alone means true, so a stored 0 written by the setter still
        // reads as true.
        bool val = BaseElementList.Exists((uint)(VrDictionary.Tags)PrivateDictionary.Tags.NR_MOVIE_FLAG);
        if (!val)
        {
          val = BaseElementList.Exists(0x50053);
          // The setter is private, so migration from the deprecated tag happens only here.
          if (val) MovieFlag = val;
        }
        return val;
      }
      private set // set prive since only pim should write this. This value is deprecated and is written
        // to disk as a dummy value only even if writing DICOM anyway.
      {
        RemoveTag(0x50053);
        SetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_MOVIE_FLAG, (value ? 1 : 0));
      }
    }
    /// <summary>
    /// Get or set the original pixel spacing of the object. This is useful as a measurement tool of PIM manipulated images
    /// when exported as a DICOM file, but the unmanipulated images should always be available to determine original spacing
    /// information for the series.
    /// </summary>
    public PointF PixelSpacing
    {
      get
      {
        // (-1, -1) is returned when no spacing is stored or the deprecated value is not a pair.
        PointF val = new PointF(-1, -1);
        if (BaseElementList.Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_PIXEL_SPACING))
        {
          float[] mm = GetFloats((VrDictionary.Tags)PrivateDictionary.Tags.NR_PIXEL_SPACING);
          // The current tag must hold exactly two values, row and column, e.g. {0.5, 0.5}; any
          // other count throws.
          if (mm.Length != 2)
            throw new PropertyElementDefinitionException();
          val = new PointF(mm[0], mm[1]);
        }
        else if (BaseElementList.Exists(0x50055))   // deprecated value.
        {
          Element spacing = BaseElementList.Get(0x50055);
          // A deprecated value with a count other than two is discarded rather than migrated, and
          // (-1, -1) is returned.
          if (spacing.VM == 2)
          {
            val = new PointF((float)spacing.GetValue(0), (float)spacing.GetValue(1));
            PixelSpacing = val;
          }
          else
            RemoveTag(0x50055);
        }
        return val;
      }
      set
      {
        RemoveTag(0x50055);
        // Stored as a two-value decimal-string element in X, Y order.
        SetTag((uint)(VrDictionary.Tags)PrivateDictionary.Tags.NR_PIXEL_SPACING, VR.DS, new object[] { value.X, value.Y });
      }
    }
    /// <summary>
    /// Get or set the value of the original study instance UID.
    /// </summary>
    public string OriginalStudyUID
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_STUDY_UID))
          return GetString((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_STUDY_UID);
        else if (BaseElementList.Exists(0x50058))   // deprecated value.
        {
          string val = (string)BaseElementList.Get(0x50058).GetValue(0);
          OriginalStudyUID = val;
          return val;
        }
        return "";
      }
      set
      {
        RemoveTag(0x50058);
        SetString((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_STUDY_UID, VR.CS, value);
      }
    }
    /// <summary>
    /// Get or set the value of the original series instance UID.
    /// </summary>
    public string OriginalSeriesUID
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SERIES_UID))
          return GetString((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SERIES_UID);
        else if (BaseElementList.Exists(0x50057))   // deprecated value.
        {
          string val = (string)BaseElementList.Get(0x50057).GetValue(0);
          OriginalSeriesUID = val;
          return val;
        }
        return "";
      }
      set
      {
        RemoveTag(0x50057);
        SetString((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SERIES_UID, VR.CS, value);
      }
    }

    /// <summary>
    /// Get or set the original modality of the object.
    /// </summary>
    public string OriginalModality
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_MODALITY))
        {
          return GetString((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_MODALITY);
        }

        return "";
      }

      set
      {
        SetString((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_MODALITY, VR.CS, value);
      }
    }

    /// <summary>
    /// Get or set the original image number for comparison with the dicom standard.
    /// </summary>
    public int? OriginalImageNumber
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_IMAGE_NUMBER))
          return GetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_IMAGE_NUMBER);
        else if (BaseElementList.Exists(0x50061))   // deprecated value.
        {
          Element e = BaseElementList.Get(0x50061);
          int? val = null;
          int t = 0;
          // Unparsable text migrates as null, which the setter turns into removing both tags.
          if (int.TryParse((string)e.GetValue(0), out t))
            val = t;
          OriginalImageNumber = val;
          return val;
        }
        // Null, not -1, means no original image number is stored.
        return null;
      }
      set
      {
        RemoveTag(0x50061);
        if (value != null)
          SetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_IMAGE_NUMBER, (int)value);
        else
          RemoveTag((uint)(VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_IMAGE_NUMBER);
      }
    }
    /// <summary>
    /// Get or set the original value of the SOP instance UID.
    /// </summary>
    public string OriginalSOPInstanceUID
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SOP_INSTANCE_UID))
          return GetString((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SOP_INSTANCE_UID);
        else if (BaseElementList.Exists(0x50062))   // deprecated value.
        {
          string val = (string)BaseElementList.Get(0x50062).GetValue(0);
          OriginalSOPInstanceUID = val;
          return val;
        }
        return "";
      }
      set
      {
        RemoveTag(0x50062);
        SetString((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_SOP_INSTANCE_UID, VR.CS, value);
      }
    }
    /// <summary>
    /// Get or set the original number of frames that an imported object may have contained.
    /// </summary>
    public int OriginalNumberOfFrames
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_NUMBER_OF_FRAMES))
          return GetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_NUMBER_OF_FRAMES);
        else if (BaseElementList.Exists(0x50063))   // deprecated value.
        {
          Element e = BaseElementList.Get(0x50063);
          int val = 0;
          if (!int.TryParse((string)e.GetValue(0), out val))
            val = 0;
          OriginalNumberOfFrames = val;
          return val;
        }
        return 0;
      }
      set
      {
        RemoveTag(0x50063);
        SetInteger((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_NUMBER_OF_FRAMES, (int)value);
      }
    }
    /// <summary>
    /// Get or set a string representing a logical 'group' that a patient may be part of. For example 
    /// 'ACL, Research' is a possible patient group -- individuals from within the ACL that are part of the research
    /// team that may be being imaged in NF studies.
    /// </summary>
    public string PatientGroup
    {
      // The deprecated patient group is in the same group as the deprecated site code.
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_PATIENT_GROUP))
          return GetString((VrDictionary.Tags)PrivateDictionary.Tags.NR_PATIENT_GROUP);
        else if (BaseElementList.Exists(0x25102F))   // deprecated value.
        {
          string val = (string)BaseElementList.Get(0x25102F).GetValue(0);
          PatientGroup = val;
          return val;
        }
        return "";
      }
      set
      {
        RemoveTag(0x25102F);
        SetString((VrDictionary.Tags)PrivateDictionary.Tags.NR_PATIENT_GROUP, VR.LO, value);
      }
    }
    /// <summary>
    /// Get or set the original blinded patient's first name -- This is represented frequently by
    /// three 'x' characters.
    /// </summary>
    public string OriginalPatientFirstName
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_PATIENT_NAME))
          return GetPersonName((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_PATIENT_NAME).GivenName;
        else if (BaseElementList.Exists(0x50059))
        {
          // The deprecated person-name element is converted once: copied to the current tag, then
          // removed. Later reads of any name part use the current tag.
          PersonName pn = new PersonName(BaseElementList.Get(0x50059));
          BacklogCopy((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_PATIENT_NAME, pn);
          RemoveTag(0x50059);
          return pn.GivenName;
        }
        return "";
      }
      set
      {
        // Reading the property first migrates any deprecated name, so the other name parts survive
        // when only this part is set.
        string tmp = OriginalPatientFirstName;
        RemoveTag(0x50059);
        // GetPersonName returns an object whose part assignments write back to the element, as the
        // getter and BacklogCopy also assume.
        GetPersonName((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_PATIENT_NAME).GivenName = value;
      }
    }
    /// <summary>
    /// Get or set the original blinded patient's last name -- This is represented frequently by
    /// three 'x' characters.
    /// </summary>
    public string OriginalPatientLastName
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_PATIENT_NAME))
          return GetPersonName((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_PATIENT_NAME).FamilyName;
        else if (BaseElementList.Exists(0x50059))
        {
          PersonName pn = new PersonName(BaseElementList.Get(0x50059));
          BacklogCopy((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_PATIENT_NAME, pn);
          RemoveTag(0x50059);
          return pn.FamilyName;
        }
        return "";
      }
      set
      {
        string tmp = OriginalPatientLastName;
        RemoveTag(0x50059);
        GetPersonName((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_PATIENT_NAME).FamilyName = value;
      }
    }
    /// <summary>
    /// Get or set the original blinded patient's middle name -- This is represented frequently by
    /// three 'x' characters.
    /// </summary>
    public string OriginalPatientMiddleName
    {
      get
      {
        if (Exists((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_PATIENT_NAME))
          return GetPersonName((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_PATIENT_NAME).MiddleName;
        else if (BaseElementList.Exists(0x50059))
        {
          PersonName pn = new PersonName(BaseElementList.Get(0x50059));
          BacklogCopy((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_PATIENT_NAME, pn);
          RemoveTag(0x50059);
          return pn.MiddleName;
        }
        return "";
      }
      set
      {
        string tmp = OriginalPatientMiddleName;
        RemoveTag(0x50059);
        GetPersonName((VrDictionary.Tags)PrivateDictionary.Tags.NR_ORIGINAL_PATIENT_NAME).MiddleName = value;
      }
    }

    /// <summary>
    /// Indicator that the object being represetned is a Meltavex report object.
    /// </summary>
    public bool IsMeltavexReport
    {
      get
      {
        // True only for an exact, case-sensitive match with the identifier; any other text,
        // including empty, is false.
        if (string.Compare(GetString((VrDictionary.Tags)PrivateDictionary.Tags.NR_IS_REPORT), meltavexReportIdentifier, StringComparison.InvariantCulture) == 0)
          return true;
        return false;
      }
      set
      {
        string val = "";
        // Setting false writes an empty string rather than removing the tag.
        if (value) val = meltavexReportIdentifier;
        SetString((VrDictionary.Tags)PrivateDictionary.Tags.NR_IS_REPORT, VR.LO, val);
      }
    }

    /// <summary>
    /// Element property.
    /// </summary>
    public class PropertyElementDefinitionException : Exception
    {
      /// <summary>
      /// default constructor
      /// </summary>
      public PropertyElementDefinitionException()
        : base()
      {
      }
    }

    /// <summary>
    /// Marker string that identifies a report object in the IsReport tag.
    /// </summary>
    private static readonly string meltavexReportIdentifier = "MELTAVEX REPORT";

    /// <summary>
    /// Helper method for copying a person-name structure from one element to a newly named tag
    /// </summary>
    /// <param name="TagNum"></param>
    /// <param name="PatientData"></param>
    private void BacklogCopy(VrDictionary.Tags TagNum, PersonName PatientData)
    {
      // Each part is set separately so that all three name components move over to the new tag
      // together.
      GetPersonName(TagNum).GivenName = PatientData.GivenName;
      GetPersonName(TagNum).FamilyName = PatientData.FamilyName;
      GetPersonName(TagNum).MiddleName = PatientData.MiddleName;
    }
  }
}
