/*
 * Encodes one sequence element in steps that can stop and resume. Encode returns true when the
 * next piece will not fit in the current pdv or pdu, so a later call can continue from there. The
 * fields record progress: whether the header is written, the index of the next item, the
 * SequenceItemEncoder of a partly written item, and whether the delimitation is written. The
 * output is the sequence header, then each item through SequenceItemEncoder, then a sequence
 * delimitation item.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{
  internal class SequenceEncoder : NetworkEncoder
  {
    private Element element;
    private IEnumerator<ElementList> enumerator;
    private SequenceItemEncoder itemEncoder;
    private CharacterSet cs;
    /// <summary>
    /// Index of the next item to encode. It advances only after an item has been fully written.
    /// </summary>
    private uint index;
    private bool started;
    private bool wroteHeader;
    private bool wroteDelimitationTag;

    private Element Element
    {
      get
      {
        return element;
      }

      set
      {
        element = value;
      }
    }

    private IEnumerator<ElementList> Enumerator
    {
      get
      {
        return enumerator;
      }

      set
      {
        enumerator = value;
      }
    }

    private SequenceItemEncoder ItemEncoder
    {
      get
      {
        return itemEncoder;
      }

      set
      {
        itemEncoder = value;
      }
    }

    private CharacterSet CS
    {
      get
      {
        return cs;
      }

      set
      {
        cs = value;
      }
    }

    private uint Index
    {
      get
      {
        return index;
      }

      set
      {
        index = value;
      }
    }

    private bool Started
    {
      get
      {
        return started;
      }

      set
      {
        started = value;
      }
    }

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

    /// <summary>
    /// Rejects a null element or one whose VR is not SQ; a null character set is replaced by a new
    /// CharacterSet.
    /// </summary>
    public SequenceEncoder(Element e, CharacterSet cs)
    {
      if (e == null)
      {
        throw new ArgumentNullException("e");
      }
      if (e.VR != VR.SQ)
      {
        throw new InvalidOperationException("Element must be a sequence element.");
      }
      if (cs == null)
      {
        cs = new CharacterSet();
      }

      Element = e;
      CS = cs;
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

      if (!Started)
      {
        Started = true;
      }

      // Once the delimitation tag is written, further calls write nothing and return false.
      if (!WroteDelimitationTag)
      {
        // A non-null ItemEncoder means the last call cut an item short, so that item is finished
        // first. The header branch is skipped here because the header was written before any item
        // began.
        if (ItemEncoder != null)
        {
          tooBig = ItemEncoder.Encode(writer, pdv, pdu);
          if (!tooBig)
          {
            ItemEncoder = null;
            Index++;
          }
        }
        else if (!WroteHeader)
        {
          tooBig = WriteHeader(writer, pdv, pdu);
        }

        // With no items the loop does not run, and the delimitation follows the header. Trace with
        // two items where item 0 does not fit: the first call returns true with Index 0 and item
        // 0's encoder kept. The next call finishes item 0, sets Index to 1, encodes item 1 and
        // then writes the delimitation.
        while (!tooBig && (long)Index < Element.SequenceItemCount)
        {
          ItemEncoder = new SequenceItemEncoder(Element.GetSequenceItem((int)Index), CS);
          tooBig = ItemEncoder.Encode(writer, pdv, pdu);
          if (!tooBig)
          {
            Index++;
            ItemEncoder = null;
          }
        }

        if (!tooBig)
        {
          tooBig = WriteDelimitationTag(writer, pdv, pdu);
        }
      }

      return tooBig;
    }

    private bool WriteHeader(StreamWriter writer, Pdv pdv, PDataPDU pdu)
    {
      if (WroteHeader)
      {
        throw new InvalidOperationException(string.Format("Sequence element ({0:X4},{1:X4}) header already written.", ((uint)element.Tag) >> 16, ((uint)element.Tag) & 0xFFFF));
      }

      bool tooBig = false;
      // The header size depends on the VR and the transfer syntax. It is checked before anything
      // is written, so a true result leaves the stream untouched and the header is tried again on
      // the next call.
      uint length = DicomEncodingHelper.CalculateElementHeaderLength(element.VR, writer.Tsn);
      if (TooBig(length, pdv, pdu))
      {
        tooBig = true;
      }
      else
      {
        // uint.MaxValue is the undefined length. It is used unless the writer is set to emit
        // explicit sequence lengths.
        uint seqLength = uint.MaxValue;
        if (writer.EmitExplicitSequenceLength)
        {
          seqLength = DicomEncodingHelper.CalculateExplicitSequenceElementLength(element, writer.Tsn, writer.EmitExplicitSequenceLength, writer.EmitExplicitSequenceItemLength, writer.EmitPixelDataOffsetTable, cs);
        }
        writer.WritePreface(element.Tag, seqLength, element.VR);
        WroteHeader = true;
      }
      return tooBig;
    }

    private bool WriteDelimitationTag(StreamWriter writer, Pdv pdv, PDataPDU pdu)
    {
      if (WroteDelimitationTag)
      {
        throw new InvalidOperationException(string.Format("Sequence element ({0:X4},{1:X4}) delimitation tag already written.", ((uint)element.Tag) >> 16, ((uint)element.Tag) & 0xFFFF));
      }

      bool tooBig = false;
      // 8 bytes: a 4-byte tag and a 4-byte zero length.
      if (TooBig(8, pdv, pdu))
      {
        tooBig = true;
      }
      else
      {
        writer.WritePreface(VrDictionary.Tags.SequenceDelimitationItem, 0, VR.SQ);
        WroteDelimitationTag = true;
      }
      return tooBig;
    }
  }
}
