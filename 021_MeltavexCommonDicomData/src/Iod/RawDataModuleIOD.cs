namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// RawDataModuleIOD
   /// </summary>
   /// <remarks>Type 2, CP 915</remarks>
   public sealed class RawDataModuleIOD : IODLegacy
   {
      /// <summary>Default constructor that creates an empty ElementList</summary>
      public RawDataModuleIOD() { }


      /// <summary>Creates an Information Object Definition with a specified ElementList</summary>
      /// <param name="el">ElementList</param>
      public RawDataModuleIOD(ElementList el) : base(el) { }

      /// <summary>
      /// Sets and gets the Instance NUmber
      /// </summary>
      /// <remarks>(0020,0013)</remarks>
      public int InstanceNumber
      {
         get { return GetInteger(VrDictionary.Tags.InstanceNumber); }
         // The instance number is stored as an integer through the shared helper.
         set { SetInteger(VrDictionary.Tags.InstanceNumber, value); }
      }

      /// <summary>
      /// Sets and gets the Content Date
      /// </summary>
      /// <remarks>(0008,0023)</remarks>
      public System.DateTime ContentDate
      {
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
            // The date part is written first, then the time part, both from the same value, so the
            // two tags always describe one instant after this setter.
            SetDate(VrDictionary.Tags.ContentDate, value);
            SetTime(VrDictionary.Tags.ContentTime, value);
         }
      }

      /// <summary>
      /// Sets and gets the Acquisition Date Time
      /// </summary>
      /// <remarks>(0008,002A)</remarks>
      public System.DateTime AcquisitionDatetime
      {
         get { return GetDateTime(VrDictionary.Tags.AcquisitionDateTime); }
         set { SetDateTime(VrDictionary.Tags.AcquisitionDateTime, value); }
      }



      /// <summary>
      /// Sets and Gets the CreatorVersionUID
      /// </summary>
      /// <remarks>(0008,0014)</remarks>
      public Uid CreatorVersionUID
      {
         get { return GetUid(VrDictionary.Tags.CreatorVersionUid); }
         set { SetUid(VrDictionary.Tags.CreatorVersionUid, value); }
      }

      /// <summary>
      /// Sets and gets Referenced Instance Sequence
      /// </summary>
      /// <remarks>(0008,114A) </remarks>
      public ReferencedInstanceIOD ReferencedInstanceSequence
      {
         get { return GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedInstanceSequence); }
      }
      /// <summary>
      /// Gets and Sets Refrenced SOP Class UID
      /// </summary>
      public AbstractSyntax ReferencedSOPClassUID
      {
         get { return GetASN(VrDictionary.Tags.ReferencedSopClassUid); }
         // The getter returns an AbstractSyntax while the setter takes it through the UID helper.
         set { SetUid(VrDictionary.Tags.ReferencedSopClassUid, value); }
      }
      /// <summary>
      /// Gets and Sets Referenced SOP Instance UID
      /// </summary>
      public Uid ReferencedSOPInstanceUID
      {
         get { return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid); }
         set { SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value); }
      }
      /// <summary>
      /// Get and sets the referenced frame number
      /// </summary>
      /// <remarks>(0008,1160)</remarks>
      public IntegerList ReferencedFrameNumber
      {
         get
         {
            // Reading adds an empty IS element when the tag is absent, so the list is never null
            // and the object gains the tag.
            if (!elist.Exists(VrDictionary.Tags.ReferencedFrameNumber)) elist.Add(new Element(VrDictionary.Tags.ReferencedFrameNumber, VR.IS));
            // The list wraps the stored element, so frame numbers added through it are kept.
            return new IntegerList(elist.Get(VrDictionary.Tags.ReferencedFrameNumber));
         }
      }
      /// <summary>
      /// Gets and Sets the Purpose of Reference Code Sequence (Code Sequence Macro)
      /// </summary>  
      /// <remarks>(0040, A170)</remarks>
      public CodeSequenceMacroIOD PurposeofReferenceCodeSequence
      {
         get
         {
            // A first read adds an empty SQ element so code items can be appended in place.
            if (!elist.Exists(VrDictionary.Tags.PurposeOfReferenceCodeSequence)) elist.Add(new Element(VrDictionary.Tags.PurposeOfReferenceCodeSequence, VR.SQ));
            return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PurposeOfReferenceCodeSequence));
         }
      }
   }
}
