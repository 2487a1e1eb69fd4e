using System;

namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// Basic Dose Module, Range Shifter Settings Sequence Element
   /// </summary>
   /// <remarks>This is Sequence SQ 300A,0560</remarks>
   public sealed class RangeShifterSettingsSequenceIOD : SQIOD
   {
      #region Constructors

      /// <summary>
      /// Creates a new, empty Range_Shifter_Settings_Sequence
      /// </summary>
      public RangeShifterSettingsSequenceIOD() : base(VrDictionary.Tags.RangeShifterSettingsSequence) { }


      /// <summary>
      /// Creates a new Range_Shifter_Settings_Sequence from an Element.
      /// </summary>
      /// <param name="e">An Element with the Range_Shifter_SettingsSequence tag.</param>
      /// <exception cref="ArgumentNullException">If <c>e</c> is null</exception>
      /// <exception cref="ApplicationException">If <c>e</c> contains another Tag</exception>
      public RangeShifterSettingsSequenceIOD(Element e) : base(e)
      {
         // A null element is refused with ArgumentNullException.
         if (e == null) throw new ArgumentNullException("e");
         // Only an element with the Range Shifter Settings Sequence tag is accepted.
         if (e.Tag != VrDictionary.Tags.RangeShifterSettingsSequence) throw new ApplicationException("Invalid Element for Range_Shifter_Settings_Sequence");
      }

      #endregion
      #region Methods

      /// <summary>
      /// Sets and Gets Referenced_Range_Shifter_Number
      /// </summary>
      /// <remarks>Tag 300C,0B36</remarks>
      public string ReferencedRangeShifterNumber
      {
         get { return GetString(VrDictionary.Tags.ReferencedRangeShifterNumber); }
         set
         {
            // Null is refused rather than clearing the value.
            if (value == null) throw new ArgumentNullException("value");
            // Written as IS, so the text must hold a decimal integer.
            SetString(VrDictionary.Tags.ReferencedRangeShifterNumber, VR.IS, value);
         }
      }

      /// <summary>
      /// Sets and Gets Range_Shifter_Setting
      /// </summary>
      /// <remarks>Tag 300A,0564</remarks>
      public string RangeShifterSetting
      {
         get { return GetString(VrDictionary.Tags.RangeShifterSetting); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // The setting is stored as LO free text.
            SetString(VrDictionary.Tags.RangeShifterSetting, VR.LO, value);
         }
      }
      /// <summary>
      /// Sets and Gets Isocenter_To_Range_Shifter_Distance
      /// </summary>
      /// <remarks>Tag 300A,0566</remarks>
      public FloatList IsocenterToRangeShifterDistance
      {
         // Reading adds an empty FL element when the tag is absent, so the list is never null and
         // the item gains the tag.
         get
         {
            if (!e.Exists(VrDictionary.Tags.IsocenterToRangeShifterDistance)) e.Add(new Element(VrDictionary.Tags.IsocenterToRangeShifterDistance, VR.FL));
            return new FloatList(e.GetSequenceElement(VrDictionary.Tags.IsocenterToRangeShifterDistance));
         }
      }
      /// <summary>
      /// Sets and Gets Range_Shifter_Water_Equivalent_Thickness
      /// </summary>
      /// <remarks>Tag 300A,056A</remarks>
      public FloatList RangeShifterWaterEquivalentThickness
      {
         get
         {
            // A first read adds an empty FL element for the thickness.
            if (!e.Exists(VrDictionary.Tags.RangeShifterWaterEquivalentThickness)) e.Add(new Element(VrDictionary.Tags.RangeShifterWaterEquivalentThickness, VR.FL));
            return new FloatList(e.GetSequenceElement(VrDictionary.Tags.RangeShifterWaterEquivalentThickness));
         }
      }
      #endregion
   }
}
