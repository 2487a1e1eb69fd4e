/*
 * Gives typed access to cardiac synchronization attributes kept in the element list managed by the
 * IODLegacy base. Each property maps to one tag: the getter reads it through a base helper and the
 * setter writes it back. String setters throw on null before anything is written. Code strings are
 * written as CS, while the RR limits and interval counts stay strings written as IS. The specified
 * RR interval goes through the double helpers instead.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// ClassInterfaceType.None stops COM from generating a class interface, so COM clients reach the
   /// object only through the interfaces it implements.
   /// </summary>
   [Guid("17ED4C5A-2104-4229-8B1B-37EB462C36F5")] 
	[ClassInterface(ClassInterfaceType.None)]

   public sealed class CardiacSynchronizationModuleIOD : IODLegacy
   {
      public CardiacSynchronizationModuleIOD()
         : base()
      {
      }

      public CardiacSynchronizationModuleIOD(ElementList elist)
         : base(elist)
      {
      }

      public string CardiacSynchronizationTechnique
      {
         get
         {
            return GetString(VrDictionary.Tags.CardiacSynchronizationTechnique);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.CardiacSynchronizationTechnique, VR.CS, value);
         }
      }

      public string CardiacSignalSource
      {
         get
         {
            return GetString(VrDictionary.Tags.CardiacSignalSource);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.CardiacSignalSource, VR.CS, value);
         }
      }

      /// <summary>
      /// This is the only numeric property here. Its setter passes no value representation, so the
      /// base SetDouble helper decides how the double is encoded.
      /// </summary>
      public double CardiacRRIntervalSpecified
      {
         get
         {
            return GetDouble(VrDictionary.Tags.CardiacRRIntervalSpecified);
         }
         set
         {
            SetDouble(VrDictionary.Tags.CardiacRRIntervalSpecified, value);
         }
      }

      public string CardiacBeatRejectionTechnique
      {
         get
         {
            return GetString(VrDictionary.Tags.CardiacBeatRejectionTechnique);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.CardiacBeatRejectionTechnique, VR.CS, value);
         }
      }

      /// <summary>
      /// The IS value is kept as text, so setting "400" stores those characters as given. Nothing
      /// here checks it against HighRRValue.
      /// </summary>
      public string LowRRValue
      {
         get
         {
            return GetString(VrDictionary.Tags.LowRRValue);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.LowRRValue, VR.IS, value);
         }
      }

      public string HighRRValue
      {
         get
         {
            return GetString(VrDictionary.Tags.HighRRValue);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.HighRRValue, VR.IS, value);
         }
      }

      public string IntervalsAcquired
      {
         get
         {
            return GetString(VrDictionary.Tags.IntervalsAcquired);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            // IntervalsAcquired and IntervalsRejected are independent tags. Nothing here checks
            // that the rejected count stays at or below the acquired count.
            SetString(VrDictionary.Tags.IntervalsAcquired, VR.IS, value);
         }
      }

      public string IntervalsRejected
      {
         get
         {
            return GetString(VrDictionary.Tags.IntervalsRejected);
         }
         set
         {
            if (value == null) { throw new ArgumentNullException("value"); }
            SetString(VrDictionary.Tags.IntervalsRejected, VR.IS, value);
         }
      }
   }
}
