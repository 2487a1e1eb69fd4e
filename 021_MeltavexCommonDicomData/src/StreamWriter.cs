#region Using Statements
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
#endregion
namespace Meltavex.Common.DicomData
{
    /// <summary>Write Element values to a stream using a specified transfer syntax and character encoding.</summary>
    public sealed class StreamWriter : IDisposable
    {
        #region fields
        /// <summary>
        /// Shared by the static overload that takes no character set, so every call without one
        /// measures strings against the same default set.
        /// </summary>
        private  static CharacterSet sDefaultCharacterSet = new CharacterSet();
        private BinaryWriter mCore;
        private TransferSyntax mTsn;
        private bool mEmitExplicitSequenceLength;
        private bool mEmitExplicitSequenceItemLength;
        private bool mEmitExplicitGroupLength;
        private bool mEmitPixelDataOffsetTable = true;
        #endregion

        /// <summary>Initializes a new instance of the <see cref="StreamWriter"/> bitstream writer.</summary>
        public StreamWriter(Stream stream, TransferSyntax tsn)
        {
            // The ASCII encoding only matters for the char-array writes: VR codes and the
            // AE/CS/DA/UI family of strings go out one byte per character.
            mCore = new BinaryWriter(stream, Encoding.ASCII);
            mTsn = tsn;
        }

        #region accessors

        /// <summary>Gets the underlying stream the StreamWriter was constructed to write to.</summary>
        public Stream BaseStream
        {
            get { return mCore.BaseStream; }
        }

        /// <summary>Gets or sets the TransferSyntax that controls the encoding.</summary>
        public TransferSyntax Tsn
        {
            get { return mTsn; }
            set { mTsn = value; }
        }

        /// <summary>Gets/Sets whether the Element sequence length should be encoded explicitly.</summary>
        public bool EmitExplicitSequenceLength
        {
            get { return mEmitExplicitSequenceLength; }
            set { mEmitExplicitSequenceLength = value; }
        }

        /// <summary>Gets/Sets whether the sequence item length should be encoded explicitly.</summary>
        public bool EmitExplicitSequenceItemLength
        {
            get { return mEmitExplicitSequenceItemLength; }
            set { mEmitExplicitSequenceItemLength = value; }
        }

        /// <summary>Gets/Sets whether to encode the group length of each group.</summary>
        public bool EmitExplicitGroupLength
        {
            get { return mEmitExplicitGroupLength; }
            set { mEmitExplicitGroupLength = value; }
        }

        /// <summary>Gets/Sets whether to encode the offset table for compressed pixel data.</summary>
        public bool EmitPixelDataOffsetTable
        {
            get { return mEmitPixelDataOffsetTable; }
            set { mEmitPixelDataOffsetTable = value; }
        }
        #endregion

        #region static helpers

        /// <summary>
        /// Convenience overload that measures with the shared default character set, as if no
        /// Specific Character Set element had been seen yet.
        /// </summary>
        public static uint CalculateGroupLength(ElementList elist, TransferSyntax tsn, bool EmitExplicitSequenceLength, bool EmitPixelDataOffsetTable)
        {
            return CalculateGroupLength(elist, tsn, EmitExplicitSequenceLength, EmitPixelDataOffsetTable, sDefaultCharacterSet);
        }
        /// <summary>Determines the length in bytes of an element list</summary>
        /// <param name="elist">element list that contains group of data elements not including the group length element</param>
        /// <param name="tsn">needed to determine whether the VR is encoded explicitly and where padded byte start location in the stream</param>
        /// <param name="EmitExplicitSequenceLength"> determinted whether the length of the sequence is encoded explictely</param>
        /// <param name="EmitPixelDataOffsetTable">pixel data offset table according to the data element</param>
        /// <param name="cs">the default character set if the element list does not occur in a state where the specific character set must be honored</param>
        /// <returns>the lenght stored as a key value of the elist as a UI element</returns>
        public static uint CalculateGroupLength(ElementList elist, TransferSyntax tsn, bool EmitExplicitSequenceLength, bool EmitPixelDataOffsetTable, CharacterSet cs)
        {
            if (elist == null)
            {
                throw new ArgumentNullException("elist");
            }

            uint length = 0;

            // Starts with the caller's set and is replaced once a Specific Character Set element
            // is met, so the elements after it are measured in its encoding.
            CharacterSet fixupcs = cs;

            foreach (Element e in elist)
            {
                // Each element is measured before the set is swapped, so the Specific Character
                // Set element itself is always sized with the set that was in force before it.
                length += CalculateEncodeSize(e, tsn, true, EmitExplicitSequenceLength, EmitPixelDataOffsetTable, fixupcs);

                if ( e.Tag == VrDictionary.Tags.SpecificCharacterSet ||
                     e.Tag == VrDictionary.Tags.SpecificCharacterSetOfFileSetDescriptorFile )
                {
                    fixupcs =  new CharacterSet(e);
                }
            }

            return length;
        }

