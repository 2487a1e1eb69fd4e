/*
 * Exposes the clinical trial time point ID and description over the base element list. Getters
 * read by tag, and setters reject null before writing. The ID is written as LO and the description
 * as ST.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltavex.Common.DicomData.Iod
{
   [Guid("E261784B-7163-4871-9BC7-7F4E04EC6B0D")] 
[ClassInterface(ClassInterfaceType.None)]

   public sealed class ClinicalTrialStudyModuleIOD : IODLegacy
   {
      public ClinicalTrialStudyModuleIOD() : base() { }

      public ClinicalTrialStudyModuleIOD(ElementList elist) : base(elist) { }

      public string ClinicalTrialTimePointID
      {
         get
         {
            return GetString(VrDictionary.Tags.ClinicalTrialTimePointId);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.ClinicalTrialTimePointId, VR.LO, value);
         }
      }

      public string ClinicalTrialTimePointDescription
      {
         get
         {
            return GetString(VrDictionary.Tags.ClinicalTrialTimePointDescription);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            // ST is used here instead of LO, so the description is encoded as short text rather
            // than a long string.
            SetString(VrDictionary.Tags.ClinicalTrialTimePointDescription, VR.ST, value);
         }
      }
   }
}
