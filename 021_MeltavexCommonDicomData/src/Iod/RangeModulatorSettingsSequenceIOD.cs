using System;

namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// Basic Dose Module, Range Modulator Settings Sequence Element
   /// </summary>
   /// <remarks>This is Sequence SQ 300A,0320</remarks>
   public sealed class RangeModulatorSettingsSequenceIOD : SQIOD
   {
      #region Constructors

      /// <summary>
      /// Creates a new, empty Range_Modulator_Settings_Sequence
      /// </summary>
      public RangeModulatorSettingsSequenceIOD() : base(VrDictionary.Tags.RangeModulatorSettingsSequence) { }


      /// <summary>
      /// Creates a new Range_Modulator_Settings_Sequence from an Element.
      /// </summary>
      /// <param name="e">An Element with the Range_Modulator_SettingsSequence tag.</param>
      /// <exception cref="ArgumentNullException">If <c>e</c> is null</exception>
      /// <exception cref="ApplicationException">If <c>e</c> contains another Tag</exception>
      public RangeModulatorSettingsSequenceIOD(Element e) : base(e)
      {
         // A null check here still guarantees callers get ArgumentNullException rather than a
         // later failure on the tag test.
         if (e == null) throw new ArgumentNullException("e");
         // Only an element carrying the Range Modulator Settings Sequence tag is accepted, so the
         // accessors below always read from the right item.
         if (e.Tag != VrDictionary.Tags.RangeModulatorSettingsSequence) throw new ApplicationException("Invalid Element for Range_Modulator_Settings_Sequence");
      }

      #endregion

      /// <summary>
      /// Sets and Gets the Referenced_Range_Modulator_Number value
      /// </summary>
      /// <remarks>This is Tag 300C,0B42</remarks>
      public string ReferencedRangeModulatorNumber
      {
         // The number is kept as text so the stored Integer String is returned exactly as written.
         get { return GetString(VrDictionary.Tags.ReferencedRangeModulatorNumber); }
         set
         {
            // Null is refused rather than treated as removing the value.
            if (value == null) throw new ArgumentNullException("value");
            // Stored as IS, the DICOM Integer String, so a value like "3" stays a decimal number
            // in text form.
            SetString(VrDictionary.Tags.ReferencedRangeModulatorNumber, VR.IS, value);
         }
      }


      /// <summary>
      /// Sets and Gets the Range_Modulator_Gating_Start_Value value
      /// </summary>
      /// <remarks>This is Tag 300A,0C4C</remarks>
      public FloatList RangeModulatorGatingStartValue
      {
         // Reading has a side effect: a missing tag is first added as an empty FL element, so the
         // returned list is never null and the item gains the tag.
         get
         {
            // After this line the tag exists, so a later save includes it even if nothing was
            // written to the list.
            if (!e.Exists(VrDictionary.Tags.RangeModulatorGatingStartValue)) e.Add(new Element(VrDictionary.Tags.RangeModulatorGatingStartValue, VR.FL));
            // The list wraps the stored element, so values added through it land in this sequence
            // item.
            return new FloatList(e.GetSequenceElement(VrDictionary.Tags.RangeModulatorGatingStartValue));
         }
      }

      /// <summary>
      /// Sets and Gets the Range_Modulator_Gating_Stop_Value value
      /// </summary>
      /// <remarks>This is Tag 300A,0C4E</remarks>
      public FloatList RangeModulatorGatingStopValue
      {
         get
         {
            // As with the start value, a first read adds an empty FL element for the stop value.
            if (!e.Exists(VrDictionary.Tags.RangeModulatorGatingStopValue)) e.Add(new Element(VrDictionary.Tags.RangeModulatorGatingStopValue, VR.FL));
            return new FloatList(e.GetSequenceElement(VrDictionary.Tags.RangeModulatorGatingStopValue));
         }
      }

      /// <summary>
      /// Sets and Gets the Range_Modulator_Gating_Start_Water_Equivalent_Thickness value
      /// </summary>
      /// <remarks>This is Tag 300A,0C50</remarks>
      public FloatList RangeModulatorGatingStartWaterEquivalentThickness
      {
         get
         {
            // A first read adds an empty FL element, so the thickness list can be filled in place.
            if (!e.Exists(VrDictionary.Tags.RangeModulatorGatingStartWaterEquivalentThickness)) e.Add(new Element(VrDictionary.Tags.RangeModulatorGatingStartWaterEquivalentThickness, VR.FL));
            return new FloatList(e.GetSequenceElement(VrDictionary.Tags.RangeModulatorGatingStartWaterEquivalentThickness));
         }
      }

      /// <summary>
      /// Sets and Gets the Range_Modulator_Gating_Stop_Water_Equivalent_Thickness value
      /// </summary>
      /// <remarks>This is Tag 300A,0C52</remarks>
      public FloatList RangeModulatorGatingStopWaterEquivalentThickness
      {
         get
         {
            // A first read adds an empty FL element for the stop thickness.
            if (!e.Exists(VrDictionary.Tags.RangeModulatorGatingStopWaterEquivalentThickness)) e.Add(new Element(VrDictionary.Tags.RangeModulatorGatingStopWaterEquivalentThickness, VR.FL));
            return new FloatList(e.GetSequenceElement(VrDictionary.Tags.RangeModulatorGatingStopWaterEquivalentThickness));
         }
      }

      /// <summary>
      /// Sets and Gets the Isocenter_To_Range_Modulator_Distance value
      /// </summary>
      /// <remarks>This is Tag 300A,0C54</remarks>
      public FloatList IsocenterToRangeModulatorDistance
      {
         get
         {
            // A first read adds an empty FL element for the distance.
            if (!e.Exists(VrDictionary.Tags.IsocenterToRangeModulatorDistance)) e.Add(new Element(VrDictionary.Tags.IsocenterToRangeModulatorDistance, VR.FL));
            return new FloatList(e.GetSequenceElement(VrDictionary.Tags.IsocenterToRangeModulatorDistance));
         }
      }
   }
}
