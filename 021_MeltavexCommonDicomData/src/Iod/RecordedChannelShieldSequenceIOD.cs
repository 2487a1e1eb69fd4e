using System;

namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// Recorded Channel Shield Sequence
   /// </summary>
   /// <remarks>This is Sequence SQ 300A,0292</remarks>
   public sealed class RecordedChannelShieldSequenceIOD : SQIOD
   {
      #region Constructors

      /// <summary>
      /// Creates a new, empty Recorded_Channel_Shield_Sequence
      /// </summary>
      public RecordedChannelShieldSequenceIOD() : base(VrDictionary.Tags.RecordedChannelShieldSequence) { }


      /// <summary>
      /// Creates a new Recorded_Channel_Shield_Sequence from an Element.
      /// </summary>
      /// <param name="e">An Element with the Recorded_Channel_Shield_Sequence tag.</param>
      /// <exception cref="ArgumentNullException">If <c>e</c> is null</exception>
      /// <exception cref="ApplicationException">If <c>e</c> contains another Tag</exception>
      public RecordedChannelShieldSequenceIOD(Element e) : base(e)
      {
         // A null element is refused with ArgumentNullException.
         if (e == null) throw new ArgumentNullException("e");
         // Only an element with the Recorded Channel Shield Sequence tag is accepted.
         if (e.Tag != VrDictionary.Tags.RecordedChannelShieldSequence) throw new ApplicationException("Invalid element for Recorded_Channel_Shield_Sequence");
      }

      #endregion
      #region Methods

      /// <summary>
      /// Sets and Gets the Referenced_Channel_Shield_Number
      /// </summary>
      /// <remarks>300C,009B</remarks>
      public string ReferencedChannelShieldNumber
      {
         get { return GetString(VrDictionary.Tags.ReferencedChannelShieldNumber); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as IS, so the text must hold a decimal integer.
            SetString(VrDictionary.Tags.ReferencedChannelShieldNumber, VR.IS, value);
         }
      }

      /// <summary>
      /// Sets and Gets the Channel_Shield_ID
      /// </summary>
      /// <remarks>Tag 300A,0294</remarks>
      public string ChannelShieldID
      {
         get { return GetString(VrDictionary.Tags.ChannelShieldId); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as SH, the DICOM Short String representation.
            SetString(VrDictionary.Tags.ChannelShieldId, VR.SH, value);
         }
      }
      /// <summary>
      /// Sets and Gets the Channel_Shield_Name
      /// </summary>
      /// <remarks>Tag 300A,0295</remarks>
      public string ChannelShieldName
      {
         get { return GetString(VrDictionary.Tags.ChannelShieldName); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as LO, the DICOM Long String representation.
            SetString(VrDictionary.Tags.ChannelShieldName, VR.LO, value);
         }
      }
      #endregion
   }
}
