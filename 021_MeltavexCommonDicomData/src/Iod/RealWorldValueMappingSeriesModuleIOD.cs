using System;

namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// Real World Value Mapping Series Module
   /// </summary>
   /// <remarks>Type 2 CP915</remarks>
   public sealed class RealWorldValueMappingSeriesModuleIOD : IODLegacy
   {


      /// <summary>Default constructor that creates an empty ElementList</summary>
      public RealWorldValueMappingSeriesModuleIOD() { }


      /// <summary>Creates an Information Object Definition with a specified ElementList</summary>
      /// <param name="el">ElementList</param>
      public RealWorldValueMappingSeriesModuleIOD(ElementList el) : base(el) { }

      /// <summary>
      /// Gets and sets the modality type
      /// </summary>
      /// <remarks>(0008,0060)</remarks>
      public string Modality
      {
         get { return GetString(VrDictionary.Tags.Modality); }
         set
         {
            // Null is refused rather than clearing the modality.
            if (value == null) throw new ArgumentNullException("value");
            // Written as CS, so the modality is a DICOM code string.
            SetString(VrDictionary.Tags.Modality, VR.CS, value);
         }
      }
   }
}
