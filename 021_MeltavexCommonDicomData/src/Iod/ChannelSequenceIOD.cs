/*
 * Gives typed access to the attributes of a channel sequence held in the Element field e of the
 * SQIOD base. Scalar properties read and write single tags through the base string and decimal
 * helpers. String setters reject null and name their value representation (IS, CS, SH or LO),
 * while decimal setters leave the encoding to SetDecimal. The three nested-sequence properties
 * share one pattern: when their tag is absent they add an empty SQ element to e, then wrap it in
 * the matching sequence class, so reading them changes the dataset. The TYPE comments record the
 * attribute type of each tag.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// The GUID is the class identity seen by COM, so it must stay fixed for existing COM clients.
   /// </summary>
   [Guid("40ED6326-9B63-494b-9455-50408E61B47D")] 
[ClassInterface(ClassInterfaceType.None)]

   public sealed class ChannelSequenceIOD : SQIOD
   {

      /// <summary>
      /// Builds the wrapper from the ChannelSequence tag alone rather than from an existing
      /// element.
      /// </summary>
      public ChannelSequenceIOD() : base(VrDictionary.Tags.ChannelSequence){ }

      /// <summary>
      /// Wraps an existing element. A null element raises ArgumentNullException, and an element
      /// with any tag other than ChannelSequence raises ApplicationException, so the wrapper is
      /// never bound to another sequence.
      /// </summary>
      public ChannelSequenceIOD(Element e)
         : base(e)
      {
         if (e == null) { throw new ArgumentNullException("e"); }
         if (e.Tag != VrDictionary.Tags.ChannelSequence) { throw new System.ApplicationException("Invalid Element for Channel_Sequence"); }
      }

      //TYPE 1
      public string ChannelNumber
      {
         get
         {
            return GetString(VrDictionary.Tags.ChannelNumber);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            // IS values travel as strings, so the caller formats the number: "3" is stored exactly
            // as written and is not parsed here.
            SetString(VrDictionary.Tags.ChannelNumber, VR.IS, value);
         }
      }

      //TYPE 1C
      public decimal ChannelLength
      {
         get
         {
            return GetDecimal(VrDictionary.Tags.ChannelLength);
         }
         set
         {
            // SetDecimal receives no value representation, so the base decides how the decimal is
            // encoded for this tag.
            SetDecimal(VrDictionary.Tags.ChannelLength, value);
         }
      }

      //TYPE 1C
      public decimal ChannelTotalTime
      {
         get
         {
            return GetDecimal(VrDictionary.Tags.ChannelTotalTime);
         }
         set
         {
            SetDecimal(VrDictionary.Tags.ChannelTotalTime, value);
         }
      }

      //TYPE 1
      public string SourceMovementType
      {
         get
         {
            return GetString(VrDictionary.Tags.SourceMovementType);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            // Written as a code string (CS). The setter does not check the value against any list
            // of allowed codes.
            SetString(VrDictionary.Tags.SourceMovementType, VR.CS, value);
         }
      }

      //TYPE 1
      public string NumberOfPulses
      {
         get
         {
            return GetString(VrDictionary.Tags.NumberOfPulses);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.NumberOfPulses, VR.IS, value);
         }
      }

      //TYPE 1C
      public decimal PulseRepetitionInterval
      {
         get
         {
            return GetDecimal(VrDictionary.Tags.PulseRepetitionInterval);
         }
         set
         {
            SetDecimal(VrDictionary.Tags.PulseRepetitionInterval, value);
         }
      }

      //TYPE 1
      public string SourceApplicatorNumber
      {
         get
         {
            return GetString(VrDictionary.Tags.SourceApplicatorNumber);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.SourceApplicatorNumber, VR.IS, value);
         }
      }

      //TYPE 2
      public string SourceApplicatorID
      {
         get
         {
            return GetString(VrDictionary.Tags.SourceApplicatorId);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            // The applicator ID uses SH, while the name and manufacturer below use LO, so each tag
            // is written with a different value representation.
            SetString(VrDictionary.Tags.SourceApplicatorId, VR.SH, value);
         }
      }

      //TYPE 1
      public string SourceApplicatorType
      {
         get
         {
            return GetString(VrDictionary.Tags.SourceApplicatorType);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.SourceApplicatorType, VR.CS, value);
         }
      }

      //TYPE 2
      public string SourceApplicatorName
      {
         get
         {
            return GetString(VrDictionary.Tags.SourceApplicatorName);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.SourceApplicatorName, VR.LO, value);
         }
      }

      //TYPE 1
      public decimal SourceApplicatorLength
      {
         get
         {
            return GetDecimal(VrDictionary.Tags.SourceApplicatorLength);
         }
         set
         {
            // Like the other decimal setters, this one performs no range or sign check before
            // writing.
            SetDecimal(VrDictionary.Tags.SourceApplicatorLength, value);
         }
      }

      //TYPE 2
      public string SourceApplicatorManufacturer
      {
         get
         {
            return GetString(VrDictionary.Tags.SourceApplicatorManufacturer);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.SourceApplicatorManufacturer, VR.LO, value);
         }
      }

      //TYPE 3
      public string MaterialId
      {
         get
         {
            return GetString(VrDictionary.Tags.MaterialId);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            // Uses the same MaterialId tag as ChannelShieldSequenceIOD.MaterialId, but each reads
            // from its own element.
            SetString(VrDictionary.Tags.MaterialId, VR.SH, value);
         }
      }

      //TYPE 2
      public decimal SourceApplicatorWallNominalThickness
      {
         get
         {
            return GetDecimal(VrDictionary.Tags.SourceApplicatorWallNominalThickness);
         }
         set
         {
            SetDecimal(VrDictionary.Tags.SourceApplicatorWallNominalThickness, value);
         }
      }

      //TYPE 2
      public decimal SourceApplicatorWallNominalTransmission
      {
         get
         {
            return GetDecimal(VrDictionary.Tags.SourceApplicatorWallNominalTransmission);
         }
         set
         {
            SetDecimal(VrDictionary.Tags.SourceApplicatorWallNominalTransmission, value);
         }
      }

      //TYPE 1
      public decimal SourceApplicatorStepSize
      {
         get
         {
            return GetDecimal(VrDictionary.Tags.SourceApplicatorStepSize);
         }
         set
         {
            SetDecimal(VrDictionary.Tags.SourceApplicatorStepSize, value);
         }
      }

      //TYPE 1C
      public string ReferencedRoiNumber
      {
         get
         {
            return GetString(VrDictionary.Tags.ReferencedRoiNumber);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            // The referenced ROI number is stored as IS text and is not checked against any ROI
            // list here.
            SetString(VrDictionary.Tags.ReferencedRoiNumber, VR.IS, value);
         }
      }

      //TYPE 1C
      public string TransferTubeNumber
      {
         get
         {
            return GetString(VrDictionary.Tags.TransferTubeNumber);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.TransferTubeNumber, VR.IS, value);
         }
      }

      //TYPE 1C
      public decimal TransferTubeLength
      {
         get
         {
            return GetDecimal(VrDictionary.Tags.TransferTubeLength);
         }
         set
         {
            SetDecimal(VrDictionary.Tags.TransferTubeLength, value);
         }
      }

      //TYPE 2C
      public ChannelShieldSequenceIOD ChannelShieldSequence
      {
         get
         {
            // When no ChannelShieldSequence element exists, an empty SQ element is added to e
            // first. A second read finds that element and adds nothing more, but each read builds
            // a new wrapper object.
            if (!e.Exists(VrDictionary.Tags.ChannelShieldSequence))
            {
               e.Add(new Element(VrDictionary.Tags.ChannelShieldSequence, VR.SQ));
            }
            // The ChannelShieldSequenceIOD constructor checks the tag, so the element fetched here
            // must carry the ChannelShieldSequence tag or construction throws.
            return new ChannelShieldSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ChannelShieldSequence));
         }
      }

      //TYPE 1
      public string ReferencedSourceNumber
      {
         get
         {
            return GetString(VrDictionary.Tags.ReferencedSourceNumber);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.ReferencedSourceNumber, VR.IS, value);
         }
      }

      //TYPE 1C
      public string NumberOfControlPoints
      {
         get
         {
            return GetString(VrDictionary.Tags.NumberOfControlPoints);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            // The control-point count is stored as IS text. It is not compared here with the
            // number of items in BrachyControlPointSequence.
            SetString(VrDictionary.Tags.NumberOfControlPoints, VR.IS, value);
         }
      }

      //TYPE 1C
      public decimal FinalCumulativeTimeWeight
      {
         get
         {
            return GetDecimal(VrDictionary.Tags.FinalCumulativeTimeWeight);
         }
         set
         {
            SetDecimal(VrDictionary.Tags.FinalCumulativeTimeWeight, value);
         }
      }

      //TYPE 1
      public BrachyControlPointSequenceIOD BrachyControlPointSequence
      {
         get
         {
            // Follows the same add-if-missing pattern. To test for presence without creating the
            // element, call e.Exists directly rather than this getter.
            if (!e.Exists(VrDictionary.Tags.BrachyControlPointSequence))
            {
               e.Add(new Element(VrDictionary.Tags.BrachyControlPointSequence, VR.SQ));
            }
            return new BrachyControlPointSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.BrachyControlPointSequence));
         }
      }

      //TYPE 3
      public BrachyReferencedDoseReferenceSequenceIOD BrachyReferencedDoseReferenceSequence
      {
         get
         {
            // Although the TYPE comment marks this sequence as optional, reading the getter still
            // inserts an empty SQ element into e when none is present.
            if (!e.Exists(VrDictionary.Tags.BrachyReferencedDoseReferenceSequence))
            {
               e.Add(new Element(VrDictionary.Tags.BrachyReferencedDoseReferenceSequence, VR.SQ));
            }
            return new BrachyReferencedDoseReferenceSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.BrachyReferencedDoseReferenceSequence));
         }
      }

   }
}
