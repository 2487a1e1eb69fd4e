/*
 * Exposes one clinical trial series attribute, the coordinating center name, as a string property
 * over the base element list. The getter reads it by tag, and the setter rejects null and writes
 * it as LO.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltavex.Common.DicomData.Iod
{
   [Guid("2152A066-5DE4-47f2-AF18-E2288AD1438D")] 
[ClassInterface(ClassInterfaceType.None)]

   public sealed class ClinicalTrialSeriesModuleIOD : IODLegacy
   {
      public ClinicalTrialSeriesModuleIOD() : base() { }

      public ClinicalTrialSeriesModuleIOD(ElementList elist) : base(elist) { }

      public string ClinicalTrialCoordinatingCenterName
      {
         get
         {
            return GetString(VrDictionary.Tags.ClinicalTrialCoordinatingCenterName);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.ClinicalTrialCoordinatingCenterName, VR.LO, value);
         }
      }
   }
}
