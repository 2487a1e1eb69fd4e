using System;

namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// Recorded Block Sequence
   /// </summary>
   /// <remarks>This is Sequence SQ 300A,0130</remarks>
   public sealed class RecordedBlockSequenceIOD : SQIOD
   {
      #region Constructors

      /// <summary>
      /// Creates a new, empty Recorded_Block_Sequence
      /// </summary>
      public RecordedBlockSequenceIOD() : base(VrDictionary.Tags.RecordedBlockSequence) { }


      /// <summary>
      /// Creates a new Recorded_Block_Sequence from an Element.
      /// </summary>
      /// <param name="e">An Element with the Recorded_Block_Sequence tag.</param>
      /// <exception cref="ArgumentNullException">If <c>e</c> is null</exception>
      /// <exception cref="ApplicationException">If <c>e</c> contains another Tag</exception>
      public RecordedBlockSequenceIOD(Element e) : base(e)
      {
         // A null element is refused with ArgumentNullException.
         if (e == null) throw new ArgumentNullException("e");
         // Only an element with the Recorded Block Sequence tag is accepted.
         if (e.Tag != VrDictionary.Tags.RecordedBlockSequence) throw new ApplicationException("Invalid element for Recorded_Block_Sequence");
      }

      #endregion


      /// <summary>
      /// Sets and Gets the Block_Tray_ID
      /// </summary>
      /// <remarks>Tag 300A,0138</remarks>
      public string BlockTrayId
      {
         get { return GetString(VrDictionary.Tags.BlockTrayId); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as SH, the DICOM Short String representation.
            SetString(VrDictionary.Tags.BlockTrayId, VR.SH, value);
         }
      }

      /// <summary>
      /// Sets and Gets the Accessory_Code
      /// </summary>
      /// <remarks>Tag 300A,00F9</remarks>
      public string AccessoryCode
      {
         get { return GetString(VrDictionary.Tags.AccessoryCode); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            SetString(VrDictionary.Tags.AccessoryCode, VR.LO, value);
         }
      }

      /// <summary>
      /// Sets and Gets the Referenced_Block_Number
      /// </summary>
      /// <remarks>Tag 300c,0111</remarks>
      public string ReferencedBlockNumber
      {
         get { return GetString(VrDictionary.Tags.ReferencedBlockNumber); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as IS, so the text must hold a decimal integer.
            SetString(VrDictionary.Tags.ReferencedBlockNumber, VR.IS, value);
         }
      }

      /// <summary>
      /// Sets and Gets the Block_Name
      /// </summary>
      /// <remarks>300A,00EC</remarks>
      public string BlockName
      {
         get { return GetString(VrDictionary.Tags.BlockName); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as LO, the DICOM Long String representation.
            SetString(VrDictionary.Tags.BlockName, VR.LO, value);
         }
      }
   }
}
