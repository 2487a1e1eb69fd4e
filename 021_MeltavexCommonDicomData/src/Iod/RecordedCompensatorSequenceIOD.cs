using System;

namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// Recorded Compensator Sequence
   /// </summary>
   public sealed class RecordedCompensatorSequenceIOD : SQIOD
   {
      #region Constructors

      /// <summary>
      /// Creates a new, empty Recorded_Compensator_Sequence
      /// </summary>
      public RecordedCompensatorSequenceIOD() : base(VrDictionary.Tags.RecordedCompensatorSequence) { }


      /// <summary>
      /// Creates a new Recorded_Compensator_Sequence from an Element.
      /// </summary>
      /// <param name="e">An Element with the Recorded_Compensator_Sequence tag.</param>
      /// <exception cref="ArgumentNullException">If <c>e</c> is null</exception>
      /// <exception cref="ApplicationException">If <c>e</c> contains another Tag</exception>
      public RecordedCompensatorSequenceIOD(Element e) : base(e)
      {
         // A null element is refused with ArgumentNullException.
         if (e == null) throw new ArgumentNullException("e");
         // Only an element with the Recorded Compensator Sequence tag is accepted.
         if (e.Tag != VrDictionary.Tags.RecordedCompensatorSequence) throw new ApplicationException("Invalid Element for Recorded_Compensator_Sequence");
      }

      #endregion
      #region Methods

      /// <summary>
      /// Sets and Gets the Referenced_Compensator_Number
      /// </summary>
      /// <remarks>Tag 300C,00D0</remarks>
      public string ReferencedCompensatorNumber
      {
         get { return GetString(VrDictionary.Tags.ReferencedCompensatorNumber); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as IS, so the text must hold a decimal integer.
            SetString(VrDictionary.Tags.ReferencedCompensatorNumber, VR.IS, value);
         }
      }


      /// <summary>
      /// Sets and Gets the Compensator_Type
      /// </summary>
      /// <remarks>Tag 300A,00EE</remarks>
      public string CompensatorType
      {
         get { return GetString(VrDictionary.Tags.CompensatorType); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as CS, a coded compensator type term.
            SetString(VrDictionary.Tags.CompensatorType, VR.CS, value);
         }
      }


      /// <summary>
      /// Sets and Gets the Compensator_ID
      /// </summary>
      /// <remarks>Tag 300A,00E5</remarks>
      public string CompensatorId
      {
         get { return GetString(VrDictionary.Tags.CompensatorId); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as SH, the DICOM Short String representation.
            SetString(VrDictionary.Tags.CompensatorId, VR.SH, value);
         }
      }


      /// <summary>
      /// Sets and Gets Accessory_Code 
      /// </summary>
      /// <remarks>Tag 300A,00F9</remarks>
      public string AccessoryCode
      {
         get { return GetString(VrDictionary.Tags.AccessoryCode); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as LO, the DICOM Long String representation.
            SetString(VrDictionary.Tags.AccessoryCode, VR.LO, value);
         }
      }

      #endregion
   }
}
