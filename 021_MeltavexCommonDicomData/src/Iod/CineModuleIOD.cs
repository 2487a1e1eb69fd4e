/*
 * Exposes cine playback attributes from an element list held by the IODLegacy base. Each attribute
 * comes as a pair: a Has property that asks BaseElementList whether the tag exists, and a value
 * property that reads or writes it through the typed base helpers. Callers can therefore test
 * presence before reading a value. FrameTimeVectors and the multiplexed audio sequence differ:
 * when their tag is absent, their getters add an empty DS or SQ element to elist and then wrap it,
 * so reading them adds the tag. ActualFrameDuration is marked obsolete in favour of
 * FrameTimeVectors.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;

namespace Meltavex.Common.DicomData.Iod
{
   [Guid("58B36373-C255-4386-B2F9-C2537A9624FF")] 
[ClassInterface(ClassInterfaceType.None)]

   public sealed class CineModuleIOD : IODLegacy
   {
      public CineModuleIOD() : base() { }

      public CineModuleIOD(ElementList el) : base(el) { }

      public bool HasPreferredPlaybackSequencing
      {
         get
         {
            // Only checks presence. Unlike the FrameTimeVectors and audio sequence getters, the
            // Has properties never add an element.
            return BaseElementList.Exists(VrDictionary.Tags.PreferredPlaybackSequencing);
         }
      }

      public int PreferredPlaybackSequencing
      {
         get
         {
            // The property is typed as int but goes through the UShort helpers, so the tag holds
            // an unsigned 16-bit value. How SetUShort treats a negative int or one above 65535 is
            // decided in the base.
            return GetUShort(VrDictionary.Tags.PreferredPlaybackSequencing);
         }
         set
         {
            SetUShort(VrDictionary.Tags.PreferredPlaybackSequencing, value);
         }
      }

      public bool HasFrameTime
      {
         get
         {
            return BaseElementList.Exists(VrDictionary.Tags.FrameTime);
         }
      }

      /// <summary>
      /// Nominal time (in msec) per individual frame.
      /// </summary>
      public decimal FrameTime
      {
         get
         {
            return GetDecimal(VrDictionary.Tags.FrameTime);
         }
         set
         {
            // The existing summary gives the unit as milliseconds; the setter writes the decimal
            // without converting it.
            SetDecimal(VrDictionary.Tags.FrameTime, value);
         }
      }

      public bool HasFrameTimeVectors
      {
         get
         {
            return BaseElementList.Exists(VrDictionary.Tags.FrameTimeVectors);
         }
      }

      /// <summary>
      /// VM 1-n; List of nominal time (in msec) per individual frame.
      /// </summary>
      public DecimalList FrameTimeVectors
      {
         get
         {
            // The empty DS element is added so that DecimalList always has an element to wrap. A
            // caller that only wants to read should check HasFrameTimeVectors first to avoid
            // adding the tag.
            if (!elist.Exists(VrDictionary.Tags.FrameTimeVectors))
            {
               elist.Add(new Element(VrDictionary.Tags.FrameTimeVectors, VR.DS));
            }
            // The DecimalList wraps the element returned by elist.Get for this tag.
            return new DecimalList(elist.Get(VrDictionary.Tags.FrameTimeVectors));
         }
      }

      public bool HasStartTrim
      {
         get
         {
            return BaseElementList.Exists(VrDictionary.Tags.StartTrim);
         }
      }

      /// <summary>
      /// Intended start of cine. The first frame in the source Image is frame 1.
      /// </summary>
      public int StartTrim
      {
         get
         {
            // Nothing here checks that StartTrim does not exceed StopTrim. With 1-based frame
            // numbering, a StartTrim of 1 and a StopTrim of 30 cover the first thirty frames.
            return GetInteger(VrDictionary.Tags.StartTrim);
         }
         set
         {
            SetInteger(VrDictionary.Tags.StartTrim, value);
         }
      }

      public bool HasStopTrim
      {
         get
         {
            return BaseElementList.Exists(VrDictionary.Tags.StopTrim);
         }
      }

      /// <summary>
      /// Intended stop of cine. The first frame in the source Image is frame 1.
      /// </summary>
      public int StopTrim
      {
         get
         {
            return GetInteger(VrDictionary.Tags.StopTrim);
         }
         set
         {
            SetInteger(VrDictionary.Tags.StopTrim, value);
         }
      }

      public bool HasRecommendedDisplayFrameRate
      {
         get
         {
            return BaseElementList.Exists(VrDictionary.Tags.RecommendedDisplayFrameRate);
         }
      }

      /// <summary>
      /// The recommended speed to display.
      /// </summary>
      public int RecommendedDisplayFrameRate
      {
         get
         {
            return GetInteger(VrDictionary.Tags.RecommendedDisplayFrameRate);
         }
         set
         {
            SetInteger(VrDictionary.Tags.RecommendedDisplayFrameRate, value);
         }
      }

      public bool HasCineRate
      {
         get
         {
            return BaseElementList.Exists(VrDictionary.Tags.CineRate);
         }
      }

      /// <summary>
      /// Derived from the acquisition time stamp. 0 indicates no valid value.
      /// </summary>
      public int CineRate
      {
         get
         {
            // The stored integer is returned as is, so the caller must treat 0 as "no valid rate"
            // itself.
            return GetInteger(VrDictionary.Tags.CineRate);
         }
         set
         {
            SetInteger(VrDictionary.Tags.CineRate, value);
         }
      }

      //DICOM Standard Note:
      //Retired This Attribute is present, but contained zero length values, in many Cine Images produced by some imaging equipment. The reliability of these values for decision making cannot be guaranteed.

      public bool HasFrameDelay
      {
         get
         {
            // The attribute may be present with an empty value, as the note above describes, so a
            // true result does not guarantee a usable value.
            return BaseElementList.Exists(VrDictionary.Tags.FrameDelay);
         }
      }

      public decimal FrameDelay
      {
         get
         {
            return GetDecimal(VrDictionary.Tags.FrameDelay);
         }
         set
         {
            SetDecimal(VrDictionary.Tags.FrameDelay, value);
         }
      }

      public bool HasImageTriggerDelay
      {
         get
         {
            return BaseElementList.Exists(VrDictionary.Tags.ImageTriggerDelay);
         }
      }

      public decimal ImageTriggerDelay
      {
         get
         {
            return GetDecimal(VrDictionary.Tags.ImageTriggerDelay);
         }
         set
         {
            SetDecimal(VrDictionary.Tags.ImageTriggerDelay, value);
         }
      }

      public bool HasEffectiveDuration
      {
         get
         {
            return BaseElementList.Exists(VrDictionary.Tags.EffectiveDuration);
         }
      }

      public decimal EffectiveDuration
      {
         get
         {
            return GetDecimal(VrDictionary.Tags.EffectiveDuration);
         }
         set
         {
            SetDecimal(VrDictionary.Tags.EffectiveDuration, value);
         }
      }

      public bool HasActualFrameDuration
      {
         get
         {
            return BaseElementList.Exists(VrDictionary.Tags.ActualFrameDuration);
         }
      }

      /// <summary>
      /// The Obsolete attribute makes the compiler warn callers and points them to
      /// FrameTimeVectors. The property still reads and writes the ActualFrameDuration tag.
      /// </summary>
      [Obsolete ("Use FrameTimeVectors")]
      public int ActualFrameDuration
      {
         get
         {
            return GetInteger(VrDictionary.Tags.ActualFrameDuration);
         }
         set
         {
            SetDecimal(VrDictionary.Tags.ActualFrameDuration, value);
         }
      }

      public bool HasMultiplexedAudioChannelsDescriptionCodeSequence
      {
         get
         {
            return BaseElementList.Exists(VrDictionary.Tags.MultiplexedAudioChannelsDescriptionCodeSequence);
         }
      }

      public MultiplexedAudioChannelsDescriptionCodeSequenceIOD MultiplexedAudioChannelsDescriptionCodeSequence
      {
         get
         {
            // Adds an empty SQ element when none exists and then wraps the element returned by
            // elist.Get, not by GetSequenceElement as the SQIOD classes do.
            if (!elist.Exists(VrDictionary.Tags.MultiplexedAudioChannelsDescriptionCodeSequence))
            {
               elist.Add(new Element(VrDictionary.Tags.MultiplexedAudioChannelsDescriptionCodeSequence, VR.SQ));
            }
            return new MultiplexedAudioChannelsDescriptionCodeSequenceIOD(elist.Get(VrDictionary.Tags.MultiplexedAudioChannelsDescriptionCodeSequence));
         }
      }
   }
}
