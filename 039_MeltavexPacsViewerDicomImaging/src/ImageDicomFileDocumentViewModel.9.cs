namespace Meltavex.Pacs.ViewerDicomImaging {
  using System;
  using System.Collections;
  using System.Drawing;
  using System.IO;
  using Meltavex.Common.DicomData;
  using Meltavex.Common.DicomImaging;
  using Meltavex.Common.ComponentModel;
  using Meltavex.Libraries.Dicom;
  using Meltavex.Pacs.Documents;
  using System.Windows.Forms;

  public partial class ImageDicomFileDocumentViewModel : ViewModel<ImageDicomFileDocument> {

    /// <summary>
    /// Reads a DA or TM element into dt and returns false when the file failed to load, the tag is
    /// absent or has no values. The caller's dt is merged rather than replaced: a DA read keeps
    /// dt's time of day and a TM read keeps dt's date, so reading a date and then a time into the
    /// same variable builds one combined value.
    /// </summary>
    public bool GetDate(Tag tag, ref DateTime dt) {
      if (Model.LoadException != null) {
        return false;
      }
      Element data = GetElement(tag);
      if (data == null || data.VM == 0) {
        return false;
      }
      string dateTimeVal = (string)data.GetValue(0);
      // Values containing a slash are not in the standard digit form, so they are first handed to
      // DateTime.Parse under the current culture. If that parse fails, the exception is swallowed
      // and the digit-only path below is tried.
      if (dateTimeVal.IndexOf('/') != -1) {
        try {
          dt = DateTime.Parse(dateTimeVal);
          return true;
        }
        catch { }
      }
      // Every non-digit is removed so that separators such as "2010-03-05" or "10:30:15.123"
      // reduce to plain digit runs. For example, "10:30:15.123" becomes "103015123".
      dateTimeVal = System.Text.RegularExpressions.Regex.Replace(dateTimeVal, "[^0-9]", "");
      switch (data.VR) {
        case VR.DA: {
            // Fewer than eight digits cannot hold YYYYMMDD, so the date is reported as unreadable
            // and dt is left untouched.
            if (dateTimeVal.Length < 8) {
              return false;
            }
            int year = int.Parse(dateTimeVal.Substring(0, 4));
            int month = int.Parse(dateTimeVal.Substring(4, 2));
            int day = int.Parse(dateTimeVal.Substring(6, 2));
            // A zero part or an impossible day such as 20230230 is stored as DateTime.MinValue,
            // yet the method still returns true. Callers must therefore test for MinValue as well
            // as the return value.
            if (year == 0 || month == 0 || day == 0 || month > 12 || day > DateTime.DaysInMonth(year, month)) {
              dt = DateTime.MinValue;
            }
            else {
              // Only the date part comes from the tag; hour, minute, second and millisecond are
              // carried over from the incoming dt.
              dt = new DateTime(year, month, day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
            }
            break;
          }
        case VR.TM: {
            int hour = 0;
            int minute = 0;
            int second = 0;
            // Partial times are accepted: "10" means 10:00:00 and "1030" means 10:30:00. Any
            // digits past the sixth, such as fractional seconds, are ignored.
            if (dateTimeVal.Length < 6) {
              if (dateTimeVal.Length < 4) {
                if (dateTimeVal.Length < 2) {
                  return false;
                }
                else {
                  hour = int.Parse(dateTimeVal.Substring(0, 2));
                }
              }
              else {
                hour = int.Parse(dateTimeVal.Substring(0, 2));
                minute = int.Parse(dateTimeVal.Substring(2, 2));
              }
            }
            else {
              hour = int.Parse(dateTimeVal.Substring(0, 2));
              minute = int.Parse(dateTimeVal.Substring(2, 2));
              second = int.Parse(dateTimeVal.Substring(4, 2));
            }
            // Hours above 23 or minutes and seconds above 59 make this constructor throw
            // ArgumentOutOfRangeException, because nothing above checks the range.
            dt = new DateTime(dt.Year, dt.Month, dt.Day, hour, minute, second, 0);
            break;
          }
        default:
          // Any VR other than DA or TM, including DT, throws here rather than returning false.
          throw new Exception("DicomDataset.GetString -> non-date/time tag requested " +
                              tag.ToString("X"));
      }
      return true;
    }

    /// <summary>
    /// The value format follows the tag's dictionary VR, not the Element's current VR. A tag
    /// unknown to both the standard and the private dictionaries throws.
    /// </summary>
    public void SetDate(Tag tag, DateTime dt) {
      VR vr = LookupVR(tag);
      if (vr == VR.UN) {
        throw new Exception("DicomDataset.SetDate -> Unknown VR for tag " + tag.ToString("X"));
      }
      SetTag(tag, vr, GetDateTimeString(tag, dt));
    }

    /// <summary>
    /// Writes a range value "start-end", with both ends formatted for the tag's VR. For a DA tag
    /// this gives, for example, "20230101-20231231".
    /// </summary>
    public void SetDate(Tag tag, DateTime dt, DateTime endDT) {
      VR vr = LookupVR(tag);
      if (vr == VR.UN) {
        throw new Exception("DicomDataset.SetDate -> Unknown VR for tag " + tag.ToString("X"));
      }
      SetTag(tag, vr, string.Format("{0}-{1}", GetDateTimeString(tag, dt), GetDateTimeString(tag, endDT)));
    }

    #region sequence maintenance
    /// <summary> sets a dicom sequence in the dicom data
    /// </summary>
    public void SetSequence(ImageDicomFileDocumentViewModel sequence) {
      // Sequences are always removed and re-added whole by SetTag, so the element passed in is
      // placed in this dataset as it stands.
      SetTag((Tag)sequence.Element.Tag, VR.SQ, sequence.Element);
    }

    /// <summary>
    /// Returns false when the file failed to load or the tag is absent or empty; it throws when the
    /// tag is not OB or OW. The stream handed back is the element's own value, rewound to position
    /// 0, and it may be null even when the method returns true.
    /// </summary>
    public bool GetBinaryData(Tag tag, ref System.IO.Stream stream) {
      if (Model.LoadException != null) {
        return false;
      }
      Element data = GetElement(tag);
      if (data == null || data.VM == 0) {
        return false;
      }
      if (data.VR != VR.OB && data.VR != VR.OW) {
        throw new Exception("DicomDataset.GetBinaryData -> non-OB tag specified " + tag.ToString("X"));
      }
      stream = (Stream)data.GetValue(0);
      if (stream != null) {
        stream.Position = 0;
      }
      return true;
    }

    /// <summary>
    /// Element values must have an even byte length, so an odd stream gets one zero byte appended.
    /// The write lands at the stream's current position, so the caller must leave the position at
    /// the end. The stream must be writable and seekable.
    /// </summary>
    public void SetBinaryDataStream(Tag tag, Stream stream) {
      if (stream.Length % 2 != 0) {
        stream.Write(new byte[1], 0, 1); //word pad the stream length
      }
      stream.Position = 0;
      Element data = GetElement(tag);
      if (data == null) {
        // A new element is always created as OB, even for tags whose dictionary VR is OW.
        AddElement(new Element((VrDictionary.Tags)tag, VR.OB, stream));
      }
      else {
        data.SetValue(0, stream);
      }
    }

    /// <summary>
    /// Builds a flat table of every element for display. Returns null when the file failed to load.
    /// When recognizedOnly is true, elements with an unknown VR are skipped.
    /// </summary>
    public Libraries.Dicom.DicomData DicomDatasetGetData(bool recognizedOnly) {
      if (Model.LoadException != null) {
        return null;
      }
      Libraries.Dicom.DicomData dicomData = new Libraries.Dicom.DicomData();
      IEnumerable data;
      // Only the choice of source happens under the lock; the enumeration below runs unlocked, so
      // concurrent edits can disturb it.
      lock (_dataLock) {
        data = (Model.DicomFile.DataSet != null)
          ? Model.DicomFile.DataSet as IEnumerable
          : new ElementEnumerable(_element) as IEnumerable;
      }
      foreach (Element dde in data) {
        if (!recognizedOnly || dde.VR != VR.UN) {
          Libraries.Dicom.DicomData.ElementsRow row = dicomData.Elements.NewElementsRow();
          row.Tag = (uint)dde.Tag;
          // Row names are looked up first in the standard Tag enum, then in the legacy private
          // codes, and otherwise fall back to the tag's decimal number.
          if (Enum.GetName(typeof(Tag), dde.Tag) != null) {
            row.Name = ((Tag)dde.Tag).ToString();
          }
          else {
            if (Enum.GetName(typeof(OldMeltavexTag), dde.Tag) != null) {
              row.Name = ((OldMeltavexTag)dde.Tag).ToString();
            }
            else {
              row.Name = dde.Tag.ToString();
            }
          }
          row.Type = dde.VR.ToString();
          try {
            string rowvalue = "";
            string val = "";
            // Multiple values are joined with a backslash, the standard value separator. For
            // example, "A", "B" and "C" become "A\B\C".
            for (int i = 0; i < dde.VM; i++) {
              GetString((Tag)dde.Tag, ref val, false, i, false);
              if (rowvalue.Length > 0) { rowvalue += "\\"; }
              rowvalue += val;
            }
            row.Value = rowvalue;
          }
          catch (Exception e) {
            // A value that cannot be rendered shows its exception message in the table instead of
            // aborting the whole listing.
            row.Value = e.Message;
          }
          dicomData.Elements.AddElementsRow(row);
        }
      }
      return dicomData;
    }

    /// <summary>
    /// When the model has a file dataset the tag is removed from it; otherwise it is removed from
    /// the wrapped sequence element, if there is one. A failed load makes this a no-op.
    /// </summary>
    public void Remove(Tag tag) {
      if (Model.LoadException != null) {
        return;
      }
      lock (_dataLock) {
        if (Model.DicomFile.DataSet != null) {
          Model.DicomFile.DataSet.Remove((VrDictionary.Tags)tag);
        }
        else {
          if (_element != null) {
            _element.RemoveSequenceElement((VrDictionary.Tags)tag);
          }
        }
      }
    }

    /// <summary>
    /// Unlike its siblings, this tolerates a null Model and a null DicomFile and answers false.
    /// </summary>
    public bool Exists(Tag tag) {
      if (Model == null || Model.LoadException != null) {
        return false;
      }
      lock (_dataLock) {
        if (Model.DicomFile != null && Model.DicomFile.DataSet != null) {
          return Model.DicomFile.DataSet.Exists((VrDictionary.Tags)tag);
        }
        if (_element != null) {
          return _element.Exists((VrDictionary.Tags)tag);
        }
        return false;
      }
    }


    /// <summary>
    /// Each accessor reads or writes this view model directly. Setters use the generic string, date
    /// and integer writers, so formatting follows the tag's dictionary VR.
    /// </summary>
    public class PatientData {
      protected ImageDicomFileDocumentViewModel _dds;
      public PatientData(ImageDicomFileDocumentViewModel dds) {
        _dds = dds;
      }
      public string Name { get { string val = null; _dds.GetString(Tag.PATIENT_NAME, ref val); return val; } set { _dds.SetString(Tag.PATIENT_NAME, value); } }
      /// <summary>
      /// GetName is called again for every access. Setting FirstName keeps the stored last name,
      /// and setting LastName keeps the stored first name.
      /// </summary>
      public string FirstName { get { return (Name != null) ? _dds.GetName(Tag.PATIENT_NAME)[0] : null; } set { _dds.SetName(Tag.PATIENT_NAME, value, _dds.GetName(Tag.PATIENT_NAME)[1]); } }
      public string LastName { get { return (Name != null) ? _dds.GetName(Tag.PATIENT_NAME)[1] : null; } set { _dds.SetName(Tag.PATIENT_NAME, _dds.GetName(Tag.PATIENT_NAME)[0], value); } }
      public string ID { get { string val = null; _dds.GetString(Tag.PATIENT_ID, ref val); return val; } set { _dds.SetString(Tag.PATIENT_ID, value); } }
      /// <summary>
      /// MinValue means absent or unreadable; a DA tag keeps MinValue's midnight time.
      /// </summary>
      public DateTime BirthDate { get { DateTime dt = DateTime.MinValue; _dds.GetDate(Tag.PATIENT_BIRTH_DATE, ref dt); return dt; } set { _dds.SetDate(Tag.PATIENT_BIRTH_DATE, value); } }
      /// <summary>
      /// When only a time is read, the date part stays at MinValue's 0001-01-01.
      /// </summary>
      public DateTime BirthTime { get { DateTime dt = DateTime.MinValue; _dds.GetDate(Tag.PATIENT_BIRTH_TIME, ref dt); return dt; } set { _dds.SetDate(Tag.PATIENT_BIRTH_TIME, value); } }
      public string Gender { get { string val = null; _dds.GetString(Tag.PATIENT_GENDER, ref val); return val; } set { _dds.SetString(Tag.PATIENT_GENDER, value); } }
      /// <summary>
      /// -1 is returned when the age is absent or cannot be read as an integer.
      /// </summary>
      public int Age { get { int val = -1; _dds.GetInteger(Tag.PATIENT_AGE, ref val); return val; } set { _dds.SetInteger(Tag.PATIENT_AGE, value); } }
    }

    public class StudyData {
      protected ImageDicomFileDocumentViewModel _dds;

      public StudyData(ImageDicomFileDocumentViewModel dds) {
        _dds = dds;
      }

      public string UID {
        get {
          string val = null;
          _dds.GetString(Tag.STUDY_INSTANCE_UID, ref val);
          return val;
        }
        set {
          _dds.SetString(Tag.STUDY_INSTANCE_UID, value);
        }
      }

      public string AccessionNumber {
        get {
          string val = null;
          _dds.GetString(Tag.ACCESSION_NUMBER, ref val);
          return val;
        }
        set {
          _dds.SetString(Tag.ACCESSION_NUMBER, value);
        }
      }
    };

    public class SeriesData {
      protected ImageDicomFileDocumentViewModel _dds;

      public SeriesData(ImageDicomFileDocumentViewModel dds) {
        _dds = dds;
      }

      public string UID {
        get {
          string val = null;
          _dds.GetString(Tag.SERIES_INSTANCE_UID, ref val);
          return val;
        }
        set {
          _dds.SetString(Tag.SERIES_INSTANCE_UID, value);
        }
      }

      public string Modality {
        get {
          string val = null;
          _dds.GetString(Tag.MODALITY, ref val);
          return val;
        }
        set {
          _dds.SetString(Tag.MODALITY, value);
        }
      }

    }

    public class ImageData {
      protected ImageDicomFileDocumentViewModel _dds;
      public ImageData(ImageDicomFileDocumentViewModel dds) {
        _dds = dds;
      }
      public string UID {
        get {
          string val = null;
          _dds.GetString(Tag.SOP_INSTANCE_UID, ref val);
          return val;
        }
        set { _dds.SetString(Tag.SOP_INSTANCE_UID, value); }
      }

      public int InstanceNumber { get { return _dds.GetInteger(Tag.INSTANCE_NUMBER); } set { _dds.SetInteger(Tag.INSTANCE_NUMBER, value); } }
    }

    #endregion

    /// <summary>
    /// A new wrapper is created on every access. The wrappers hold no state, so creating them each
    /// time is harmless.
    /// </summary>
    public PatientData Patient { get { return new PatientData(this); } }
    public StudyData Study { get { return new StudyData(this); } }
    public SeriesData Series { get { return new SeriesData(this); } }
    public ImageData Image { get { return new ImageData(this); } }

    #region Tag Maintenance

    /// <summary>
    /// Set when this view model wraps a sequence item. It is used only when the model has no
    /// file-level DataSet.
    /// </summary>
    public Element Element {
      get { return _element; }
      set {
        lock (_dataLock) { _element = value; }
      }
    }

    /// <summary>
    /// A file-level DataSet always takes precedence over the wrapped element. When the file failed
    /// to load, this returns null.
    /// </summary>
    public Element DicomDatasetGetElement(Tag tag) {
      lock (_dataLock) {
        Element data = null;
        if (Model.LoadException == null) {
          if (Model.DicomFile.DataSet != null) {
            data = Model.DicomFile.DataSet.Get((VrDictionary.Tags)tag);
          }
          else if (_element != null) {
            data = _element.GetSequenceElement((VrDictionary.Tags)tag);
          }
        }
        return data;
      }
    }

    /// <summary>
    /// Removes the tag and adds the new element under one lock, so readers never see the tag
    /// missing in between. The tag argument, not newElement's own tag, decides what gets removed.
    /// </summary>
    public void SetElement(Tag tag, Element newElement) {
      lock (_dataLock) {
        if (Model.DicomFile.DataSet != null) {
          Model.DicomFile.DataSet.Remove((VrDictionary.Tags)tag);
        }
        else if (_element != null) {
          _element.RemoveSequenceElement((VrDictionary.Tags)tag);
        }
        AddElement(newElement);
      }
    }

    /// <summary>
    /// With neither a DataSet nor a wrapped element, the element is silently dropped.
    /// </summary>
    public void AddElement(Element e) {
      lock (_dataLock) {
        if (Model.DicomFile.DataSet != null) {
          Model.DicomFile.DataSet.Add(e);
        }
        else {
          if (_element != null) {
            _element.Add(e);
          }
        }
      }
    }

    /// <summary>
    /// Looks up the VR data for the requested tag.
    /// </summary>
    /// <param name="tag">The tag being requested.</param>
    /// <returns>the VR.  If it isn't found then it will return VR.UN.</returns>
    public static VR LookupVR(Tag tag) {
      //look in the default list
      VR vrVal = VR.UN;
      // The standard dictionary is consulted first, so a tag present in both dictionaries gets the
      // standard VR. A new dictionary instance is built on each call.
      IVrDictionary dict = new VrDictionary();
      if (dict.Exists((uint)tag)) {
        vrVal = dict.Vr((uint)tag);
      }
      //if not found, then check other lists
      if (vrVal == VR.UN) {
        dict = new PrivateDictionary();
        if (dict.Exists((uint)tag)) {
          vrVal = dict.Vr((uint)tag);
        }
      }
      return vrVal;
    }

    /// <summary>
    /// Each argument becomes value z of the tag. For example, SetTag(t, vr, "A", "B") stores "A" as
    /// value 0 and "B" as value 1.
    /// </summary>
    protected void SetTag(Tag tag, VR vr, params object[] newvals) {
      for (int z = 0; z < newvals.Length; z++) {
        SetTag(tag, vr, newvals[z], z);
      }
    }

    //for setting tags in image datasets
    protected void SetTag(Tag tag, VR vr, object newval, int index) {
      Element data = GetElement(tag);
      // Writing value 0 with a different VR replaces the whole element. Sequences are always
      // replaced whole.
      if (vr == VR.SQ || (data != null && data.VR != vr && index == 0)) {
        Remove(tag);
        data = null;
      }
      if (vr == VR.SQ) {
        data = (Element)newval;
        AddElement(data);
      }
      else {
        if (data == null) {
          data = new Element((VrDictionary.Tags)tag, vr);
          AddElement(data);
        }
        // An index at or beyond VM appends rather than filling a gap, so writing index 5 to a
        // one-value element stores the value at index 1.
        if (index >= data.VM) {
          data.Add(newval);
        }
        else {
          data.SetValue(index, newval);
        }
      }
    }
    #endregion

    #region name splitting and joining
    /// <summary>
    /// splits dicom standard names in first last format into two strings
    /// Format is GivenName MiddleName LastName
    /// </summary>
    public static string[] SplitName(string name) {
      string[] retval = new string[] { "", "" };
      //singularize the name here
      name = name.TrimEnd(new char[] { '^' });
      // Caret-separated names are split on the caret; otherwise the name is split on commas,
      // periods or semicolons. The first part is always the last name, and the rest form the first
      // name.
      string[] kens = (name.IndexOf('^') != -1) ? name.Split('^') : name.Split(',', '.', ';');
      // A single token containing spaces is re-split on spaces. For example, "John Smith" gives
      // last "John" and first "Smith".
      if (kens.Length == 1 && kens[0].Trim().IndexOf(' ') != -1) {
        //no way to know what first part and last part are so
        name = kens[0].Replace(' ', '^');
        return SplitName(name);
      }
      if (kens.Length > 0) {
        retval[1] = kens[0].Trim();
      }
      if (kens.Length > 1) {
        for (int i = 1; i < kens.Length; i++) {
          string s = kens[i].Trim();
          if (s.Length > 0) { retval[0] += s + " "; }
        }
        retval[0] = retval[0].Trim();
      }
      return retval;
    }

    /// <summary>
    /// JoinNames returns the string in dicom standard format LastName^FirstName^MiddleName
    /// </summary>
    public static string JoinNames(string firstName, string lastName) {
      // First-name spaces become carets, so the middle name ends up in its own component. For
      // example, ("Ann Lee", "Smith") gives "Smith^Ann^Lee".
      return String.Join("^", new string[] { (lastName != null) ? lastName : "",
                                             (firstName != null) ? firstName.Replace(' ', '^') : ""});
    }
    public static string JoinNames(string firstName, string lastName, string middleName) {
      return String.Join("^", new string[] { (lastName != null) ? lastName : "",
                                             (firstName != null) ? firstName.Replace(' ', '^') : "",
                                             (middleName != null) ? middleName : "",});
    }
    #endregion

    /// <summary>
    /// Fields are padded with spaces and the spaces are then turned into zeros. For example,
    /// 9:05:03 as TM gives "090503". An unknown VR yields an empty string.
    /// </summary>
    public static string GetDateTimeString(Tag tag, DateTime date) {
      string newval = "";
      switch (LookupVR(tag)) {
        case VR.DT:
          newval = String.Format("{0,4}{1,2}{2,2}{3,2}{4,2}{5,2}",
                                  date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
          break;
        case VR.TM:
          newval = String.Format("{0,2}{1,2}{2,2}",
                                  date.Hour, date.Minute, date.Second);
          break;
        case VR.DA:
          newval = String.Format("{0,4}{1,2}{2,2}",
                                  date.Year, date.Month, date.Day);
          break;
      }
      return newval.Replace(' ', '0');
    }

    /// <summary> dumps the contents of an element list to the debug trace for diagnostic purposes
    /// </summary>
    public static void TraceElementList(string name, ElementList list) {
      System.Diagnostics.Trace.WriteLine(
        String.Format("{0} element list:", name));
      if (list == null || list.Count == 0) {
        System.Diagnostics.Trace.WriteLine("<none>");
        return;
      }
      foreach (Element e in list) {
        object val = (e.VM > 0) ? e.GetValue(0) : null;
        System.Diagnostics.Trace.WriteLine(
          String.Format("{0:X8}: {1}", (uint)e.Tag, (val != null) ? val.ToString() : "(null)"));
      }
    }

    /// <summary> compares the ID of the fields for sorted enumeration 
    /// </summary>
    private class TagComparer : IComparer {
      /// <summary>
      /// Sorts by the numeric tag value. Both arguments must be Tag values, or the casts throw.
      /// </summary>
      public int Compare(object x, object y) {
        uint xTag = (uint)(Tag)x;
        uint yTag = (uint)(Tag)y;
        return xTag.CompareTo(yTag);
      }
    }

    #region Old and Meltavex Dicom Element Tags
    /// <summary>list of custom element tags (if a specific not-meltavex-specific use has been
    /// found then that field is instead added to the normal Tag enum) used or defined by 
    /// meltavex
    /// </summary>
    public enum OldMeltavexTag : uint {
      /// <summary>dimensionally reduced image compression ratio
      /// </summary>
      NR_COMPRESSION_RATIO = 0x00030003,

      /// <summary>non-zero if image is a selected key image by a radiologist
      /// </summary>
      NR_KEY_IMAGE_FLAG = 0x00030005,

      /// <summary>non-zero if image is selected for teaching
      /// </summary>
      NR_TEACHING_FILE_FLAG = 0x00030007,

      /// <summary>radiologist's username (data may be encrypted for compressed files)
      /// </summary>
      NR_ANNOTATING_DOCTOR = 0x0003000F,

      /// <summary>date that the rad last saved annotation data (data may be encrypted
      /// for compressed filtes)  YYYYMMDDHHMMSS format in LE order
      /// </summary>
      NR_ANNOTATION_DATE = 0x00030011,

      /// <summary>6.2 compressed("pen") annotation data
      /// </summary>
      NR_PEN_ANNOTATION = 0x00030013,

      /// <summary>6.2 compressed text annotation data
      /// </summary>
      NR_TEXT_ANNOTATION = 0x00030015,

      /// <summary>6.2 compressed 2-point measured annotation data
      /// </summary>
      NR_MEASURE_ANNOTATION = 0x00030017,

      /// <summary>6.2 compressed angle annotation data
      /// </summary>
      NR_ANGLE_ANNOTATION = 0x00030019,

      /// <summary>6.2 compressed voice annotation data
      /// </summary>
      NR_AUDIO_ANNOTATION = 0x0003001B,

      /// <summary>6.2 compressed text cursor annotation data
      /// </summary>
      NR_CURSOR_ANNOTATION = 0x0003001D,

      /// <summary>obligatory element which should always be zero to keep 5.1 viewers
      /// from crashing
      /// </summary>
      NR_5_1_COMPATIBILITY = 0x00050001,

      /// <summary>null terminated string storing the name of the compression lib.  currently
      /// set to "The World Meltavex"
      /// </summary>
      NR_COMPRESSION_LIB_NAME = 0x00050003,

      /// <summary>this string should contain the 
      /// semantic version of the viewer the client last used to open the file
      /// for writing. this is maintained only for the purpose of determining
      /// unreadability due to stateful data encoded by the client and is a
      /// read-only attribute for the purpose of debugging
      /// </summary>
      NR_PACS_VERSION = 0x00050005,

      /// <summary>major version number of the lib used to write the file in
      /// 0.5.x format
      /// </summary>
      NR_FILE_VERSION = 0x00050006,

      /// <summary>original file offset to the spatial pixel data.  this is the way that updated
      /// elements know where to write themselves effeciently without rereading the original
      /// file
      /// </summary>
      NR_PIXEL_OFFSET = 0x00050007,

      /// <summary>dcm-encoded meltavex annotations for 5.1 backward compatibility
      /// </summary>
      NR_COMPRESSED_DCM_ANNOTATIONS = 0x00050009,

      /// <summary>PACS site code in 0004x! format
      /// </summary>
      NR_SITE_CODE = 0x0005000B,

      /// <summary>JPEG-type tech settings in 0012x! format
      /// </summary>
      NR_TECH_SETTINGS = 0x0005000D,

      /// <summary>radiologist's username for images that have already been read
      /// </summary>
      NR_PREV_ANNOTATING_DOCTOR = 0x0005000F,

      /// <summary> last review date of the attached file.  YYYYMMDDHHMMSS format
      /// </summary>
      NR_PREV_ANNOTATION_DATE = 0x00050011,

      /// <summary>previous pen ("line") annotation data
      /// </summary>
      NR_PREV_LINE_ANNOTATION = 0x00050013,

      /// <summary>previous text annotation data
      /// </summary>
      NR_PREV_TEXT_ANNOTATION = 0x00050015,

      /// <summary>previous 2-point measurement annotation data
      /// </summary>
      NR_PREV_MEASURE_ANNOTATION = 0x00050017,

      /// <summary>previous angle annotation data
      /// </summary>
      NR_PREV_ANGLE_ANNOTATION = 0x00050019,

      /// <summary>previous voice annotation data
      /// </summary>
      NR_PREV_AUDIO_ANNOTATION = 0x0005001B,

      /// <summary>previous text cursor annotation data
      /// </summary>
      NR_PREV_CURSOR_ANNOTATION = 0x0005001D,

      /// <summary>following 5 elements are needed for backward compatibility with
      /// 5.x viewers
      /// </summary>
      NR_ZOOM_X_SOURCE_53 = 0x0005001F,

      NR_ZOOM_Y_SOURCE_53 = 0x00050021,

      NR_ZOOM_X_FACTOR_53 = 0x00050023,

      NR_ZOOM_Y_FACTOR_53 = 0x00050025,


      /// <summary>stores milenex specific info
      /// </summary>
      NR_MILENEX_INFO = 0x00050027,

      NR_REVIEW_DATE = 0x00050029,

      NR_REVIEW_TIME = 0x00050031,

      NR_REVIEW_USER = 0x00050033,

      /// <summary>image state elements storable in dicom with this used for open
      /// dicom and 6.x more than anything.  "float" format.
      /// </summary>
      NR_ZOOM_X = 0x00050035,

      /// <summary>float.
      /// </summary>
      NR_ZOOM_Y = 0x00050037,

      /// <summary>float.
      /// width of the region in the window
      /// </summary>
      NR_ZOOM_WIDTH = 0x00050039,

      /// <summary>float.
      /// </summary>
      NR_ZOOM_HEIGHT = 0x00050041,

      /// <summary>float.
      /// </summary>
      NR_WINDOW_CENTER = 0x00050043,

      /// <summary>float.
      /// </summary>
      NR_WINDOW_WIDTH = 0x00050045,

      /// <summary>long
      /// </summary>
      NR_NUMBER_OF_EXTRA_CHUNKS = 0x00050051,

      /// <summary>unsigned char.  if non-zero becomes a cinamatic movie.
      /// </summary>
      NR_MOVIE_FLAG = 0x00050053,

      /// <summary>float, to facilitate calcs during compression and decompress and resliding.
      /// for measurements on the original filetypes it is inferred from the field of measure
      /// </summary>
      NR_PIXEL_SPACING = 0x00050055,

      /// <summary>dicom type PNO, stores the original study and series uid in the case that this
      /// file was created from a modified version of it.  not neccessarily stored until a
      /// modification is saved
      /// </summary>
      NR_ORIGINAL_SERIES_UID = 0x00050057,

      /// <summary>dicom type PNO, stores the original study uid in the case that this
      /// file was created from a modified version of it
      /// </summary>
      NR_ORIGINAL_STUDY_UID = 0x00050058,

      /// <summary>dicom type PNO, stores the original patient name in the case that this
      /// file was created from a modified version of it
      /// </summary>
      NR_ORIGINAL_PATIENT_NAME = 0x00050059,

      /// <summary>dicom type PNO, stores the original instance number for things like dynamic
      /// mr
      /// </summary>
      NR_ORIGINAL_IMAGE_NUMBER = 0x00050061,

      /// <summary>dicom type PNO, unique id of the parent image if created for an animation or the like
      /// </summary>
      NR_ORIGINAL_SOP_INSTANCE_UID = 0x00050062,

      /// <summary>dicom type IS, number of dicom frames accounted for in the original image
      /// </summary>
      NR_ORIGINAL_NUMBER_OF_FRAMES = 0x00050063,

      /// <summary>special element in 0004x format that from the commit date that is used in the subsequent
      /// patient info datasets so that we can tell when a new set goes in
      /// </summary>
      NR_PATIENT_GROUP = 0x00500065,

      NR_MISSION_NAME = 0x00050101,

      NR_MISSION_PRESIDENT_NAME = 0x00050102,

      NR_MISSION_PRESIDENT_PHONE = 0x00050103,

      NR_MISSION_PRESIDENT_EMAIL = 0x00050104,

      NR_MISSION_DOCTOR_NAME = 0x00050105,

      NR_MISSION_DOCTOR_PHONE = 0x00050106,

      NR_MISSION_DOCTOR_EMAIL = 0x00050107,

      NR_START_DATE = 0x00050108,

      NR_PARENT_NAME = 0x00050109,

      NR_PARENT_PHONE = 0x00050110,

      NR_HOME_CITY = 0x00050111,

      NR_HOME_STATE = 0x00050112,

      NR_REVIEW_SYSTEMS = 0x00050119,

      NR_GENERAL_SYMPTOMS = 0x00050120,
      NR_RESP_RATE = 0x00050121,
      NR_BLOOD_PRESSURE = 0x00050122,
      NR_OXYGEN_PERCENTAGE = 0x00050123,
      NR_LAB_TESTS_1 = 0x00050124,
      NR_LAB_TESTS_2 = 0x00050125,
      NR_PATHOLOGY = 0x00050126,

      NR_PATIENT_HEIGHT = 0x00050127,
      NR_PATIENT_WEIGHT = 0x00050128,

      NR_TEMPERATURE = 0x00050129,
      NR_ALLERGIES = 0x00050130,
      NR_SURGERIES = 0x00050131,
      NR_PAST_MED_PROBLEMS = 0x00050132,
      NR_MEDICATIONS = 0x00050133,
      NR_MENTAL_ILLNESS = 0x00050134,

      NR_HEART_RATE = 0x00050135,

      /// <summary>between version 6.2 and 7.1 the noandroid structure annotation was
      /// no longer appearing to be necessary with hundreds of users.  support is slowly
      /// being phased out from the code - masked bitmap or goes out to the real overlay element
      /// </summary>
      NR_OVERLAY_DATA = 0x60003002,

      NR_OVERLAY_USERNAME = 0x60003003,

      NR_OVERLAY_DATE = 0x60003004,

      NR_OVERLAY_TIME = 0x60003005
    }
    #endregion

    #region Exceptions
    [Serializable]
    public class InvalidDicomImageException : System.ApplicationException, System.Runtime.Serialization.ISerializable {
      private uint m_offendingElement;
      private string m_offense;
      public InvalidDicomImageException(string msg, Exception inner)
        : base(msg, inner) {
        // When wrapping another InvalidDicomImageException, its element and offense are copied so
        // that the outer exception reports the same offender.
        if (inner is InvalidDicomImageException idie) {
          m_offendingElement = idie.OffendingElement;
          m_offense = idie.Offense;
        }
      }
      public InvalidDicomImageException(uint offendingElement, string offense)
        : this(offendingElement, offense, null) { }
      public InvalidDicomImageException(uint offendingElement, string offense, Exception inner)
        : base(String.Format("Offending element: {0}; Offense: {1}",
                             offendingElement, offense), inner) {
        m_offendingElement = offendingElement;
        m_offense = offense;
      }
      protected InvalidDicomImageException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
        : base(info, context) {
        // These keys must match the ones GetObjectData writes, or deserialization fails.
        m_offendingElement = info.GetUInt32("OffendingElement");
        m_offense = info.GetString("Offense");
      }
      void System.Runtime.Serialization.ISerializable.GetObjectData(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
        info.AddValue("OffendingElement", m_offendingElement);
        info.AddValue("Offense", m_offense);
      }
      public string Offense { get { return m_offense; } }
      public uint OffendingElement { get { return m_offendingElement; } }
    }

    [Serializable]
    public class MissingRequiredDicomElementException : InvalidDicomImageException {
      public MissingRequiredDicomElementException(uint offendingElement)
        : base(offendingElement, String.Format("Required tag not found ({0}).",
                                               offendingElement), null) { }
    }
    #endregion
    private class ElementEnumerable : IEnumerable {
      private Element _element;
      public ElementEnumerable(Element element) {
        _element = element;
      }

      /// <summary>
      /// Enumerates the wrapped sequence element's values. A null element throws here.
      /// </summary>
      IEnumerator IEnumerable.GetEnumerator() {
        return _element.GetValueEnumerator();
      }
    }
    public delegate void ChangedHandler(ImageDicomFileDocumentViewModel sender, int frame, bool justAppendedCompressedData);
    internal delegate void PixelDataChangedEventHandler(ImageDicomFileDocumentViewModel sender, int frame, bool justAppendedCompressedData);
    public delegate void AnnotationCompletionHandler(ImageDicomFileDocumentViewModel sender, Annotation annotation);
    public delegate DicomImageView
    CreateViewDelegate(ImageDicomFileDocumentViewModel image, int frameNumber, bool throwException);
    public enum DatasetType : byte {
      /// <summary>
      /// An unrecognized DICOM structured report.
      /// </summary>
      Unknown = 0x00,
      /// <summary>
      /// A DICOM image dataset.
      /// </summary>
      Image = 0x01,
      /// <summary>
      /// A DICOM Suvivellance Document (SUV) type of structured report.
      /// </summary>
      StructuredReport = 0x02,
      PresentationState = 0x03,
      WaveForm = 0x04
    }
  }
}
