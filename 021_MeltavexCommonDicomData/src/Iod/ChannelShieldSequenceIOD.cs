/*
 * Gives typed access to the attributes of a channel shield sequence held in the Element field of
 * the SQIOD base. String properties read by tag and reject null on write, using IS for the shield
 * and ROI numbers, SH for the ID and material, and LO for the name. The thickness and transmission
 * values go through the decimal helpers, which choose their own encoding. Instances come either
 * from the tag alone or from an existing element whose tag is validated; ChannelSequenceIOD builds
 * them the second way for its ChannelShieldSequence property.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// The fixed GUID is the COM identity of this class and has to stay unchanged for registered
   /// clients.
   /// </summary>
   [Guid("6332CBAE-C3B0-4f2a-8DB9-D0B4F5C84228")] 
[ClassInterface(ClassInterfaceType.None)]

   public sealed class ChannelShieldSequenceIOD : SQIOD
   {
      public ChannelShieldSequenceIOD() : base(VrDictionary.Tags.ChannelShieldSequence) { }

      /// <summary>
      /// A null element raises ArgumentNullException, and an element carrying any tag other than
      /// ChannelShieldSequence raises ApplicationException.
      /// </summary>
      public ChannelShieldSequenceIOD(Element e)
         : base(e)
      {
         if (e == null) { throw new ArgumentNullException("e"); }
         if (e.Tag != VrDictionary.Tags.ChannelShieldSequence) { throw new System.ApplicationException("Invalid Element for Channel_Shield_Sequence"); }
      }

      public string ChannelShieldNumber
      {
         get
         {
            return GetString(VrDictionary.Tags.ChannelShieldNumber);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.ChannelShieldNumber, VR.IS, value);
         }
      }

      public string ChannelShieldID
      {
         get
         {
            return GetString(VrDictionary.Tags.ChannelShieldId);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.ChannelShieldId, VR.SH, value);
         }
      }

      public string ChannelShieldName
      {
         get
         {
            return GetString(VrDictionary.Tags.ChannelShieldName);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.ChannelShieldName, VR.LO, value);
         }
      }

      /// <summary>
      /// Reads the same MaterialId tag that ChannelSequenceIOD exposes, but from this shield
      /// element rather than from the enclosing channel.
      /// </summary>
      public string MaterialId
      {
         get
         {
            return GetString(VrDictionary.Tags.MaterialId);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.MaterialId, VR.SH, value);
         }
      }

      //TYPE 2
      public decimal ChannelShieldNominalThickness
      {
         get
         {
            return GetDecimal(VrDictionary.Tags.ChannelShieldNominalThickness);
         }
         set
         {
            // The decimal is passed without a value representation, so its encoding is left to
            // SetDecimal in the base.
            SetDecimal(VrDictionary.Tags.ChannelShieldNominalThickness, value);
         }
      }

      //TYPE 2
      public decimal ChannelShieldNominalTransmission
      {
         get
         {
            return GetDecimal(VrDictionary.Tags.ChannelShieldNominalTransmission);
         }
         set
         {
            // The transmission value is not checked for range here, so any decimal the caller
            // supplies is written.
            SetDecimal(VrDictionary.Tags.ChannelShieldNominalTransmission, value);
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
            SetString(VrDictionary.Tags.ReferencedRoiNumber, VR.IS, value);
         }
      }

   }
}