        /// <summary>Returns the size in bytes that the Element would occupy in a stream given a set of encoding parameters.</summary>
        public static uint CalculateEncodeSize(Element e, TransferSyntax tsn, bool banner, bool emitExpliciteSequenceLength, bool emitPixelDataOffsetTable, CharacterSet cs)
        {
            if (tsn == null)
            {
                throw new ArgumentNullException("tsn");
            }

            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            if (cs == null)
            {
                throw new ArgumentNullException("cs");
            }

            uint length = 0;

            if (banner == true)
            {
                // tag = 4 bytes
                length += 4;

                if (tsn.Vr == TransferSyntax.TVR.Explicit)
                {
                    // explicit VR = 2 bytes
                    length += 2;
                    // These VRs use the long explicit form: two reserved bytes and a 32-bit
                    // length, giving 12 header bytes instead of 8.
                    if (e.VR == VR.OB || e.VR == VR.OW || e.VR == VR.SQ || e.VR == VR.UN || e.VR == VR.OF || e.VR == VR.UT)
                    {
                        length += 6; // 2 bytes reserved +  32 bit length
                    }
                    else
                    {
                        length += 2; // 16 bit length value
                    }
                }
                else
                {
                    // implicit VR: 32 bit length
                    length += 4;
                }
            }

            VR vr = e.VR;
            switch (vr)
            {
                // The sequence size is its own length word, an 8-byte item header per item, and
                // each child's full encoded size. When lengths are undefined, the delimiters are
                // added as well.
                case VR.SQ: // sequence
                    // 4 bytes for length encoding
                    length += 4;
                    if (emitExpliciteSequenceLength == false)
                    {
                        length += 4; // item delimiter
                    }

                    int count = e.SequenceItemCount;
                    length += (uint)(count * 8);
                    if (emitExpliciteSequenceLength == false)
                    {
                        // With undefined lengths, each item ends with an 8-byte delimitation item
                        // whose length is 0.
                        length += (uint)(count * 8); // sequence delimiation item, length always 0
                    }

                    // The character set is carried across item boundaries as well, so a Specific
                    // Character Set in one item affects how the later items are sized.
                    CharacterSet fxcs = cs;
                    for (int i = 0; i < e.SequenceItemCount; i++)
                    {
                        foreach (Element item in e.GetSequenceItem(i))
                        {
                            if (item.VR == VR.SQ)
                            {
                                // Nested sequences get 4 bytes on top of their own recursive size,
                                // so changes here must stay in step with what WriteSequence
                                // writes.
                                length += 4; // account for length encoding of sequences
                            }
                            length += CalculateEncodeSize(item, tsn, true, emitExpliciteSequenceLength, emitPixelDataOffsetTable, fxcs);

                            if ( item.Tag == VrDictionary.Tags.SpecificCharacterSet ||
                                 item.Tag == VrDictionary.Tags.SpecificCharacterSetOfFileSetDescriptorFile )
                            {
                                fxcs =  new CharacterSet(item);
                            }
                        }
                    }
                    break;
                case VR.LO:
                case VR.LT:
                case VR.UT:
                case VR.SH:
                case VR.ST:
                    // string types
                    int fixupVM = e.VM;
                    Encoding encoding;
                    // This reads cs[0] before Count is checked, so the set must already hold at
                    // least one entry at this point.
                    if (cs[0] == CharacterSet.CharacterSets.IsoIr100)
                    {
                        if(cs.Count > 0)
                            encoding = cs.GetEncoder(1);
                        else
                            encoding = Encoding.GetEncoding("Windows-1252");
                    }
                    else
                    {
                        encoding = cs.GetEncoder(0);
                    }
                    // JIS_X_0202 will report a code page of 50220 when it should be 932  fix it if necessary
                    if (encoding.CodePage == 50220)
                    {
                        // force Shift-JIS
                        encoding = Encoding.GetEncoding("Shift_JIS");
                    }
                   
                    for (int i = 0; i < e.VM; i++)
                    {
                        string theString = e.GetValue(i) as string;

                        length += (uint)encoding.GetByteCount(theString);

                        // Values are joined by a backslash, so VM values need VM - 1 separators.
                        // For example, "AB" and "C" take 2 + 1 + 1 = 4 bytes.
                        if (--fixupVM != 0)
                        {
                            string fixupBackslash = "\\";
                            length += (uint)encoding.GetByteCount(fixupBackslash);
                        }
                    }

                    // Odd totals are padded to an even length. Note that this tests the running
                    // total, which includes any banner bytes already counted.
                    if ((length % 2) > 0)
                    {
                        length++;
                    }
                    break;
                case VR.PN:
                    // person name includes special problems that need to be handled
                    int fixupVMpn = e.VM;
                    for (int j = 0; j < e.VM; j++)
                    {
                        // Component groups are separated by '='. Group n is measured with the
                        // set's encoder n, and any group past the last encoder reuses the last
                        // one.
                        string[] components = (e.GetValue(j) as string).Split('=');

                        Encoding pnEncoding;
                        int componentIndex = 0;
                        if (cs.Count > componentIndex)
                        {
                            pnEncoding = cs.GetEncoder(componentIndex);
                        }
                        else
                        {
                            pnEncoding = cs.GetEncoder(cs.Count - 1);
                        }
                        foreach (string component in components)
                        {
                            if (cs.Count > componentIndex)
                            {
                                pnEncoding = cs.GetEncoder(componentIndex);
                                if (pnEncoding == null)
                                {
                                    pnEncoding = cs.GetEncoder(cs.Count - 1);
                                }
                                if (pnEncoding.CodePage == 50220)
                                {
                                    pnEncoding = Encoding.GetEncoding("Shift_JIS");
                                }
                            }
                            else
                            {
                                pnEncoding = cs.GetEncoder(cs.Count - 1);
                                if (pnEncoding.CodePage == 50220)
                                {
                                    // force Shift-JIS
                                    pnEncoding = Encoding.GetEncoding("Shift_JIS");
                                }
                            }
                            if (pnEncoding == null)
                            {
                                pnEncoding = Encoding.GetEncoding("Windows-1252");
                            }
                            length += (uint)pnEncoding.GetByteCount(component);
                            ++componentIndex;
                        }
                        // Adds one byte for each '=' separator: three groups add 2 bytes.
                        length += (uint)(components.Length - 1);

                        if (--fixupVMpn != 0)
                        {
                            string fixupBackslash = "\\";
                            length += (uint)pnEncoding.GetByteCount(fixupBackslash);
                        }
                    }

                    if ((length % 2) > 0)
                    {
                        length++;
                    }
                    break;
                // For these VRs each character is counted as one byte, with no character-set
                // lookup; this matches the char-array writes through the ASCII writer.
                case VR.AE:
                case VR.AS:
                case VR.CS:
                case VR.DA:
                case VR.DS:
                case VR.DT:
                case VR.IS:
                case VR.TM:
                case VR.UI:
                    // these string stypes are done char by char
                    int fixupVM1 = e.VM;
                    for (int i = 0; i < e.VM; i++)
                    {
                        string theString = e.GetValue(i) as string;
                        length += (uint)theString.Length;

                        if (--fixupVM1 != 0)
                        {
                            // added '\' back slash
                            length += 1;
                        }
                    }
                    if ((length % 2) > 0)
                    {
                        length++;
                    }
                    break;
                case VR.SS:
                case VR.US:
                    length += (uint)(e.VM * 2);
                    break;
                case VR.FD:
                    length += (uint)(e.VM * 8);
                    break;
                case VR.AT:
                case VR.FL:
                case VR.SL:
                case VR.UL:
                    length += (uint)(e.VM * 4);
                    break;
                case VR.OB:
                case VR.OF:
                case VR.OW:
                    // OB will have special padding requirements for pixel data as well.     @"(D:0x7FE0,0x0010) OB    Pixel Data";
                    if (e.Tag == VrDictionary.Tags.PixelData && tsn.Compressed == true)
                    {
                        // the preface around the first item
                        length += 8; // tag and 8 byte length is undefined for compressed
                        length += (uint)(8 * e.VM); // item item item item tag and 8 byte date length for each
                        length += 8; // sequenceDelimiter
                        
                        if (emitPixelDataOffsetTable == true)
                        {
                            length += (uint)(4 * e.VM);
                        }
                    }
                    // Each value is expected to be a Stream; its full Length is counted whatever
                    // its current Position.
                    for (int i = 0; i < e.VM; i++)
                    {
                        Stream stream = e.GetValue(i) as Stream;
                        // The uint sum wraps silently once the combined stream lengths go past
                        // uint.MaxValue.
                        length += (uint)stream.Length;
                    }
                    break;
                default:
                    // However, stream length will account for uncompressed pixel data!
                    for (int i = 0; i < e.VM; i++)
                    {
                        Stream stream = e.GetValue(i) as Stream;
                        length += (uint)stream.Length;
                    }
                    break;

            }
            return length;
        }
        
