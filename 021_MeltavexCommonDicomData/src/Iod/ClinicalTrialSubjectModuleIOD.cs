/*
 * Exposes seven clinical trial subject attributes (sponsor, protocol ID and name, site ID and
 * name, subject ID and reading ID) as string properties over the element list managed by
 * IODLegacy. Each getter reads its own tag through GetString. Each setter throws
 * ArgumentNullException on null and otherwise writes through SetString with the LO value
 * representation, so every value here is encoded the same way.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// The GUID fixes the COM identity of the class, and ClassInterfaceType.None leaves COM clients
   /// only its implemented interfaces.
   /// </summary>
   [Guid("8A8C3C20-7176-4caf-9BD8-1625360EB01D")] 
[ClassInterface(ClassInterfaceType.None)]

   public sealed class ClinicalTrialSubjectModuleIOD : IODLegacy
   {
      public ClinicalTrialSubjectModuleIOD() : base() { }

      public ClinicalTrialSubjectModuleIOD(ElementList elist) : base(elist) { }

      public string ClinicalTrialSponsorName
      {
         get
         {
            return GetString(VrDictionary.Tags.ClinicalTrialSponsorName);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.ClinicalTrialSponsorName, VR.LO, value);
         }
      }

      public string ClinicalTrialProtocolID
      {
         get
         {
            return GetString(VrDictionary.Tags.ClinicalTrialProtocolId);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.ClinicalTrialProtocolId, VR.LO, value);
         }
      }

      public string ClinicalTrialProtocolName
      {
         get
         {
            return GetString(VrDictionary.Tags.ClinicalTrialProtocolName);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.ClinicalTrialProtocolName, VR.LO, value);
         }
      }

      public string ClinicalTrialSiteID
      {
         get
         {
            return GetString(VrDictionary.Tags.ClinicalTrialSiteId);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.ClinicalTrialSiteId, VR.LO, value);
         }
      }

      public string ClinicalTrialSiteName
      {
         get
         {
            return GetString(VrDictionary.Tags.ClinicalTrialSiteName);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.ClinicalTrialSiteName, VR.LO, value);
         }
      }

      public string ClinicalTrialSubjectID
      {
         get
         {
            return GetString(VrDictionary.Tags.ClinicalTrialSubjectId);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            // The subject ID and the subject reading ID below are separate tags, so setting one
            // does not change the other.
            SetString(VrDictionary.Tags.ClinicalTrialSubjectId, VR.LO, value);
         }
      }

      public string ClinicalTrialSubjectReadingID
      {
         get
         {
            return GetString(VrDictionary.Tags.ClinicalTrialSubjectReadingId);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.ClinicalTrialSubjectReadingId, VR.LO, value);
         }
      }

   }
}
