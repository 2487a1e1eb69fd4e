/*
 * Writes one non-sequence element, header then value, into the PDV through the StreamWriter,
 * stopping whenever the PDU has no room and resuming on the next Encode call. All progress lives
 * in fields. They record whether the header and the pixel-data offset table are out and which
 * value comes next. They also record the position inside that value, the running value length used
 * for even padding, and the values cached on first use. EncodeElementNormally runs the header
 * step, then the offset-table step for compressed pixel data, then one value writer chosen by VR,
 * each later step running only if the earlier ones were not interrupted.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using VrDictionary = Meltavex.Common.DicomData.VrDictionary;
using DicomEncodingHelper = Meltavex.Common.DicomData.DicomEncodingHelper;
using StreamWriter = Meltavex.Common.DicomData.StreamWriter;

namespace Meltavex.Common.DicomCommunications
{
    internal class NonSequenceElementEncoder : NetworkEncoder
    {
        /// <summary>
        /// Rejects SQ elements, which belong to the sequence encoder; a null character set is
        /// replaced by a default one.
        /// </summary>
        public NonSequenceElementEncoder(Meltavex.Common.DicomData.Element e, Meltavex.Common.DicomData.CharacterSet cs)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            if (e.VR == Meltavex.Common.DicomData.VR.SQ)
            {
                throw new InvalidOperationException("Element can not be a sequence element.");
            }
            if (cs == null)
            {
                cs = new Meltavex.Common.DicomData.CharacterSet();
            }
            m_Element = e;
            m_CharacterSet = cs;
        }
        /// <summary>
        /// Returns true while output remains; once the value is complete ValueEncoded stays set and
        /// later calls return false without writing.
        /// </summary>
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
            bool interrupted = false;
            if (!EncodingStarted)
            {
                EncodingStarted = true;
            }
            if (!ValueEncoded)
            {
                if (!(interrupted = EncodeElementNormally(writer, pdv, pdu)))
                {
                    ValueEncoded = true;
                }
            }
            return interrupted;
        }
        #region Private Members
        private Meltavex.Common.DicomData.Element m_Element;
        private Meltavex.Common.DicomData.CharacterSet m_CharacterSet;
        private bool EncodingStarted { get; set; }
        private bool ValueEncoded { get; set; }
        private bool m_PreambleEncoded;
        private bool m_PixelDataOffsetTableEncoded;
        private bool m_ItemByItem;
        private bool m_SequenceDelimiterEncoded;
        /// <summary>
        /// Index of the next value to write, kept between calls.
        /// </summary>
        private uint m_ItemIndex;
        /// <summary>
        /// Position inside the current value: characters of the joined string for text VRs, bytes
        /// of the current stream for binary ones.
        /// </summary>
        private uint m_ByteIndex;
        private uint m_ExpectedValueLength;
        /// <summary>
        /// Bytes of value written so far, including item headers for compressed pixel data; its
        /// parity decides whether a pad byte is needed.
        /// </summary>
        private uint m_ValueLength;
        private string m_StringData;
        /// <summary>
        /// Values copied from the element on first use into a typed list, so resumed calls read the
        /// same list.
        /// </summary>
        private object m_EncodingContext;
        /// <summary>
        /// Steps run in a fixed order and each one's flag skips it once done, so a resumed call
        /// continues at the first unfinished step.
        /// </summary>
        private bool EncodeElementNormally(StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            bool interupted = false;
            if (!m_PreambleEncoded)
            {
                interupted = EncodePreablePreface(writer, pdv, pdu);
            }
            if (!interupted && m_Element.Tag == VrDictionary.Tags.PixelData && writer.Tsn.Compressed && !m_PixelDataOffsetTableEncoded)
            {
                interupted = EncodeCompressedPixelDataOffsetTablePreface(writer, pdv, pdu);
            }
            if (!interupted)
            {
                // Text VRs that need the character set go to EncodeMultiValueString, the next
                // group is written one byte per character, and unlisted VRs are written as raw
                // streams.
                switch (m_Element.VR)
                {
                    case Meltavex.Common.DicomData.VR.LO:
                    case Meltavex.Common.DicomData.VR.LT:
                    case Meltavex.Common.DicomData.VR.PN:
                    case Meltavex.Common.DicomData.VR.SH:
                    case Meltavex.Common.DicomData.VR.ST:
                    case Meltavex.Common.DicomData.VR.UT:
                        interupted = EncodeMultiValueString(m_Element, m_CharacterSet, writer, pdv, pdu);
                        break;
                    case Meltavex.Common.DicomData.VR.AE:
                    case Meltavex.Common.DicomData.VR.AS:
                    case Meltavex.Common.DicomData.VR.CS:
                    case Meltavex.Common.DicomData.VR.DA:
                    case Meltavex.Common.DicomData.VR.DS:
                    case Meltavex.Common.DicomData.VR.DT:
                    case Meltavex.Common.DicomData.VR.IS:
                    case Meltavex.Common.DicomData.VR.TM:
                    case Meltavex.Common.DicomData.VR.UI:
                        interupted = EncodeShortString(m_Element, writer, pdv, pdu);
                        break;
                    case Meltavex.Common.DicomData.VR.US:
                        interupted = EncodeUnsignedShort(m_Element, writer, pdv, pdu);
                        break;
                    case Meltavex.Common.DicomData.VR.SS:
                        interupted = EncodeSignedShort(m_Element, writer, pdv, pdu);
                        break;
                    case Meltavex.Common.DicomData.VR.AT:
                        interupted = EncodeAttributeTag(m_Element, writer, pdv, pdu);
                        break;
                    case Meltavex.Common.DicomData.VR.FD:
                        interupted = EncodeDouble(m_Element, writer, pdv, pdu);
                        break;
                    case Meltavex.Common.DicomData.VR.FL:
                        interupted = EncodeFloat(m_Element, writer, pdv, pdu);
                        break;
                    case Meltavex.Common.DicomData.VR.SL:
                        interupted = EncodeSignedLong(m_Element, writer, pdv, pdu);
                        break;
                    case Meltavex.Common.DicomData.VR.UL:
                        interupted = EncodeUnsignedLong(m_Element, writer, pdv, pdu);
                        break;
                    case Meltavex.Common.DicomData.VR.OB:
                    case Meltavex.Common.DicomData.VR.OF:
                    case Meltavex.Common.DicomData.VR.OW:
                        // Compressed pixel data is written as fragments, each with its own item
                        // header; otherwise the streams are written back to back.
                        if (m_Element.Tag == VrDictionary.Tags.PixelData && writer.Tsn.Compressed)
                        {
                            interupted = EncodeCompressedStreams(m_Element, writer, pdv, pdu);
                        }
                        else
                        {
                            interupted = EncodeStreams(m_Element, writer, pdv, pdu);
                        }
                        break;
                    default:
                        interupted = EncodeStreams(m_Element, writer, pdv, pdu);
                        break;
                }
            }
            return interupted;
        }
        /// <summary>
        /// The header is written whole or not at all: if its length does not fit, nothing is
        /// written and the next call tries again.
        /// </summary>
        private bool EncodePreablePreface(StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            bool interupted = false;
            if (m_Element.Tag == VrDictionary.Tags.PixelData && writer.Tsn.Compressed)
            {
                m_ExpectedValueLength = DicomEncodingHelper.CalculateElementValueLength(m_Element, writer.Tsn, writer.EmitPixelDataOffsetTable && m_Element.VM > 1, m_CharacterSet);
            }
            else
            {
                m_ExpectedValueLength = DicomEncodingHelper.CalculateElementValueLength(m_Element, writer.Tsn, false, m_CharacterSet);
            }
            uint length = 0;
            if (m_Element.Tag == VrDictionary.Tags.PixelData && writer.Tsn.Compressed)
            {
                // Compressed pixel data uses the undefined length 0xFFFFFFFF, because its end is
                // marked by the sequence delimiter written after the fragments.
                length = uint.MaxValue;
            }
            else
            {
                length = DicomEncodingHelper.CalculateElementValueLength(m_Element, writer.Tsn, false, m_CharacterSet);
            }
            uint len = DicomEncodingHelper.CalculateElementHeaderLength(m_Element.VR, writer.Tsn);
            if (TooBig(len, pdv, pdu))
            {
                interupted = true;
            }
            else
            {
                writer.WritePreface(m_Element.Tag, length, m_Element.VR);
                m_PreambleEncoded = true;
            }
            return interupted;
        }
        /// <summary>
        /// Writes the first item of encapsulated pixel data. It holds one 4-byte offset per
        /// fragment when the writer asks for a table and there is more than one fragment, and is
        /// empty otherwise. It is written in one piece, so it waits for a later call if it does not
        /// fit.
        /// </summary>
        private bool EncodeCompressedPixelDataOffsetTablePreface(StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            bool interupted = false;
            bool emitOffsetTable = writer.EmitPixelDataOffsetTable && m_Element.VM > 1;
            uint lengthOfPixelDataOffsetTable = DicomEncodingHelper.CalculatePixelDataOffsetTableLength(m_Element, emitOffsetTable);
            if (TooBig(lengthOfPixelDataOffsetTable, pdv, pdu))
            {
                interupted = true;
            }
            else
            {
                uint valueLength = (uint)(emitOffsetTable ? m_Element.VM * 4 : 0);
                writer.WritePreface(VrDictionary.Tags.ItemDelimitationTag, valueLength, m_Element.VR);
                if (emitOffsetTable)
                {
                    uint length = 0;
                    // Each offset is the running total of earlier fragments: 8 bytes of item
                    // header plus the length padded to even. Fragments of 101 and 200 bytes give
                    // offsets 0 and 110.
                    for (int i = 0; i < m_Element.VM; ++i)
                    {
                        writer.Write(length);
                        length += 8;
                        uint fragmentLength = (uint)((m_Element.GetValue(i) as Stream).Length);
                        if (fragmentLength % 2 != 0)
                        {
                            ++fragmentLength;
                        }
                        length += fragmentLength;
                    }
                }
                m_PixelDataOffsetTableEncoded = true;
                m_ValueLength += lengthOfPixelDataOffsetTable;
            }
            return interupted;
        }
        /// <summary>
        /// Encodes text with the character set's encoder, splitting the string by character when
        /// its bytes do not fit.
        /// </summary>
        private bool EncodeMultiValueString(Meltavex.Common.DicomData.Element element, Meltavex.Common.DicomData.CharacterSet characterSet, StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            bool interupted = false;
            if (string.IsNullOrEmpty(m_StringData))
            {
                m_StringData = ConcatenateStringValueElementData(element);
            }
            // Resumes from the first unwritten character; once all are written, only the padding
            // step remains.
            string data = m_ByteIndex < m_StringData.Length ? m_StringData.Substring((int)m_ByteIndex) : string.Empty;
            if (!string.IsNullOrEmpty(data))
            {
                System.Text.Encoding encoder = null;
                // If the first character-set entry is empty, the last encoder of the set is used,
                // or code page 1252 when the set has none.
                if (characterSet[0] == Meltavex.Common.DicomData.CharacterSet.CharacterSets.Empty)
                {
                    if (m_CharacterSet.Count > 0)
                    {
                        encoder = m_CharacterSet.GetEncoder(m_CharacterSet.Count - 1);
                    }
                    else
                    {
                        encoder = Encoding.GetEncoding(1252);
                    }
                }
                else
                {
                    encoder = m_CharacterSet.GetEncoder(0);
                }
                // Code page 50220 is swapped for 932 before bytes are counted and written.
                if (encoder.CodePage == 50220)
                {
                    encoder = Encoding.GetEncoding(932);
                }
                // Bytes still free in this PDU: its maximum, less what it already holds and what
                // this PDV has written.
                uint available = (uint)((pdu.MaxSize - pdu.Size) - pdv.Position);
                uint required = (uint)encoder.GetByteCount(data);
                uint avail = (uint)Math.Min(available, required);
                // Whole bytes per character over the remaining text, used to turn a byte budget
                // into a character count.
                uint estimatedCharWidth = (uint)(required / data.Length);
                string s = null;
                // if the entire string is encoded, then great, do it.
                if (required == avail)
                {
                    s = data;
                }
                else // The entire string was not encoded, calculate how much can be encoded based on estimate of code page.
                {     // I know this is wasteful, but it is the only way I can think to deal with multi-byte code pages in a truncated environment.
                    // Worked case: 10 characters needing 20 bytes (width 2) with 15 bytes free:
                    // avail 15 is made even as 14, and 14/2 = 7 characters are written.
                    if (avail > 1 && avail % 2 != 0)
                    {
                        --avail;
                    }
                    s = data.Substring(0, (int)(avail / estimatedCharWidth));
                }
                writer.Write(encoder.GetBytes(s));
                // m_ByteIndex counts characters here, not bytes, because it indexes into
                // m_StringData.
                m_ByteIndex += (uint)s.Length;
                m_ValueLength += avail;
                interupted = m_ByteIndex < m_StringData.Length;
            }
            // An odd total is padded with one space; if even that byte does not fit, the call is
            // interrupted and the pad is written next time.
            if (!interupted && m_ValueLength % 2 != 0)
            {
                if (TooBig(1, pdv, pdu))
                {
                    interupted = true;
                }
                else
                {
                    writer.Write((byte)' ');
                    ++m_ValueLength;
                }
            }
            return interupted;
        }
        /// <summary>
        /// Writes text as one byte per character, so a partial write keeps an even count where more
        /// than one fits. Example: 11 characters with 7 bytes free writes 6 and stops.
        /// </summary>
        private bool EncodeShortString(Meltavex.Common.DicomData.Element element, StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            bool interupted = false;
            if (string.IsNullOrEmpty(m_StringData))
            {
                m_StringData = ConcatenateStringValueElementData(element);
            }
            string data = m_ByteIndex < m_StringData.Length ? m_StringData.Substring((int)m_ByteIndex) : string.Empty;
            if (!string.IsNullOrEmpty(data))
            {
                uint available = (uint)((pdu.MaxSize - pdu.Size) - pdv.Position);
                uint required = (uint)data.Length;
                uint avail = (uint)Math.Min(available, required);
                string s = null;
                // if the entire string is encoded, then great, do it.
                if (required == avail)
                {
                    s = data;
                }
                else // There is not enough room for everything.
                {
                    if (avail > 1 && avail % 2 != 0)
                    {
                        --avail;
                    }
                    s = data.Substring(0, (int)(avail));
                    interupted = true;
                }
                if (s.Length > 0)
                {
                    writer.Write(s);
                }
                m_ValueLength += avail;
                m_ByteIndex += (uint)s.Length;
            }
            if (!interupted && m_ValueLength % 2 != 0)
            {
                if (TooBig(1, pdv, pdu))
                {
                    interupted = true;
                }
                else
                {
                    // UI values are padded with a zero byte, other VRs with a space.
                    byte c = (byte)(element.VR == Meltavex.Common.DicomData.VR.UI ? 0 : ' ');
                    writer.Write(c);
                    ++m_ValueLength;
                }
            }
            return interupted;
        }
        /// <summary>
        /// Each value is checked for room separately, so a value is never split across PDUs;
        /// m_ItemIndex records where to resume. The other numeric writers below follow the same
        /// pattern with their own sizes.
        /// </summary>
        private bool EncodeUnsignedShort(Meltavex.Common.DicomData.Element element, StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            bool interupted = false;
            // On a resumed call the cached list is found in m_EncodingContext; it is built only
            // when absent.
            List<ushort> context = (m_EncodingContext as List<ushort>);
            if (context == null)
            {
                m_EncodingContext = context = new List<ushort>(element.VM);
                for (int i = 0; i < element.VM; ++i)
                {
                    context.Add((ushort)element.GetValue(i));
                }
            }
            for (int i = (int)m_ItemIndex; i < context.Count; i++)
            {
                if (TooBig(2, pdv, pdu))
                {
                    interupted = true;
                    break;
                }
                writer.Write(context[(int)m_ItemIndex]);
                ++m_ItemIndex;
                m_ValueLength += 2;
            }
            return interupted;
        }
        private bool EncodeSignedShort(Meltavex.Common.DicomData.Element element, StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            bool interupted = false;
            List<short> context = (m_EncodingContext as List<short>);
            if (context == null)
            {
                m_EncodingContext = context = new List<short>(element.VM);
                for (int i = 0; i < element.VM; ++i)
                {
                    context.Add((short)element.GetValue(i));
                }
            }
            for (int i = (int)m_ItemIndex; i < context.Count; i++)
            {
                if (TooBig(2, pdv, pdu))
                {
                    interupted = true;
                    break;
                }
                writer.Write(context[(int)m_ItemIndex]);
                ++m_ItemIndex;
                m_ValueLength += 2;
            }
            return interupted;
        }
        /// <summary>
        /// Each tag is written as two 16-bit halves, high then low, so 0x00100020 becomes 0x0010
        /// then 0x0020.
        /// </summary>
        private bool EncodeAttributeTag(Meltavex.Common.DicomData.Element element, StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            bool interupted = false;
            List<uint> context = (m_EncodingContext as List<uint>);
            if (context == null)
            {
                m_EncodingContext = context = new List<uint>(element.VM);
                for (int i = 0; i < element.VM; ++i)
                {
                    context.Add((uint)element.GetValue(i));
                }
            }
            for (int i = (int)m_ItemIndex; i < context.Count; i++)
            {
                if (TooBig(4, pdv, pdu))
                {
                    interupted = true;
                    break;
                }
                uint o = context[(int)m_ItemIndex];
                writer.Write((ushort)(o >> 16));
                // Shifting left then right by 16 on a uint keeps only the low 16 bits.
                writer.Write((ushort)(o << 16 >> 16));
                ++m_ItemIndex;
                m_ValueLength += 4;
            }
            return interupted;
        }
        private bool EncodeDouble(Meltavex.Common.DicomData.Element element, StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            bool interupted = false;
            List<double> context = (m_EncodingContext as List<double>);
            if (context == null)
            {
                m_EncodingContext = context = new List<double>(element.VM);
                for (int i = 0; i < element.VM; ++i)
                {
                    context.Add((double)element.GetValue(i));
                }
            }
            for (int i = (int)m_ItemIndex; i < context.Count; i++)
            {
                if (TooBig(8, pdv, pdu))
                {
                    interupted = true;
                    break;
                }
                writer.Write(context[(int)m_ItemIndex]);
                ++m_ItemIndex;
                m_ValueLength += 8;
            }
            return interupted;
        }
        private bool EncodeFloat(Meltavex.Common.DicomData.Element element, StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            bool interupted = false;
            List<float> context = (m_EncodingContext as List<float>);
            if (context == null)
            {
                m_EncodingContext = context = new List<float>(element.VM);
                for (int i = 0; i < element.VM; ++i)
                {
                    context.Add((float)element.GetValue(i));
                }
            }
            for (int i = (int)m_ItemIndex; i < context.Count; i++)
            {
                if (TooBig(4, pdv, pdu))
                {
                    interupted = true;
                    break;
                }
                writer.Write(context[(int)m_ItemIndex]);
                ++m_ItemIndex;
                m_ValueLength += 4;
            }
            return interupted;
        }
        private bool EncodeSignedLong(Meltavex.Common.DicomData.Element element, StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            bool interupted = false;
            List<int> context = (m_EncodingContext as List<int>);
            if (context == null)
            {
                m_EncodingContext = context = new List<int>(element.VM);
                for (int i = 0; i < element.VM; ++i)
                {
                    context.Add((int)element.GetValue(i));
                }
            }
            for (int i = (int)m_ItemIndex; i < context.Count; i++)
            {
                if (TooBig(4, pdv, pdu))
                {
                    interupted = true;
                    break;
                }
                writer.Write(context[(int)m_ItemIndex]);
                ++m_ItemIndex;
                m_ValueLength += 4;
            }
            return interupted;
        }
        private bool EncodeUnsignedLong(Meltavex.Common.DicomData.Element element, StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            bool interupted = false;
            List<uint> context = (m_EncodingContext as List<uint>);
            if (context == null)
            {
                m_EncodingContext = context = new List<uint>(element.VM);
                for (int i = 0; i < element.VM; ++i)
                {
                    context.Add((uint)element.GetValue(i));
                }
            }
            for (int i = (int)m_ItemIndex; i < context.Count; i++)
            {
                if (TooBig(4, pdv, pdu))
                {
                    interupted = true;
                    break;
                }
                writer.Write(context[(int)m_ItemIndex]);
                ++m_ItemIndex;
                m_ValueLength += 4;
            }
            return interupted;
        }
        /// <summary>
        /// Each fragment gets an 8-byte item header, written once per fragment and tracked by
        /// m_ItemByItem so a resumed call goes straight to the fragment bytes. After the last
        /// fragment, a zero-length sequence delimiter ends the undefined-length value.
        /// </summary>
        private bool EncodeCompressedStreams(Meltavex.Common.DicomData.Element element, StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            bool interupted = false;
            List<Stream> context = m_EncodingContext as List<Stream>;
            if (context == null)
            {
                m_EncodingContext = context = new List<Stream>(element.VM);
                for (int i = 0; i < element.VM; ++i)
                {
                    context.Add((Stream)element.GetValue(i));
                }
            }
            for (int i = (int)m_ItemIndex; i < context.Count; ++i)
            {
                if (!m_ItemByItem)
                {
                    if (TooBig(8, pdv, pdu))
                    {
                        interupted = true;
                        break;
                    }
                    uint length = (uint)context[i].Length;
                    // The item length is rounded up to even to match the zero pad written after
                    // the bytes.
                    if ((m_ValueLength + length) % 2 != 0)
                    {
                        ++length;
                    }
                    writer.WritePreface(VrDictionary.Tags.ItemDelimitationTag, length, element.VR);
                    m_ItemByItem = true;
                    m_ValueLength += 8;
                }
                // The stream is repositioned on every call because the read point is kept in
                // m_ByteIndex.
                context[i].Position = m_ByteIndex;
                uint available = (uint)((pdu.MaxSize - pdu.Size) - pdv.Position);
                uint required = (uint)(context[i].Length - m_ByteIndex);
                uint avail = (uint)Math.Min(available, required);
                // Partial chunks are kept even; a single remaining byte may still be written
                // alone.
                if (avail > 1 && avail % 2 != 0)
                {
                    --avail;
                }
                if (avail > 0)
                {
                    byte[] data = new byte[avail];
                    context[i].Read(data, 0, data.Length);
                    writer.Write(data);
                    m_ByteIndex += avail;
                    m_ValueLength += avail;
                    if (avail < required)
                    {
                        interupted = true;
                        break;
                    }
                }
                if (!interupted && m_ValueLength % 2 != 0)
                {
                    if (TooBig(1, pdv, pdu))
                    {
                        interupted = true;
                        break;
                    }
                    writer.Write((byte)0);
                    ++m_ValueLength;
                }
                // Only a fully written fragment advances to the next one and clears the header
                // flag.
                if (!interupted)
                {
                    ++m_ItemIndex;
                    m_ByteIndex = 0;
                    m_ItemByItem = false;
                }
            }
            // Written once; if there is no room, the next call finds no fragments left in the loop
            // and writes it then.
            if (!interupted && !m_SequenceDelimiterEncoded)
            {
                if (TooBig(8, pdv, pdu))
                {
                    interupted = true;
                }
                else
                {
                    writer.WritePreface(VrDictionary.Tags.SequenceDelimitationItem, 0, element.VR);
                    m_SequenceDelimiterEncoded = true;
                    m_ValueLength += 8;
                }
            }
            return interupted;
        }
        /// <summary>
        /// Copies uncompressed binary values back to back with no item headers, then adds one zero
        /// pad byte if the total is odd.
        /// </summary>
        private bool EncodeStreams(Meltavex.Common.DicomData.Element element, StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            bool interupted = false;
            List<Stream> context = m_EncodingContext as List<Stream>;
            if (context == null)
            {
                m_EncodingContext = context = new List<Stream>(element.VM);
                for (int i = 0; i < element.VM; ++i)
                {
                    context.Add((Stream)element.GetValue(i));
                }
            }
            for (int i = (int)m_ItemIndex; i < context.Count; ++i)
            {
                context[i].Position = m_ByteIndex;
                uint available = (uint)((pdu.MaxSize - pdu.Size) - pdv.Position);
                uint required = (uint)(context[i].Length - m_ByteIndex);
                uint avail = (uint)Math.Min(available, required);
                if (avail > 1 && avail % 2 != 0)
                {
                    --avail;
                }
                byte[] data = new byte[avail];
                context[i].Read(data, 0, data.Length);
                writer.Write(data);
                m_ByteIndex += avail;
                m_ValueLength += avail;
                // Example: 1000 bytes left and 301 free: avail 300 is written, m_ByteIndex becomes
                // 300 and the call stops, so the next call starts at byte 300.
                if (avail < required)
                {
                    interupted = true;
                    break;
                }
                ++m_ItemIndex;
                m_ByteIndex = 0;
            }
            if (!interupted && m_ValueLength % 2 != 0)
            {
                if (TooBig(1, pdv, pdu))
                {
                    interupted = true;
                }
                else
                {
                    writer.Write((byte)0);
                    ++m_ValueLength;
                }
            }
            return interupted;
        }
        /// <summary>
        /// Joins the values with a backslash, the DICOM value separator; an element with no values
        /// yields an empty string.
        /// </summary>
        private string ConcatenateStringValueElementData(Meltavex.Common.DicomData.Element element)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < element.VM; ++i)
            {
                if (i > 0)
                {
                    sb.Append("\\");
                }
                sb.Append(element.GetValue(i) as string);
            }
            return sb.ToString();
        }
        #endregion // Private Members
    }
}