        #endregion

        #region writes
        /// <summary>Writes a sequence Element and its items to the stream.</summary>
        /// <param name="e">the sequence element</param>
        /// <param name="cs">the default character set if the element list does not occur in a state where the specific character set must be honored</param>
        /// <remarks>The encoding in specified by the TransferSyntax virtual property.</remarks>
        private void WriteSequence(Element e, CharacterSet cs)
        {
            // Tracks character-set changes made by children, so later items are encoded with the
            // most recent Specific Character Set.
            CharacterSet fixupCs = cs;

            if (this.mEmitExplicitSequenceLength == true)
            {
                // to account for the complicated character set shifting order we need
                // to calculate the encode size with the fixed up character set  .. we already have it in hand.
                uint encodeSize = CalculateEncodeSize(e, this.mTsn, false, this.mEmitExplicitSequenceLength, this.mEmitPixelDataOffsetTable, cs);
                WritePreface(e.Tag, encodeSize, e.VR);
            }
            else
            {
                // UInt32.MaxValue is the undefined-length marker, and a Sequence Delimitation Item
                // must close the sequence at the end.
                WritePreface(e.Tag, UInt32.MaxValue, e.VR);
            }
            // because in case of weird jump indexing can occur in elements
            Dictionary<int, ElementList> sequenceItems = e.SequenceItems;

            if (sequenceItems != null)
            {
                // we will enumerate over all sequence items for this element
                lock (sequenceItems)
                {
                    foreach (int index in sequenceItems.Keys)
                    {
                        if (this.mEmitExplicitSequenceLength == true)
                        {
                            uint encodeSize = 0;
                            // The item length is worked out on a copy of the set, so the set used
                            // for writing (fixupCs) is not moved forward by this sizing pass.
                            CharacterSet fixupCS1 = fixupCs;
                            System.Collections.IEnumerator sequenceItemEnum
                                    = e.GetSequenceItemEnumerator(index);
                            if (sequenceItemEnum != null)
                            {
                                while (sequenceItemEnum.MoveNext() == true)
                                {
                                    Element elem = sequenceItemEnum.Current as Element;

                                    encodeSize += CalculateEncodeSize((sequenceItemEnum.Current as Element), this.mTsn,
                                                                          true, this.mEmitExplicitSequenceLength, this.mEmitPixelDataOffsetTable, fixupCS1 );

                                    if ( elem.Tag == VrDictionary.Tags.SpecificCharacterSet ||
                                         elem.Tag == VrDictionary.Tags.SpecificCharacterSetOfFileSetDescriptorFile )
                                    {
                                        fixupCS1 =  new CharacterSet(elem);
                                    }
                                }
                            }

                            // In explicit mode the item header carries the summed child sizes,
                            // which already include each child's tag and length fields.
                            WritePreface(VrDictionary.Tags.ItemDelimitationTag, encodeSize, VR.SQ);
                        }
                        else
                        {
                            WritePreface(VrDictionary.Tags.ItemDelimitationTag, UInt32.MaxValue, e.VR);
                        }
                        System.Collections.IEnumerator enumerator = e.GetSequenceItemEnumerator(index);

                        if (enumerator != null)
                        {
                            while (enumerator.MoveNext() == true)
                            {
                                Element child = enumerator.Current as Element;

                                if (child.VR == VR.SQ)

                                {
                                    // Nested sequences get the current set, but a Specific
                                    // Character Set inside them does not carry back out to this
                                    // level.
                                    WriteSequence(child, fixupCs);
                                }
                                else
                                {
                                    Write(child, fixupCs);

                                    if ( child.Tag == VrDictionary.Tags.SpecificCharacterSet ||
                                         child.Tag == VrDictionary.Tags.SpecificCharacterSetOfFileSetDescriptorFile )
                                    {
                                        fixupCs =  new CharacterSet(child);
                                    }
                                }
                            }
                        }
                        if (this.mEmitExplicitSequenceLength == false)
                        {
                            WritePreface(VrDictionary.Tags.ItemDelimitationItem, 0, VR.SQ);
                        }
                    }
                }
            }

            if (this.mEmitExplicitSequenceLength == false)
            {
                WritePreface(VrDictionary.Tags.SequenceDelimitationItem, 0, VR.SQ);
            }
        }

