namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// Real World Value Mapping Module
   /// </summary>
   /// <remarks>Type 2 CP915</remarks>
   public sealed class RealWorldValueMappingModuleIOD : IODLegacy
   {


      /// <summary>Default constructor that creates an empty ElementList</summary>
      public RealWorldValueMappingModuleIOD() { }


      /// <summary>Creates an Information Object Definition with a specified ElementList</summary>
      /// <param name="el">ElementList</param>
      public RealWorldValueMappingModuleIOD(ElementList el) : base(el) { }


      /// <summary>
      /// Sets and gets the Content Date
      /// </summary>
      /// <remarks>(0008,0023)</remarks>
      public System.DateTime ContentDate
      {
         // Date and time are held in separate tags; ContentDateTime below combines them.
         get { return GetDate(VrDictionary.Tags.ContentDate); }
         set { SetDate(VrDictionary.Tags.ContentDate, value); }
      }

      /// <summary>
      /// Sets and gets the Content Time
      /// </summary>
      /// <remarks>(0008,0033)</remarks>
      public System.DateTime ContentTime
      {
         get { return GetTime(VrDictionary.Tags.ContentTime); }
         set { SetTime(VrDictionary.Tags.ContentTime, value); }
      }

      /// <summary>
      /// Concatenates Get and Set access to the ContentDate and ContentTime values
      /// </summary>
      public System.DateTime ContentDateTime
      {
         // The date and time tags are read together as one value.
         get { return GetCombinedDateTime(VrDictionary.Tags.ContentDate, VrDictionary.Tags.ContentTime); }
         set
         {
            // Both tags are written from one value, date first, then time.
            SetDate(VrDictionary.Tags.ContentDate, value);
            SetTime(VrDictionary.Tags.ContentTime, value);
         }
      }

      /// <summary>
      /// Sets and Gets the clip number of the Real World Value Mapping
      /// </summary>
      /// <remarks>(0020,0013)</remarks>  
      public int InstanceNumber
      {
         get { return GetUShort(VrDictionary.Tags.InstanceNumber); }
         set { SetUShort(VrDictionary.Tags.InstanceNumber, (short)value); }
      }

      /// <summary>
      /// Sets and Gets the Real World Value Mapping Label
      /// </summary>
      /// <remarks>Type 1, (0070,0080)</remarks>
      public string ContentLabel
      {
         // The label is held in the Content Presentation Label tag.
         get { return GetString(VrDictionary.Tags.ContentPresentationLabel); }
         set
         {
            if (value == null) throw new System.ArgumentNullException("value");
            // Written as CS, the DICOM Code String representation.
            SetString(VrDictionary.Tags.ContentPresentationLabel, VR.CS, value);
         }
      }

      /// <summary>
      /// Sets and Gets the Real World Value Mapping Description
      /// </summary>
      /// <remarks>Type 2, (0070,0081)</remarks>
      public string ContentDescription
      {
         get { return GetString(VrDictionary.Tags.ContentPresentationDescription); }
         set
         {
            if (value == null) throw new System.ArgumentNullException("value");
            // Written as LO, the DICOM Long String representation.
            SetString(VrDictionary.Tags.ContentPresentationDescription, VR.LO, value);
         }
      }

      /// <summary>
      /// Sets and Gets the name of the Real World Value Mapping Creator
      /// </summary>
      /// <remarks>Type 2, (0070,0084)</remarks>
      public PersonName ContentCreatorsName
      {
         get { return GetPersonName(VrDictionary.Tags.PresentationCreatorsName); }
         set
         {
            // Null is refused because the full name is read from the value.
            if (value == null) throw new System.ArgumentNullException("value");
            // Only the full name text is stored, as PN, the DICOM Person Name representation.
            SetString(VrDictionary.Tags.PresentationCreatorsName, VR.PN, value.FullName);
         }
      }
      /// <summary>
      /// Gets and Sets the Content Creator's Identification Code Sequence
      /// </summary>
      public CodeSequenceMacroIOD ContentCreatorsIdentificationSequence
      {
         get
         {
            // A first read adds an empty SQ element so code items can be appended in place.
            if (!elist.Exists(VrDictionary.Tags.ContentCreatorsIdentificationCodeSequence)) elist.Add(new Element(VrDictionary.Tags.ContentCreatorsIdentificationCodeSequence, VR.SQ));
            return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ContentCreatorsIdentificationCodeSequence));
         }
      }

      /// <summary>
      /// Gets the Referenced Image Real World Value Mapping Sequence
      /// </summary>
      public ReferencedInstanceIOD ReferencedImageRealWorldValueMappingSequence
      {
         // Returns a wrapper over the mapping reference sequence tag.
         get { return GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedImageRealWorldValueMappingSequence); }
      }

      /// <summary>
      /// Gets the Referenced Image Sequence
      /// </summary>
      public ReferencedInstanceIOD ReferencedImageSequence
      {
         get { return GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedImageSequence); }
      }
   }
}
