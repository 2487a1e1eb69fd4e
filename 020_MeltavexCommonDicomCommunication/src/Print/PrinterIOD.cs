using System;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
  /// <summary>
  /// Typed view over an element list for printer attributes; each string setter rejects null, so
  /// clearing a value has to go through the element list itself.
  /// </summary>
  public sealed class PrinterIOD : IODLegacy
  {
    public PrinterIOD()
    {
    }

    public PrinterIOD(ElementList el) : base(el) { }

    public string PrinterStatus
    {
      get { return GetString(VrDictionary.Tags.PRINTER_STATUS); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.PRINTER_STATUS, VR.CS, value);
      }
    }

    public string PrinterStatusInfo
    {
      get { return GetString(VrDictionary.Tags.PRINTER_STATUS_INFO); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.PRINTER_STATUS_INFO, VR.CS, value);
      }
    }

    public string PrinterName
    {
      get { return GetString(VrDictionary.Tags.PRINTER_NAME); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.PRINTER_NAME, VR.LO, value);
      }
    }

    public string Manufacturer
    {
      get { return GetString(VrDictionary.Tags.MANUFACTURER); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.MANUFACTURER, VR.LO, value);
      }
    }

    public string ManufacturerModelName
    {
      get { return GetString(VrDictionary.Tags.MANUFACTURER_MODEL_NAME); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.MANUFACTURER_MODEL_NAME, VR.LO, value);
      }
    }

    public string DeviceSerialNumber
    {
      get { return GetString(VrDictionary.Tags.DEVICE_SERIAL_NUMBER); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.DEVICE_SERIAL_NUMBER, VR.LO, value);
      }
    }

    /// <summary>
    /// Reading this property has a side effect: an empty LO element is added when absent, so a
    /// later write through the returned list has an element to land in.
    /// </summary>
    public StringList SoftwareVersions
    {
      get
      {
        if (!elist.Exists(VrDictionary.Tags.SOFTWARE_VERSIONS))
        {
          elist.Add(new Element(VrDictionary.Tags.SOFTWARE_VERSIONS, VR.LO));
        }

        StringList list = new StringList(elist.Get(VrDictionary.Tags.SOFTWARE_VERSIONS));
        return list;
      }
    }

    /// <summary>
    /// Like SoftwareVersions, this getter inserts an empty DA element when none exists, so merely
    /// reading it changes the element list.
    /// </summary>
    public DateList DateLastCalibration
    {
      get { 
        if(!elist.Exists(VrDictionary.Tags.DATE_OF_LAST_CALIBRATION) ) {
          elist.Add(new Element(VrDictionary.Tags.DATE_OF_LAST_CALIBRATION, VR.DA));
        }

        DateList list = new DateList(elist.Get(VrDictionary.Tags.DATE_OF_LAST_CALIBRATION));
        return list;
      }
    }

    /// <summary>
    /// This getter inserts an empty TM element when absent; reading it after DateLastCalibration
    /// leaves both calibration elements present even if empty.
    /// </summary>
    public TimeList TimeOfLastCalibration
    {
      get { 
        if(!elist.Exists(VrDictionary.Tags.TIME_OF_LAST_CALIBRATION) ) {
          elist.Add(new Element(VrDictionary.Tags.TIME_OF_LAST_CALIBRATION, VR.TM));
        }

        TimeList list = new TimeList(elist.Get(VrDictionary.Tags.TIME_OF_LAST_CALIBRATION));
        return list;
      }
    }

    public string FilmDestination
    {
      get { return GetString(VrDictionary.Tags.FILM_DESTINATION); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.FILM_DESTINATION, VR.CS, value);
      }
    }
  }
}