        /// <summary>Writes an Element to the stream.</summary>
        /// <remarks>The encoding in specified by the TransferSyntax virtual property.</remarks>
        public void Write(Element e, CharacterSet cs)
        {
            if (cs == null )
            {
                throw new ArgumentNullException("cs");
            }

            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            if (e.VR == VR.SQ)
            {
                WriteSequence(e, cs);
                return;
            }

            // OB/OW/OF write their own preface below, because compressed pixel data needs an
            // undefined length.
            if (e.VR != VR.OB && e.VR != VR.OW && e.VR != VR.OF)
            {
                // OB will be special cased to account for pixel data
                WritePreface(e.Tag, CalculateEncodeSize(e, mTsn, false, mEmitExplicitSequenceLength, mEmitPixelDataOffsetTable, cs), e.VR);
            }
            VR vr = e.VR;
            switch (vr)
            {
                case VR.LO:
                case VR.LT:
                case VR.UT:
                case VR.SH:
                case VR.ST:
                    // string types
                    // JIS_X_0202 will report a code page of 50220 when it should be 932  fix it if necessary
                    Encoding encoding;
                    if (cs[0] == CharacterSet.CharacterSets.IsoIr100)
                    {
                        if (cs.Count > 0)
                            encoding = cs.GetEncoder(1);
                        else
                            encoding = Encoding.GetEncoding("Windows-1252");
                    }
                    else
                    {
                        encoding = cs.GetEncoder(0);
                    }

                    if (encoding.CodePage == 50220)
                    {
                        encoding = Encoding.GetEncoding("Shift_JIS");
                        // shift-JIS
                    }

                    uint length = 0;

                    
                    int fixupVM = e.VM;
                    for (int i = 0; i < e.VM; i++)
                    {
                        string theString = e.GetValue(i) as string;

                        Write(encoding.GetBytes(theString));
                        length += (uint)encoding.GetByteCount(theString);

                        if (--fixupVM != 0)
                        {
                            string fixupBackslash = "\\";
                            Write(encoding.GetBytes(fixupBackslash));
                            length += (uint)encoding.GetByteCount(fixupBackslash);
                        }
                    }

                    // One pad byte is written when the value length is odd. Strings pad with a
                    // space and UI pads with a null byte (see below).
                    if ((length % 2) > 0)
                    {
                        Write(((byte)' '));
                    }
                    break;
                case VR.PN:
                    // person name special processing
                    uint plength = 0;
                    int fixupVMpn = e.VM;

                    Encoding encoding1;
                    for (int i = 0; i < e.VM; i++)
                    {
                        string[] components = (e.GetValue(i) as string).Split('=');

                        int count = 0;
                        encoding1 = cs.GetEncoder(count);
                        foreach (string component in components)
                        {
                            if (cs.Count > count)
                            {
                                encoding1 = cs.GetEncoder(count);
                                if (encoding1 == null)
                                {
                                    encoding1 = cs.GetEncoder(cs.Count - 1);
                                }
                                if (encoding1.CodePage == 50220)
                                {
                                    encoding1 = Encoding.GetEncoding("Shift_JIS");
                                }
                            }
                            else
                            {
                                encoding1 = cs.GetEncoder(cs.Count - 1);
                                if (encoding1.CodePage == 50220)
                                {
                                    // shift-JIS
                                    encoding1 = Encoding.GetEncoding("Shift_JIS");
                                }
                            }

                            if (count > 0)
                            {
                                // The '=' is written between component groups only, never before
                                // the first one.
                                Write("=");
                                plength += 1;
                            }
                            Write(encoding1.GetBytes(component));
                            plength += (uint)encoding1.GetByteCount(component);

                            ++count;
                        }

                        if (--fixupVMpn != 0)
                        {
                            string fixupBackslash = "\\";
                            Write(encoding1.GetBytes(fixupBackslash));
                            plength += (uint)encoding1.GetByteCount(fixupBackslash);
                        }
                    }

                    if ((plength % 2) > 0)
                    {
                        Write(((byte)' '));
                    }
                    break;
                case VR.AE:
                case VR.AS:
                case VR.CS:
                case VR.DA:
                case VR.DS:
                case VR.DT:
                case VR.IS:
                case VR.TM:
                case VR.UI:
                    // the above VRs are encoded char by char.
                    uint len = 0;

                    int fixupVM1 = e.VM;
                    for (int i = 0; i < e.VM; i++)
                    {
                        string s = e.GetValue(i) as string;

                        Write(s);
                        len += (uint)s.Length;

                        if (--fixupVM1 != 0)
                        {
                            Write("\\");
                            len += 1;
                        }
                    }

                    if ((len % 2) > 0)
                    {
                        // UI values are padded with a null byte; the other character VRs here pad
                        // with a space.
                        if (e.VR == VR.UI)
                        {
                            Write((byte)0);
                        }
                        else
                        {
                            Write(((byte)' '));
                        }
                    }
                    break;
                case VR.US:
                    for (int i = 0; i < e.VM; i++)
                    {
                        ushort us = (ushort)e.GetValue(i);
                        Write(us);
                    }
                    break;

                case VR.SS:
                    for (int i = 0; i < e.VM; i++)
                    {
                        // maybe it would be faster to just cast the enumerator here
                        short ss = (System.Int16)e.GetValue(i);
                        Write(ss);
                    }
                    break;

                case VR.AT:
                    for (int i = 0; i < e.VM; i++)
                    {
                        // two 16 bit attributes
                        // maybe it would be faster to just cast the enumerator here
                        // but the parsereader hands us a uint
                        uint ui = (uint)e.GetValue(i);

                        // group
                        ushort s1 = (ushort)(ui >> 16);
                        Write(s1);

                        // element
                        ushort s2 = (ushort)(((ushort)((ui << 16) >> 16)));
                        Write(s2);
                    }
                    break;

                case VR.FD:
                    for (int i = 0; i < e.VM; i++)
                    {
                        // maybe it would be faster to just cast the enumerator here
                        double d = (double)e.GetValue(i);
                        Write(d);
                    }
                    break;

                case VR.FL:
                    for (int i = 0; i < e.VM; i++)
                    {
                        // maybe it would be faster to just cast the enumerator here
                        float f = (float)e.GetValue(i);
                        Write(f);
                    }
                    break;

                case VR.SL:
                    for (int i = 0; i < e.VM; i++)
                    {
                        // maybe it would be faster to just cast the enumerator here
                        int n = (int)e.GetValue(i);
                        Write(n);
                    }
                    break;

                case VR.UL:
                    for (int i = 0; i < e.VM; i++)
                    {
                        // maybe it would be faster to just cast the enumerator here
                        uint u = (uint)e.GetValue(i);
                        Write(u);
                    }
                    break;
                case VR.OB:
                case VR.OF:
                case VR.OW:
                    // OB, OW, OF does NOT mean they are compressed.  compression is determined on the Transfersyntax.
                    // Check the tsn to determine whether it is compressed or not, OB, OW, OF are all valid types for uncompressed pixel data
                    if (e.Tag == VrDictionary.Tags.PixelData && this.mTsn.Compressed == true)
                    {
                        // we are WRITING this data
                        // we need to take the stream in and write it out as if were encapsulate this is the default
                        // transfersyntax
                        WritePreface(e.Tag, UInt32.MaxValue, e.VR);

                        // With the offset table turned off, an empty first item (length 0) is
                        // still written, so the frames start at the second item.
                        if(this.mEmitPixelDataOffsetTable == false )
                        {
                            WritePreface( VrDictionary.Tags.ItemDelimitationTag, 0, e.VR);
                        }
                        else
                        {
                            // there is one of these per frame, its a 4 byte unsigned edit
                            WritePreface( VrDictionary.Tags.ItemDelimitationTag, (uint)(e.VM * 4) , e.VR );

                            uint offset = 0;

                            for (int i = 0; i < e.VM; i++)
                            {
                                Stream stream = e.GetValue(i) as Stream;

                                mCore.Write( offset);
                                offset += (uint)stream.Length;

                                // pixeldata item and length word
                                offset += 8; // preface word not inlcuded in length index

                            }
                        }
                        for (int i = 0; i < e.VM; i++)
                        {
                            Stream stream = e.GetValue(i) as Stream;
                            WritePreface(VrDictionary.Tags.ItemDelimitationTag, (uint)stream.Length, e.VR);

                            // MemoryStream.WriteTo writes the whole buffer regardless of Position;
                            // other streams are rewound and copied in 64 KB chunks.
                            if (stream is MemoryStream)
                            {
                                // no need to copy its already a memory stream
                                ((MemoryStream)stream).WriteTo(mCore.BaseStream);
                            }
                            else
                            {
                                stream.Position = 0;
                                byte[] buffer = new byte[65536];
                                while (stream.Position < stream.Length)
                                {
                                    int len1 = stream.Read(buffer, 0, (int)Math.Min(stream.Length - stream.Position, buffer.Length));
                                    Write(buffer, 0, len1);
                                }
                            }
                        }
                        WritePreface(VrDictionary.Tags.SequenceDelimitationItem, 0, e.VR);
                        // we are done compressed
                    }
                    else
                    {
                        // uncompressed data
                        WritePreface(e.Tag, CalculateEncodeSize(e, mTsn, false, mEmitExplicitSequenceLength, mEmitPixelDataOffsetTable, cs), e.VR);
                        // the elements underlying stream is assumed to be at position 0 its per the 1.1 way of doing business
                        for (int i = 0; i < e.VM; i++)
                        {
                            Stream s = e.GetValue(i) as Stream;
                            {
                                if (s is MemoryStream)
                                {
                                    // no need to copy its already a memory stream
                                    // this is the fast way
                                    ((MemoryStream)s).WriteTo(mCore.BaseStream);
                                }
                                else
                                {
                                    byte[] buffer = new byte[65536];
                                    s.Position = 0;
                                    while (s.Position < s.Length)
                                    {
                                        int len1 = s.Read(buffer, 0, (int)Math.Min(s.Length - s.Position, buffer.Length));
                                        Write(buffer, 0, len1);
                                    }
                                }
                            }
                        }
                        
                    }
                    break;
                default:
                    // the underlying stream is assumed to be at position 0 its per the 1.1 way of doing business
                    for (int i = 0; i < e.VM; i++)
                    {
                        Stream s = e.GetValue(i) as Stream;
                        {
                            if (s is MemoryStream)
                            {
                                // no need to copy its already a memory stream
                                ((MemoryStream)s).WriteTo(mCore.BaseStream);
                            }
                            else
                            {
                                // This branch reads the stream in a single Read call from its
                                // current position, without rewinding first.
                                byte[] buffer = new byte[s.Length];
                                s.Read(buffer, 0, (int)s.Length);
                               Write(buffer);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>Writes an Element list to the stream.</summary>
        /// <remarks>The list is written as normal element list.
        /// No length or group fixups are done.</remarks>
        public void Write(ElementList elist)
        {
            if (elist == null)
            {
                throw new ArgumentNullException("elist");
            }

            // Top-level writing always starts from a fresh default set, not from any set the
            // caller might have.
            CharacterSet fixupCS = new CharacterSet();

            foreach (Element e in elist)
            {
                try
                {
                    Write(e,fixupCS);
                    
                    if ( e.Tag == VrDictionary.Tags.SpecificCharacterSet ||
                         e.Tag == VrDictionary.Tags.SpecificCharacterSetOfFileSetDescriptorFile )
                    {
                        fixupCS =  new CharacterSet(e);
                    }
                }
                catch (Exception exception)
                {
                    // Wraps any failure with the tag of the element that caused it; the original
                    // exception is kept as the inner exception.
                    throw new ApplicationException("Element:" + e.Tag.ToString(), exception);
                }
            }
        }

        /// <summary>Writes a VR to the stream.</summary>
        /// <remarks>According the Dicom specification explicitly encoded VRs
        /// are not encoded using the current encoding routines.
        /// The VR is written as a string using Encoding.ASCII.GetBytes</remarks>
        public void Write(VR vr)
        {
            // BinaryWriter.Write(string) adds a length prefix before the text. Prefaces therefore
            // write the VR through Write(string) as raw characters instead.
            mCore.Write(vr.ToString());
        }

        /// <summary>Writes a preface to the stream.</summary>
        /// <remarks>The preface is a tag and an optional VR and length.</remarks>
        public void WritePreface(VrDictionary.Tags tag, uint size, VR vr)
        {
            ushort group = (ushort)(((uint)tag) >> 16);
            Write(group);
            ushort element = (ushort)(((uint)tag << 16) >> 16);
            Write(element);

            // Delimiter and item tags always take a 4-byte length, and never a VR, even under
            // explicit VR.
            if (tag == VrDictionary.Tags.SequenceDelimitationItem ||
                tag == VrDictionary.Tags.ItemDelimitationItem ||
                tag == VrDictionary.Tags.ItemDelimitationTag )
            {
                // size isn't really the size its the length or value of the delimitation tag

                // All of the delimiters are always just the 4 bytes, no 2 byte 'length'
                Write(size);
            }
            else
            {
                if (this.mTsn.Vr == TransferSyntax.TVR.Explicit)
                {
                    Write(vr.ToString());
                    switch (vr)
                    {
                        case VR.OB:
                        case VR.OW:
                        case VR.SQ:
                        case VR.UN:
                        case VR.OF:
                        case VR.UT:
                            mCore.Write((byte)0); // reserved
                            mCore.Write((byte)0); // reserved
                            Write(size); // long form
                            break;
                        default:
                            // Short-form lengths are cast to 16 bits, so any value above 65535 is
                            // cut down silently.
                            Write((ushort)size); // write out short form
                            break;
                    }
                }
                else
                {
                    Write(size);
                }
            }
        }

        public void Write(byte val)
        {
            mCore.Write(val);
        }

        public void Write(bool val)
        {
            mCore.Write(val);
        }

        public void Write(short val)
        {
            // Little endian is the writer's native order and is written as is. Otherwise bytes are swapped
            // through HostToNetworkOrder, which gives big-endian on a little-endian host.
            if (mTsn.Endian == TransferSyntax.ByteOrder.LittleEndian)
            {
                mCore.Write(val);
            }
            else
            {
                mCore.Write(IPAddress.HostToNetworkOrder(val));
            }
        }

        public void Write(ushort val)
        {
            if (mTsn.Endian == TransferSyntax.ByteOrder.LittleEndian)
            {
                mCore.Write(val);
            }
            else
            {
                mCore.Write((UInt16)IPAddress.HostToNetworkOrder((short)val));
            }
        }

        public void Write(uint val)
        {
            if (mTsn.Endian == TransferSyntax.ByteOrder.LittleEndian)
            {
                mCore.Write(val);
            }
            else
            {
                mCore.Write((UInt32)IPAddress.HostToNetworkOrder((Int32)val));
            }
        }

        public void Write(int val)
        {
            if (mTsn.Endian == TransferSyntax.ByteOrder.LittleEndian)
            {
                mCore.Write(val);
            }
            else
            {
                mCore.Write(IPAddress.HostToNetworkOrder(val));
            }
        }

        public void Write(ulong val)
        {
            if (mTsn.Endian == TransferSyntax.ByteOrder.LittleEndian)
            {
                mCore.Write(val);
            }
            else
            {
                mCore.Write((UInt64)IPAddress.HostToNetworkOrder((Int64)val));
            }
        }

        public void Write(long val)
        {
            if (mTsn.Endian == TransferSyntax.ByteOrder.LittleEndian)
            {
                mCore.Write(val);
            }
            else
            {
                mCore.Write(IPAddress.HostToNetworkOrder(val));
            }
        }

        /// <summary>
        /// Floating-point values are never byte-swapped, whatever the transfer syntax's Endian
        /// setting.
        /// </summary>
        public void Write(double val)
        {
            mCore.Write(val);
        }

        public void Write(float val)
        {
            mCore.Write(val);
        }

        public void Write(string val)
        {
            if (val == null)
            {
                throw new ArgumentNullException("val");
            }
            // Written as a char array so that no length prefix is emitted; each char becomes one
            // ASCII byte.
            mCore.Write(val.ToCharArray());
        }

        public void Write(char[] chars)
        {
            mCore.Write(chars);
        }

        public void Write(byte[] bytes)
        {
            mCore.Write(bytes);
        }

        public void Write(byte[] bytes, int offset, int count)
        {
            mCore.Write(bytes, offset, count);
        }

        #endregion

        /// <summary>Releases all resources used by this StreamWriter.</summary>
        public void Dispose()
        {
            if (mCore != null)
            {
                // Closing the BinaryWriter also closes the stream passed to the constructor.
                mCore.Close();
                mCore = null;
            }

            mTsn = null;
        }

    } // streamWriter
} // namespace
