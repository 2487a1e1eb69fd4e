/*
 * Encodes one sequence item in resumable steps, in the same way as SequenceEncoder: an item
 * header, the item's elements through the inherited Encode, and an item delimitation. WroteHeader
 * and WroteDelimitationTag record progress, so a call after one that returned true resumes at the
 * step that did not fit.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{
  internal class SequenceItemEncoder : ElementListEncoder
  {
    private bool wroteHeader;
    private bool wroteDelimitationTag;

    private bool WroteHeader
    {
      get
      {
        return wroteHeader;
      }

      set
      {
        wroteHeader = value;
      }
    }

    private bool WroteDelimitationTag
    {
      get
      {
        return wroteDelimitationTag;
      }

      set
      {
        wroteDelimitationTag = value;
      }
    }

    public SequenceItemEncoder(ElementList el, CharacterSet cs)
        : base(el)
    {
      if (cs == null)
      {
        cs = new CharacterSet();
      }
      CharacterSet = cs;
    }

    public override bool Encode(StreamWriter writer, Pdv pdv, PDataPDU pdu)
    {
      if (writer == null)
      {
        throw new ArgumentNullException("writer");
      }
      if (pdv == null)
      {
        throw new ArgumentNullException("pdv");
      }
      if (pdu == null)
      {
        throw new ArgumentNullException("pdu");
      }

      bool tooBig = false;

      if (!WroteDelimitationTag)
      {
        // Once the header is written, later calls skip it and go straight to base.Encode to
        // continue the elements.
        if (!WroteHeader)
        {
          tooBig = WriteHeader(writer, pdv, pdu);
        }
        if (!tooBig)
        {
          tooBig = base.Encode(writer, pdv, pdu);
          if (!tooBig)
          {
            tooBig = WriteDelimitationTag(writer, pdv, pdu);
          }
        }
      }
      return tooBig;
    }

    private bool WriteHeader(StreamWriter writer, Pdv pdv, PDataPDU pdu)
    {
      if (WroteHeader)
      {
        throw new InvalidOperationException("Item tag already written for sequence item.");
      }

      bool tooBig = false;
      // The header takes 8 bytes, a 4-byte tag plus a 4-byte length; if they will not fit, nothing
      // is written.
      if (TooBig(8, pdv, pdu))
      {
        tooBig = true;
      }
      else
      {
        // uint.MaxValue is the undefined length. It is kept unless the writer emits explicit item
        // lengths, in which case the item's full encoded length is calculated before the header is
        // written.
        uint length = uint.MaxValue;
        if (writer.EmitExplicitSequenceItemLength)
        {
          length = DicomEncodingHelper.CalculateExplicitSequenceItemLength(ElementList, writer.Tsn, writer.EmitExplicitSequenceLength, writer.EmitExplicitSequenceItemLength, writer.EmitPixelDataOffsetTable, CharacterSet);
        }
        writer.WritePreface(VrDictionary.Tags.ItemDelimitationTag, length, VR.SQ);
        WroteHeader = true;
      }
      return tooBig;
    }

    private bool WriteDelimitationTag(StreamWriter writer, Pdv pdv, PDataPDU pdu)
    {
      if (WroteDelimitationTag)
      {
        throw new InvalidOperationException("Item delimitation tag already written for sequence item.");
      }

      bool tooBig = false;
      if (TooBig(8, pdv, pdu))
      {
        tooBig = true;
      }
      else
      {
        // The delimitation carries length 0. After it is written, Encode does nothing more for
        // this item and returns false.
        writer.WritePreface(VrDictionary.Tags.ItemDelimitationItem, 0, VR.SQ);
        WroteDelimitationTag = true;
      }
      return tooBig;
    }
  }
}
