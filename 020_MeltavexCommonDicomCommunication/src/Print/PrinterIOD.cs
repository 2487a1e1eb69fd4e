/*
 * Presents printer attributes held in an ElementList as typed properties. String setters reject
 * null and write with a fixed VR, and getters read through GetString. The multi-valued attributes
 * SoftwareVersions, DateLastCalibration and TimeOfLastCalibration add an empty element of the
 * matching VR (LO, DA or TM) the first time they are read. They then return a list wrapper over
 * that element, so callers add values through the returned list.
 */
using System;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
  public sealed class PrinterIOD : IODLegacy
  {
    /// <summary>
    /// Starts with whatever element list the base parameterless constructor provides. The other
    /// constructor wraps an existing list.
    /// </summary>
    public PrinterIOD()
    {
    }

    public PrinterIOD(ElementList el) : base(el) { }

    public string PrinterStatus
    {
      get { return GetString(VrDictionary.Tags.PrinterStatus); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.PrinterStatus, VR.CS, value);
      }
    }

    public string PrinterStatusInfo
    {
      get { return GetString(VrDictionary.Tags.PrinterStatusInfo); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.PrinterStatusInfo, VR.CS, value);
      }
    }

    public string PrinterName
    {
      get { return GetString(VrDictionary.Tags.PrinterName); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.PrinterName, VR.LO, value);
      }
    }

    public string Manufacturer
    {
      get { return GetString(VrDictionary.Tags.Manufacturer); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.Manufacturer, VR.LO, value);
      }
    }

    public string ManufacturerModelName
    {
      get { return GetString(VrDictionary.Tags.ManufacturersModelName); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.ManufacturersModelName, VR.LO, value);
      }
    }

    public string DeviceSerialNumber
    {
      get { return GetString(VrDictionary.Tags.DeviceSerialNumber); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.DeviceSerialNumber, VR.LO, value);
      }
    }

    public StringList SoftwareVersions
    {
      get
      {
        // Reading this property changes the list: an empty LO element is added if the tag is
        // absent, so even a read-only access leaves SoftwareVersions present.
        if (!elist.Exists(VrDictionary.Tags.SoftwareVersions))
        {
          elist.Add(new Element(VrDictionary.Tags.SoftwareVersions, VR.LO));
        }

        StringList list = new StringList(elist.Get(VrDictionary.Tags.SoftwareVersions));
        return list;
      }
    }

    public DateList DateLastCalibration
    {
      get { 
        if(!elist.Exists(VrDictionary.Tags.DateOfLastCalibration) ) {
          elist.Add(new Element(VrDictionary.Tags.DateOfLastCalibration, VR.DA));
        }

        // Each read returns a new DateList over the same stored element.
        DateList list = new DateList(elist.Get(VrDictionary.Tags.DateOfLastCalibration));
        return list;
      }
    }

    public TimeList TimeOfLastCalibration
    {
      get { 
        if(!elist.Exists(VrDictionary.Tags.TimeOfLastCalibration) ) {
          elist.Add(new Element(VrDictionary.Tags.TimeOfLastCalibration, VR.TM));
        }

        TimeList list = new TimeList(elist.Get(VrDictionary.Tags.TimeOfLastCalibration));
        return list;
      }
    }

    public string FilmDestination
    {
      get { return GetString(VrDictionary.Tags.FilmDestination); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.FilmDestination, VR.CS, value);
      }
    }
  }
}
