using System;

namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// Recorded Channel Sequence
   /// </summary>
   public sealed class RecordedChannelSequenceIOD : SQIOD
   {
      #region Constructors

      /// <summary>
      /// Creates a new, empty Recorded_Channel_Sequence
      /// </summary>
      public RecordedChannelSequenceIOD() : base(VrDictionary.Tags.RecordedChannelSequence) { }


      /// <summary>
      /// Creates a new Recorded_Channel_Sequence from an Element.
      /// </summary>
      /// <param name="e">An Element with the Recorded_Channel_Sequence tag.</param>
      /// <exception cref="ArgumentNullException">If <c>e</c> is null</exception>
      /// <exception cref="ApplicationException">If <c>e</c> contains another Tag</exception>
      public RecordedChannelSequenceIOD(Element e) : base(e)
      {
         // A null element is refused with ArgumentNullException.
         if (e == null) throw new ArgumentNullException("e");
         // Only an element with the Recorded Channel Sequence tag is accepted; any other tag
         // raises ApplicationException.
         if (e.Tag != VrDictionary.Tags.RecordedChannelSequence) throw new ApplicationException("Invalid element for Recorded_Channel_Sequence");
      }

      #endregion
      #region Methods

      /// <summary>
      /// Sets and Gets the Channel_Number
      /// </summary>
      /// <remarks>(300C,00A4)</remarks>
      public string ChannelNumber
      {
         get { return GetString(VrDictionary.Tags.ChannelNumber); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as IS, so the channel number text must hold a decimal integer.
            SetString(VrDictionary.Tags.ChannelNumber, VR.IS, value);
         }
      }

      /// <summary>
      /// Sets and gets the Channel_Length value
      /// </summary>
      public decimal ChannelLength
      {
         // Length and times are exchanged as decimal values through the shared helpers.
         get { return GetDecimal(VrDictionary.Tags.ChannelLength); }
         set { SetDecimal(VrDictionary.Tags.ChannelLength, value); }
      }

      /// <summary>
      /// Sets and Gets the Specified_Channel_Total_Time
      /// </summary>
      public decimal SpecifiedChannelTotalTime
      {
         get { return GetDecimal(VrDictionary.Tags.SpecifiedChannelTotalTime); }
         set { SetDecimal(VrDictionary.Tags.SpecifiedChannelTotalTime, value); }
      }

      /// <summary>
      /// Sets and Gets the Delivered_Channel_Total_Time
      /// </summary>
      public decimal DeliveredChannelTotalTime
      {
         get { return GetDecimal(VrDictionary.Tags.DeliveredChannelTotalTime); }
         set { SetDecimal(VrDictionary.Tags.DeliveredChannelTotalTime, value); }
      }

      /// <summary>
      /// Sets and Gets the Source_Movement_Type
      /// </summary>
      /// <remarks>Tag 300A,02B4</remarks>
      public string SourceMovementType
      {
         get { return GetString(VrDictionary.Tags.SourceMovementType); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as CS, a coded movement type term.
            SetString(VrDictionary.Tags.SourceMovementType, VR.CS, value);
         }
      }

      /// <summary>
      /// Sets and Gets the Specified_Number_Of_Pulses
      /// </summary>
      public string SpecifiedNumberOfPulses
      {
         // Pulse counts are kept as Integer String text rather than parsed.
         get { return GetString(VrDictionary.Tags.SpecifiedNumberOfPulses); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as IS, so the text must hold a decimal integer such as "10".
            SetString(VrDictionary.Tags.SpecifiedNumberOfPulses, VR.IS, value);
         }
      }

      /// <summary>
      /// Sets and Gets the Delivered_Number_Of_Pulses
      /// </summary>
      public string DeliveredNumberOfPulses
      {
         get { return GetString(VrDictionary.Tags.DeliveredNumberOfPulses); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            SetString(VrDictionary.Tags.DeliveredNumberOfPulses, VR.IS, value);
         }
      }

      /// <summary>
      /// Sets and Gets the Specified_Pulse_Repetition_Interval
      /// </summary>
      public decimal SpecifiedPulseRepetitionInterval
      {
         // Intervals are exchanged as decimal values through the shared helpers.
         get { return GetDecimal(VrDictionary.Tags.SpecifiedPulseRepetitionInterval); }
         set { SetDecimal(VrDictionary.Tags.SpecifiedPulseRepetitionInterval, value); }
      }

      /// <summary>
      /// Sets and Gets the Delivered_Pulse_Repetition_Interval
      /// </summary>
      public decimal DeliveredPulseRepetitionInterval
      {
         get { return GetDecimal(VrDictionary.Tags.DeliveredPulseRepetitionInterval); }
         set { SetDecimal(VrDictionary.Tags.DeliveredPulseRepetitionInterval, value); }
      }

      /// <summary>
      /// Sets and Gets the ReferencedMeasuredDoseReferenceSequence
      /// </summary>
      /// <remarks>Tag 300C,008B</remarks>
      public ReferencedMeasuredDoseReferenceSequenceIOD ReferencedMeasuredDoseReferenceSequence
      {
         get
         {
            // Reading adds an empty SQ element when absent, so the returned wrapper is never null
            // and the item gains the tag.
            if (!e.Exists(VrDictionary.Tags.ReferencedMeasuredDoseReferenceSequence)) e.Add(new Element(VrDictionary.Tags.ReferencedMeasuredDoseReferenceSequence, VR.SQ));
            // The wrapper checks the tag, so it must be built from this exact sequence element.
            return new ReferencedMeasuredDoseReferenceSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedMeasuredDoseReferenceSequence));
         }
      }
      /// <summary>
      /// Sets and Gets the Referenced_Calculated_Dose_Reference_Sequence
      /// </summary>
      /// <remarks>Tag 300C,00C0</remarks>
      public ReferencedCalculatedDoseReferenceSequenceIOD ReferencedCalculatedDoseReferenceSequence
      {
         get
         {
            // A first read adds an empty SQ element for the calculated dose references.
            if (!e.Exists(VrDictionary.Tags.ReferencedCalculatedDoseReferenceSequence)) e.Add(new Element(VrDictionary.Tags.ReferencedCalculatedDoseReferenceSequence, VR.SQ));
            return new ReferencedCalculatedDoseReferenceSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedCalculatedDoseReferenceSequence));
         }
      }
      /// <summary>
      /// Sets and Gets the Recorded_Source_Applicator_Sequence
      /// </summary>
      /// <remarks>Tag 300A,0290</remarks>
      public RecordedSourceApplicatorSequenceIOD RecordedSourceApplicatorSequence
      {
         get
         {
            // A first read adds an empty SQ element for the source applicators.
            if (!e.Exists(VrDictionary.Tags.RecordedSourceApplicatorSequence)) e.Add(new Element(VrDictionary.Tags.RecordedSourceApplicatorSequence, VR.SQ));
            return new RecordedSourceApplicatorSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RecordedSourceApplicatorSequence));
         }
      }
      /// <summary>
      /// Sets and Gets the Recorded_Channel_Shield_Sequence
      /// </summary>
      /// <remarks>Tag 300A,0292</remarks>
      public RecordedChannelShieldSequenceIOD RecordedChannelShieldSequence
      {
         get
         {
            // A first read adds an empty SQ element for the channel shields.
            if (!e.Exists(VrDictionary.Tags.RecordedChannelShieldSequence)) e.Add(new Element(VrDictionary.Tags.RecordedChannelShieldSequence, VR.SQ));
            return new RecordedChannelShieldSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RecordedChannelShieldSequence));
         }
      }
      /// <summary>
      /// Sets and Gets the Referenced_Source_Number
      /// </summary>
      /// <remarks>300C,0283</remarks>
      public string ReferencedSourceNumber
      {
         get { return GetString(VrDictionary.Tags.ReferencedSourceNumber); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as IS, so the text must hold a decimal integer.
            SetString(VrDictionary.Tags.ReferencedSourceNumber, VR.IS, value);
         }
      }
      /// <summary>
      /// Sets and Gets the Safe_Position_Exit_Date
      /// </summary>
      /// <remarks>Tag 300A,0296</remarks>
      public System.DateTime SafePositionExitDate
      {
         get { return GetDate(VrDictionary.Tags.SafePositionExitDate); }
         set { SetDate(VrDictionary.Tags.SafePositionExitDate, value); }
      }
      /// <summary>
      /// Sets and Gets the Safe_Position_Exit_Time
      /// </summary>
      /// <remarks>Tag 300A,0298</remarks>
      public System.DateTime SafePositionExitTime
      {
         get { return GetTime(VrDictionary.Tags.SafePositionExitTime); }
         set { SetTime(VrDictionary.Tags.SafePositionExitTime, value); }
      }

      /// <summary>
      /// Concatenates Get and Set access to the SafePositionExitDate and SafePositionExitTime values
      /// </summary>
      public System.DateTime SafePositionExitDateTime
      {
         // Exit date and time are read together as one value.
         get { return GetCombinedDateTime(VrDictionary.Tags.SafePositionExitDate, VrDictionary.Tags.SafePositionExitTime); }
         set
         {
            // Both exit tags are written from one value, date first, then time.
            SetDate(VrDictionary.Tags.SafePositionExitDate, value);
            SetTime(VrDictionary.Tags.SafePositionExitTime, value);
         }
      }

      /// <summary>
      /// Sets and Gets the Safe_Position_Return_Date
      /// </summary>
      /// <remarks>Tag 300A,029C</remarks>
      public System.DateTime SafePositionReturnDate
      {
         get { return GetDate(VrDictionary.Tags.SafePositionReturnDate); }
         set { SetDate(VrDictionary.Tags.SafePositionReturnDate, value); }
      }
      /// <summary>
      /// Sets and Gets the Safe_Position_Return_Time
      /// </summary>
      /// <remarks>Tag 300A,029E</remarks>
      public System.DateTime SafePositionReturnTime
      {
         get { return GetTime(VrDictionary.Tags.SafePositionReturnTime); }
         set { SetTime(VrDictionary.Tags.SafePositionReturnTime, value); }
      }

      /// <summary>
      /// Concatenates Get and Set access to the SafePositionReturnDateand SafePositionReturnTime values
      /// </summary>
      public System.DateTime SafePositionReturnDateTime
      {
         // Return date and time are read together as one value.
         get { return GetCombinedDateTime(VrDictionary.Tags.SafePositionReturnDate, VrDictionary.Tags.SafePositionReturnTime); }
         set
         {
            // Both return tags are written from one value, date first, then time.
            SetDate(VrDictionary.Tags.SafePositionReturnDate, value);
            SetTime(VrDictionary.Tags.SafePositionReturnTime, value);
         }
      }

      /// <summary>
      /// Sets and Gets the Number_Of_Control_Points
      /// </summary>
      /// <remarks>Tag 300A,0110</remarks>
      public string NumberOfControlPoints
      {
         // The count is kept as Integer String text rather than parsed.
         get { return GetString(VrDictionary.Tags.NumberOfControlPoints); }
         set
         {
            if (value == null) throw new ArgumentNullException("value");
            // Written as IS, so the text must hold a decimal integer.
            SetString(VrDictionary.Tags.NumberOfControlPoints, VR.IS, value);
         }
      }
      /// <summary>
      /// Sets and Gets the Brachy_Control_Point_Delivered_Sequence
      /// </summary>
      public BrachyControlPointDeliveredSequenceIOD BrachyControlPointDeliveredSequence
      {
         get
         {
            // A first read adds an empty SQ element so delivered control points can be appended in
            // place.
            if (!e.Exists(VrDictionary.Tags.BrachyControlPointDeliveredSequence)) e.Add(new Element(VrDictionary.Tags.BrachyControlPointDeliveredSequence, VR.SQ));
            return new BrachyControlPointDeliveredSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.BrachyControlPointDeliveredSequence));
         }
      }
      #endregion
   }
}
