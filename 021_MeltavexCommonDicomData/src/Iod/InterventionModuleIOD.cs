using System;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// this class implements the intervention module.
    /// 
    /// this allows intervention data to be written in the dicom stream.
    /// </summary>
    public sealed class InterventionModuleIOD : IODLegacy
    {
      /// <summary>
      /// blank constructor.
      /// </summary>
      public InterventionModuleIOD()
      {
      }

      /// <summary>
      /// this allows an element list to be passed in
      /// and the data structure is completely setup
      /// </summary>
      /// <param name="el">the element list to be used</param>
      public InterventionModuleIOD(ElementList el)
        : base(el)
      {
      }

      /// <summary>
      /// makes sure that the intervention sequences are set-up, and creates an Advanced Sequence for manipulation
      /// </summary>
      public CodeSequenceMacroIOD InterventionSequence
      {
        // Reading this property adds an empty SQ element when the tag is absent, so a plain read
        // changes the element list.
        get
        {
          if (!elist.Exists(VrDictionary.Tags.InterventionalTherapySequence))
          {
            elist.Add(new Element(VrDictionary.Tags.InterventionalTherapySequence, VR.SQ));
          }
          // Each read returns a new wrapper around the same sequence element, so edits through any
          // of these wrappers reach the same data.
          return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.InterventionalTherapySequence));
        }
      }

      /// <summary>
      /// gets and sets the intervention status
      /// </summary>
      public string InterventionStatus
      {
        get { return GetString(VrDictionary.Tags.InterventionalStatus); }
        set
        {
          // Null is rejected before anything is written, so the stored status is never replaced by
          // null.
          if (value == null)
          {
            throw new ArgumentNullException("value");
          }
          // Stored as CS, so the value follows code-string rules.
          SetString(VrDictionary.Tags.InterventionalStatus, VR.CS, value);
        }
      }

      /// <summary>
      /// makes sure that the sequences are set up, and provides an Advanced Sequence for manipulation of drug codes
      /// </summary>
      public CodeSequenceMacroIOD InterventionDrugSequence
      {
        get
        {
          if (!elist.Exists(VrDictionary.Tags.InterventionDrugCodeSequence))
          {
            elist.Add(new Element(VrDictionary.Tags.InterventionDrugCodeSequence, VR.SQ));
          }
          return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.InterventionDrugCodeSequence));
        }
      }

      /// <summary>
      /// gets and sets the drug start time
      /// </summary>
      public DateTime InterventionDrugStartTime
      {
        // The value is handled as a time; the date part of the DateTime may not survive a write
        // and read back.
        get { return GetTime(VrDictionary.Tags.InterventionDrugStartTime); }
        set { SetTime(VrDictionary.Tags.InterventionDrugStartTime, value); }
      }

      /// <summary>
      /// gets and sets the intervention drug end time
      /// </summary>
      public DateTime InterventionDrugStopTime
      {
        get { return GetTime(VrDictionary.Tags.InterventionDrugStopTime); }
        set { SetTime(VrDictionary.Tags.InterventionDrugStopTime, value); }
      }

      /// <summary>
      /// ensures the administration contrast route sequences are existing, and provides an advanced sequence to help manipulate the route codes
      /// </summary>
      public CodeSequenceMacroIOD AdministrationRouteCodeSequence
      {
        get
        {
          // Reading this property adds an empty route sequence when it is missing, so the data set
          // changes even if the caller only reads.
          if (!elist.Exists(VrDictionary.Tags.AdministrationRouteCodeSequence))
          {
            elist.Add(new Element(VrDictionary.Tags.AdministrationRouteCodeSequence, VR.SQ));
          }
          return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.AdministrationRouteCodeSequence));
        }
      }

      /// <summary>
      /// gets and sets the intervention description
      /// </summary>
      public string InterventionDescription
      {
        get { return GetString(VrDictionary.Tags.InterventionDescription); }
        set
        {
          if (value == null)
          {
            throw new ArgumentNullException("value");
          }
          // Stored as ST, short text, unlike the CS code strings used for the status.
          SetString(VrDictionary.Tags.InterventionDescription, VR.ST, value);
        }
      }
    }

}
