/*
 * Exposes print request attributes held in an ElementList as typed properties. Each getter reads
 * its tag through the IODLegacy helpers, and each string setter rejects null and writes the value
 * with the VR named in the call. Integer attributes go through GetInteger/SetInteger, and the
 * light values go through GetUShort/SetUShort. CollationFlag maps between a bool and the texts YES
 * and NO. ReferencedStoredPrintSequence creates an empty sequence element on first access so
 * callers can fill it in place.
 */
using System;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
  public sealed class PrintRequestModule : IODLegacy
  {
    /// <summary>
    /// Every property below reads and writes the element list handed to the base class here.
    /// </summary>
    public PrintRequestModule(ElementList el) : base(el) { }

    // Number of Copies (2000,0010) 
    public int NumberOfCopies
    {
      get { return this.GetInteger(VrDictionary.Tags.NumberOfCopies); }
      set { this.SetInteger(VrDictionary.Tags.NumberOfCopies, value); }
    }

    //Print Priority (2000,0020) 
    public string PrintPriority
    {
      get { return GetString(VrDictionary.Tags.PrintPriority); }
      set
      {
        // Null is rejected before anything is written. Every string setter in this class does the
        // same.
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.PrintPriority, VR.CS, value);
      }
    }

    //Medium Type (2000,0030)
    public string MediumType
    {
      get { return GetString(VrDictionary.Tags.MediumType); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.MediumType, VR.CS, value);
      }
    }

    // Film Destination (2000,0040) 
    public string FilmDestination
    {
      get { return GetString(VrDictionary.Tags.FilmDestination); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.FilmDestination, VR.CS, value.ToString());
      }
    }

    // Film Session Label (2000,0050) 
    public string FilmSessionLabel
    {
      get { return GetString(VrDictionary.Tags.FilmSessionLabel); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        // The film session label is written with VR LO, unlike the CS code values around it.
        SetString(VrDictionary.Tags.FilmSessionLabel, VR.LO, value.ToString());
      }
    }

    // Memory Allocation (2000,0060) 
    public int MemoryAllocation
    {
      get { return this.GetInteger(VrDictionary.Tags.MemoryAllocation); }
      set { this.SetInteger(VrDictionary.Tags.MemoryAllocation, value); }
    }

    // Color Printing Flag (2000,0062) 
    public string ColorImagePrintingFlag
    {
      get { return GetString(VrDictionary.Tags.ColorImagePrintingFlagRetired); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.ColorImagePrintingFlagRetired, VR.CS, value);
      }
    }

    // Collation Flag (2000,0063) 
    public bool CollationFlag
    {
      get
      {
        // Case and surrounding spaces are ignored, so " yes " reads as true. Any other text,
        // including NO, reads as false.
        return GetString(VrDictionary.Tags.CollationFlagRetired).Trim().ToUpper() == "YES" ? true : false;
      }
      set
      {
        // Unlike the other setters, this one adds a new element with elist.Add instead of calling
        // SetString.
        string collationFlagValue = value ? "YES" : "NO";
        this.elist.Add(new Element(VrDictionary.Tags.CollationFlagRetired, VR.CS, collationFlagValue));
      }
    }

    // Annotation Flag (2000,0065) 
    public string AnnotationFlag
    {
      get { return GetString(VrDictionary.Tags.AnnotationFlagRetired); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.AnnotationFlagRetired, VR.CS, value);
      }
    }

    // Image Overlay Flag (2000,0067) 
    public string ImageOverlayFlag
    {
      get { return GetString(VrDictionary.Tags.ImageOverlayFlagRetired); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.ImageOverlayFlagRetired, VR.CS, value);
      }
    }

    // Presentation LUT Flag (2000,0069) 
    public string PresentationLUTFlag
    {
      get { return GetString(VrDictionary.Tags.PresentationLutFlagRetired); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.PresentationLutFlagRetired, VR.CS, value);
      }
    }

    // Image Box Presentation LUT Flag (2000,006A) 
    public string ImageBoxPresentationLUTFlag
    {
      get { return GetString(VrDictionary.Tags.ImageBoxPresentationLutFlagRetired); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.ImageBoxPresentationLutFlagRetired, VR.CS, value);
      }
    }

    public string ConfigurationInformation
    {
      get { return GetString(VrDictionary.Tags.ConfigurationInformation); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        // Configuration information is free text written with VR ST.
        SetString(VrDictionary.Tags.ConfigurationInformation, VR.ST, value);
      }
    }

    // Illumination (2010,015E) 
    public int Illumination
    {
      // Stored as an unsigned short element but exposed to callers as int.
      get { return this.GetUShort(VrDictionary.Tags.Illumination); }
      set { this.SetUShort(VrDictionary.Tags.Illumination, value); }
    }

    // Reflected Ambient Light (2010,0160) 
    public int ReflectedAmbientLight
    {
      get { return this.GetUShort(VrDictionary.Tags.ReflectedAmbientLight); }
      set { this.SetUShort(VrDictionary.Tags.ReflectedAmbientLight, value); }
    }

    // Owner ID (2100,0160) 
    public string OwnerID
    {
      get { return GetString(VrDictionary.Tags.OwnerId); }
      set
      {
        if (value == null) { throw new ArgumentNullException("value"); }
        SetString(VrDictionary.Tags.OwnerId, VR.SH, value);
      }
    }

    public ReferencedStoredPrintSequenceIOD ReferencedStoredPrintSequence
    {
      get
      {
        // An empty SQ element is created on first access so the wrapper always has an element to
        // bind to. Later accesses reuse that element.
        if (!elist.Exists(VrDictionary.Tags.ReferencedStoredPrintSequence))
        {
          elist.Add(new Element(VrDictionary.Tags.ReferencedStoredPrintSequence, VR.SQ));
        }

        // A new wrapper is built over the stored element on each call.
        ReferencedStoredPrintSequenceIOD list = new ReferencedStoredPrintSequenceIOD(elist.Get(VrDictionary.Tags.ReferencedStoredPrintSequence));
        return list;
      }
    }
  }
}
