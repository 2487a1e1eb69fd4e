using System;

namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// Basic Dose Module, Range Shifter Sequence Element
   /// </summary>
   /// <remarks>This is Sequence SQ 300A,0312</remarks>
   public sealed class RangeShifterSequenceIOD : SQIOD
   {
      #region Constructors

      /// <summary>
      /// Creates a new, empty Range_Shifter_Sequence
      /// </summary>
      public RangeShifterSequenceIOD() : base(VrDictionary.Tags.RangeShifterSequence) { }


      /// <summary>
      /// Creates a new Range_Shifter_Sequence from an Element.
      /// </summary>
      /// <param name="e">An Element with the Range_Shifter_Sequence tag.</param>
      /// <exception cref="ArgumentNullException">If <c>e</c> is null</exception>
      /// <exception cref="ApplicationException">If <c>e</c> contains another Tag</exception>
      public RangeShifterSequenceIOD(Element e) : base(e)
      {
         // A null element is refused with ArgumentNullException.
         if (e == null) throw new ArgumentNullException("e");
         // Only an element with the Range Shifter Sequence tag is accepted; any other tag raises
         // ApplicationException.
         if (e.Tag != VrDictionary.Tags.RangeShifterSequence) throw new ApplicationException("Invalid Element for Range_Shifter_Sequence");
      }

      #endregion
      #region Methods

      /// <summary>
      /// Sets and Gets Range_Shifter_Number
      /// </summary>
      /// <remarks>Tag 300C,0B32</remarks>
      public string RangeShifterNumber
      {
         // The number is returned as the stored Integer String text, not parsed.
         get { return GetString(VrDictionary.Tags.RangeShifterNumber); }
         set
         {
            // Null is refused rather than clearing the value.
            if (value == null) throw new ArgumentNullException("value");
            // Written as IS, so the text must hold a decimal integer such as "1".
            SetString(VrDictionary.Tags.RangeShifterNumber, VR.IS, value);
         }
      }

      /// <summary>
      /// Sets and Gets Range_Shifter_ID
      /// </summary>
      /// <remarks>Tag 300A,0C58</remarks>
      public string RangeShifterID
      {
         get { return GetString(VrDictionary.Tags.RangeShifterID); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as SH, the DICOM Short String representation.
            SetString(VrDictionary.Tags.RangeShifterID, VR.SH, value);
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
      /// <summary>
      /// Sets and Gets Range_Shifter_Type
      /// </summary>
      /// <remarks>Tag 300A,0C59</remarks>
      public string RangeShifterType
      {
         get { return GetString(VrDictionary.Tags.RangeShifterType); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as CS, the DICOM Code String representation, for a coded type term.
            SetString(VrDictionary.Tags.RangeShifterType, VR.CS, value);
         }
      }
      /// <summary>
      /// Sets and Gets Range_Shifter_Description
      /// </summary>
      /// <remarks>Tag 300A,0C5A</remarks>
      public string RangeShifterDescription
      {
         get { return GetString(VrDictionary.Tags.RangeShifterDescription); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as LO, the DICOM Long String representation.
            SetString(VrDictionary.Tags.RangeShifterDescription, VR.LO, value);
         }
      }
      #endregion
   }
}
