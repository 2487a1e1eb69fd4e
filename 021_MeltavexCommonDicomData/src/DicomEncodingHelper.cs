namespace Meltavex.Common.DicomData
{
    using System;

    /// <summary>
    /// Provides static methods to help with the encoding of DICOM objects.
    /// </summary>
    public static class DicomEncodingHelper
    {
        private static readonly CharacterSet defaultCS = new CharacterSet();

        /// <summary>
        /// The number of bytes in a DICOM attribute group tag.
        /// </summary>
        public const UInt32 NumberOfBytes_Group = 2;

        /// <summary>
        /// The number of bytes in a DICOM attribute element tag.
        /// </summary>
        public const UInt32 NumberOfBytes_ElementNumber = 2;

        /// <summary>
        /// The number of bytes to encode a DICOM attribute's VR.
        /// </summary>
        public const UInt32 NumberOfBytes_VR = 2;

        /// <summary>
        /// The number of bytes to encode a DICOM attribute's VR reserved space.
        /// </summary>
        public const UInt32 NumberOfBytes_VR_Reserved = 2;

        /// <summary>
        /// The number of bytes to encode a DICOM attribute's value length in a 16 bit field.
        /// </summary>
        public const UInt32 NumberOfBytes_ValueLength_16Bit = 2;

        /// <summary>
        /// The number of bytes to encode a DICOM attribute's value length in a 32 bit field.
        /// </summary>
        public const UInt32 NumberOfBytes_ValueLength_32Bit = 4;

        /// <summary>
        /// The number of bytes to encode a DICOM sequence or item tag.
        /// </summary>
        public const UInt32 NumberOfBytes_ItemTag = 8;

        /// <summary>
        /// The number of bytes to encode a DICOM item delimitation tag.
        /// </summary>
        public const UInt32 NumberOfBytes_ItemDelimitationTag = 8;

        /// <summary>
        /// The number of bytes to encode a DICOM sequence delimitation tag.
        /// </summary>
        public const UInt32 NumberOfBytes_SequenceDelimitationItemTag = 8;

        /// <summary>
        /// The number of bytes to encode a DICOM Basic Offset Table entry.
        /// </summary>
        public const UInt32 NumberOfBytes_BasicOffsetTableItemEntry = 4;

        /// <summary>
        /// Calculates the length of a group of DICOM elements (i.e. not including the 8 bytes for the group length element itself).
        /// </summary>
        /// <param name="el">An <see cref="ElementList"/> containing the DICOM elements for which to calculate the group length.</param>
        /// <param name="tsn">The transfer syntax to be used for encoding the group.</param>
        /// <param name="useExplicitSequenceLength">If true, then sequence length will be encoded with a length.  If false, sequences will be terminated with a sequence delimitation item.</param>
        /// <param name="useExplicitSequenceItemLength">If true, then sequence item length will be encoded with a length.  If false, sequence items will be terminated with a sequence item delimitation item.</param>
        /// <param name="usePixelDataOffsetTable">If true, the Pixel Data offset table will be included in the length calulation.  If false the value will be omitted.</param>
        /// <param name="cs">The character set to use for calculating text encodings.  If null, default encodings will be used.</param>
        /// <returns>The length of a the group of elements in bytes.</returns>
        public static UInt32 CalculateGroupLength(ElementList el, TransferSyntax tsn, Boolean useExplicitSequenceLength, Boolean useExplicitSequenceItemLength, Boolean usePixelDataOffsetTable = false, CharacterSet cs = null) {
            if (el == null) {
                throw new ArgumentNullException("el");
            }

            if (tsn == null) {
                throw new ArgumentNullException("tsn");
            }

            UInt32 retVal = 0;

            // Sequences need their own path because the per element methods reject SQ; nested
            // sequences are handled by recursion.
            foreach (Element e in el) {
                if (e.VR == VR.SQ) {
                    retVal += CalculateTotalSequenceElementLength(e, tsn, useExplicitSequenceLength, useExplicitSequenceItemLength, usePixelDataOffsetTable, cs);
                } else {
                    retVal += CalculateTotalElementLength(e, tsn, usePixelDataOffsetTable, cs);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Calculates the total number of bytes needed to encode an element.  Includes the encoded size of the element header as well.s
        /// </summary>
        /// <param name="e">The Element to calculate the size for.</param>
        /// <param name="tsn">The transfer syntax the element will be encoded in.</param>
        /// <param name="usePixelDataOffsetTable">Determines whether or not a Pixel Data offset table should be included in the length (for pixel data elements only).</param>
        /// <param name="cs">A CharacterSet, which is used for encoding textual values.  If null is provided, default encodings (ISO Latin 1) will be used.</param>
        /// <returns>The encoded size of the element in bytes.</returns>
        public static UInt32 CalculateTotalElementLength(Element e, TransferSyntax tsn, Boolean usePixelDataOffsetTable = false, CharacterSet cs = null) {
            if (e == null) {
                throw new ArgumentNullException("e");
            }

            if (e.VR == VR.SQ) {
                throw new ArgumentException("Element can not have a VR of SQ.");
            }

            if (tsn == null) {
                throw new ArgumentNullException("tsn");
            }

            // The header size depends only on the VR and the transfer syntax, not on the value.
            return CalculateElementHeaderLength(e.VR, tsn) + CalculateElementValueLength(e, tsn, usePixelDataOffsetTable, cs);
        }

        /// <summary>
        /// Calculates the length of the element value only.  Does not include header length.  Returns the explicit length,
        /// which may not be what is needed for encoding.
        /// </summary>
        /// <param name="e">The element to find the length for.</param>
        /// <param name="tsn">The transfer syntax to use for the calculation.</param>
        /// <param name="usePixelDataOffsetTable">Whether or not to include the Pixel Data offset table in the calculation.</param>
        /// <param name="cs">A CharacterSet, which is used for encoding textual values.  If null is provided, default encodings (ISO Latin 1) will be used.</param>
        /// <returns>The length of the element value in the provided encoding.</returns>
        public static UInt32 CalculateExplicitElementLength(Element e, TransferSyntax tsn, Boolean usePixelDataOffsetTable = false, CharacterSet cs = null) {
            if (e == null) {
                throw new ArgumentNullException("e");
            }

            if (e.VR == VR.SQ) {
                throw new ArgumentException("Element can not have a VR of SQ.");
            }

            if (tsn == null) {
                throw new ArgumentNullException("tsn");
            }

            return CalculateElementValueLength(e, tsn, usePixelDataOffsetTable, cs);
        }

        /// <summary>
        /// Calculates the total length of a sequence Element.
        /// </summary>
        /// <param name="e">The sequence Element to find the length for.</param>
        /// <param name="tsn">The transfer syntax to use for encoding.</param>
        /// <param name="useExplicitSequenceLength">Specifies whether or not an explicit length should be used when encoding the sequence.</param>
        /// <param name="useExplicitSequenceItemLength">Specifies whether or not an explicit length should be used when encoding the sequence items.</param>
        /// <param name="usePixelDataOffsetTable">Whether or not to include the Pixel Data offset table in the calculation.</param>
        /// <param name="cs">A CharacterSet, which is used for encoding textual values.  If null is provided, default encodings (ISO Latin 1) will be used.</param>
        /// <returns>The number of bytes required to encode the Element.</returns>
        public static UInt32 CalculateTotalSequenceElementLength(Element e, TransferSyntax tsn, Boolean useExplicitSequenceLength, Boolean useExplicitSequenceItemLength, Boolean usePixelDataOffsetTable = false, CharacterSet cs = null) {
            if (e == null) {
                throw new ArgumentNullException("e");
            }

            if (e.VR != VR.SQ) {
                throw new ArgumentException("Element must have a VR of SQ.");
            }

            if (tsn == null) {
                throw new ArgumentNullException("tsn");
            }

            // The header uses the SQ layout, 12 bytes in explicit VR and 8 in implicit VR.
            UInt32 retVal = CalculateElementHeaderLength(e.VR, tsn);

            for (int i = 0; i < e.SequenceItemCount; i++) {
                retVal += CalculateTotalSequenceItemLength(e.GetSequenceItem(i), tsn, useExplicitSequenceLength, useExplicitSequenceItemLength, usePixelDataOffsetTable, cs);
            }

            // Without an explicit length the sequence ends with an 8 byte delimiter; this uses the
            // item delimiter constant, which has the same size.
            if (!useExplicitSequenceLength) {
                retVal += NumberOfBytes_ItemDelimitationTag;
            }

            return retVal;
        }

        /// <summary>
        /// Caclculates the length for the sequence element, exclusive of the element header.  Returns the explicit length,
        /// which may not be what is needed for encoding.
        /// </summary>
        /// <param name="e">The sequence element to find the length for.</param>
        /// <param name="tsn">The transfer syntax to use for encoding length.</param>
        /// <param name="useExplicitSequenceLength">Whether or not to use explicit lengths for the entire sequence.</param>
        /// <param name="useExplicitSequenceItemLength">Whether or not to use explicit lengths for each item.</param>
        /// <param name="usePixelDataOffsetTable">Whether or not to include the Pixel Data offset table in the calculation.</param>
        /// <param name="cs">A CharacterSet, which is used for encoding textual values.  If null is provided, default encodings (ISO Latin 1) will be used.</param>
        /// <returns>The size of the sequence element in the provided encoding.</returns>
        public static UInt32 CalculateExplicitSequenceElementLength(Element e, TransferSyntax tsn, Boolean useExplicitSequenceLength, Boolean useExplicitSequenceItemLength, Boolean usePixelDataOffsetTable = false, CharacterSet cs = null) {
            if (e == null) {
                throw new ArgumentNullException("e");
            }

            if (e.VR != VR.SQ) {
                throw new ArgumentException("Element must have a VR of SQ.");
            }

            if (tsn == null) {
                throw new ArgumentNullException("tsn");
            }

            // Holds item totals only, without the sequence header or the sequence delimiter, so
            // this is the value an explicit sequence length field would carry.
            UInt32 retVal = 0;

            for (int i = 0; i < e.SequenceItemCount; i++) {
                retVal += CalculateTotalSequenceItemLength(e.GetSequenceItem(i), tsn, useExplicitSequenceLength, useExplicitSequenceItemLength, usePixelDataOffsetTable, cs);
            }

            return retVal;
        }

        /// <summary>
        /// Calculates the total length of a sequence item.
        /// </summary>
        /// <param name="el">The item as an ElementList.</param>
        /// <param name="tsn">The transfer syntax to use for encoding.</param>
        /// <param name="useExplicitSequenceLength">Whether or not to use explicit lengths for the entire sequence.</param>
        /// <param name="useExplicitSequenceItemLength">Whether or not to use explicit lengths for each item.</param>
        /// <param name="usePixelDataOffsetTable">Whether or not to include the Pixel Data offset table in the calculation.</param>
        /// <param name="cs">A CharacterSet, which is used for encoding textual values.  If null is provided, default encodings (ISO Latin 1) will be used.</param>
        /// <returns>The total number of bytes needed to encode the item.</returns>
        public static UInt32 CalculateTotalSequenceItemLength(ElementList el, TransferSyntax tsn, Boolean useExplicitSequenceLength, Boolean useExplicitSequenceItemLength, Boolean usePixelDataOffsetTable = false, CharacterSet cs = null) {
            if (el == null) {
                throw new ArgumentNullException("el");
            }

            if (tsn == null) {
                throw new ArgumentNullException("tsn");
            }

            // Each item begins with its own 8 byte item tag; an empty item is 8 bytes, or 16 when
            // it ends with a delimiter.
            UInt32 retVal = NumberOfBytes_ItemTag;

            foreach (Element e in el) {
                if (e.VR == VR.SQ) {
                    retVal += CalculateTotalSequenceElementLength(e, tsn, useExplicitSequenceLength, useExplicitSequenceItemLength, usePixelDataOffsetTable, cs);
                } else {
                    retVal += CalculateTotalElementLength(e, tsn, usePixelDataOffsetTable, cs);
                }
            }

            // Adds the 8 byte item delimiter only when item lengths are not explicit.
            if (!useExplicitSequenceItemLength) {
                retVal += NumberOfBytes_ItemDelimitationTag;
            }

            return retVal;
        }

        /// <summary>
        /// Calculate the length of the item in the specified encoding.  Actual size in TS may be different,
        /// depending on use of explicit lengths or delimitation tags.
        /// </summary>
        /// <param name="el">The item to calculate the length for.</param>
        /// <param name="tsn">The transfer syntax to use for encoding length.</param>
        /// <param name="useExplicitSequenceLength">Whether or not to use explicit lengths fo the ssequence.</param>
        /// <param name="useExplicitSequenceItemLength">Watever or not to use explicit lengths for each item.</param>
        /// <param name="usePixelDataOffsetTable">wether or not to include the Pixel Data offset table in the length calculation.</param>
        /// <param name="cs">A CharacterSet, which is used for encoding textual values.  If null is provided, default encodings (ISO Latin 1) will be used.</param>
        /// <returns>Length of item value in the provided encoding.</returns>
        public static UInt32 CalculateExplicitSequenceItemLength(ElementList el, TransferSyntax tsn, Boolean useExplicitSequenceLength, Boolean useExplicitSequenceItemLength, Boolean usePixelDataOffsetTable = false, CharacterSet cs = null) {
            if (el == null) {
                throw new ArgumentNullException("el");
            }

            if (tsn == null) {
                throw new ArgumentNullException("tsn");
            }

            // Holds element totals only, without the item tag or the item delimiter.
            UInt32 retVal = 0;

            foreach (Element e in el) {
                if (e.VR == VR.SQ) {
                    retVal += CalculateTotalSequenceElementLength(e, tsn, useExplicitSequenceLength, useExplicitSequenceItemLength, usePixelDataOffsetTable, cs);
                } else {
                    retVal += CalculateTotalElementLength(e, tsn, usePixelDataOffsetTable, cs);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Calculates the length of the value portion of the element (i.e. not including the element header).  Please note that the value is
        /// added as provided in the passed in Element and is not sanitized in any way (i.e. padded to be an even number of characters.)
        /// To calculate tha toatl size of the element (including header), use CalculateTotalElementLength.
        /// </summary>
        /// <param name="e">The element to calculalte the length for.</param>
        /// <param name="tsn">The transfer syntax that shall be used for calculating the length.</param>
        /// <param name="usePixelDataOffsetTable">Determines whether or not a Pixel Data offset table should be included in the length (for pixel data elements only).</param>
        /// <param name="cs">A CharacterSet, which is used for encoding textual values.  If null is provided, default encodings (ISO Latin 1) will be used.</param>
        /// <returns>The length of the element value in bytes.</returns>
        public static UInt32 CalculateElementValueLength(Element e, TransferSyntax tsn, Boolean usePixelDataOffsetTable, CharacterSet cs = null) {
            if (e == null) {
                throw new ArgumentNullException("e");
            }

            if (tsn == null) {
                throw new ArgumentNullException("tsn");
            }

            // A null character set falls back to one shared default instance.
            if (cs == null) {
                cs = defaultCS;
            }

            UInt32 retVal = 0;

            switch (e.VR) {
                case VR.LO:
                case VR.LT:
                case VR.SH:
                case VR.ST:
                case VR.UT:
                    retVal = CalculateEncodedStringTypeElementLength(e, cs);
                    break;

                case VR.PN:
                    retVal = CalculatePNElementLength(e, cs);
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
                    retVal = CalculateCharacterStringTypeElementLength(e);
                    break;

                case VR.SS:
                case VR.US:
                    // Binary VRs are sized as VM times the value width, with no padding needed
                    // since every width is even.
                    retVal = (UInt32)(e.VM * 2);
                    break;

                case VR.FD:
                    retVal = (UInt32)(e.VM * 8);
                    break;

                case VR.AT:
                case VR.FL:
                case VR.SL:
                case VR.UL:
                    retVal = (UInt32)(e.VM * 4);
                    break;

                case VR.OB:
                case VR.OF:
                case VR.OW:
                    retVal = CalculateByteStringTypeElementLength(e, tsn, usePixelDataOffsetTable);
                    break;

                // Any VR not listed, such as UN, is treated as a list of streams.
                default:
                    retVal = CalculatePrehistericByteStringTypeElementLength(e);
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Calculates the length of an element header for the provided encoding.
        /// </summary>
        /// <param name="elementVR">The VR of the DICOM attribute for which to calculate the header length.</param>
        /// <param name="tsn">The transfer syntax in which the header will be encoded.</param>
        /// <returns>The length of an element header for the provided encoding.</returns>
        public static UInt32 CalculateElementHeaderLength(VR elementVR, TransferSyntax tsn) {
            UInt32 retVal = 0;

            retVal += NumberOfBytes_Group;
            retVal += NumberOfBytes_ElementNumber;

            // Explicit VR headers are 8 bytes for most VRs and 12 bytes for OB, OW, SQ, UN, OF and
            // UT; implicit VR headers are always 8 bytes.
            if (tsn.Vr == TransferSyntax.TVR.Explicit) {
                retVal += NumberOfBytes_VR;

                switch (elementVR) {
                    case VR.OB:
                    case VR.OW:
                    case VR.SQ:
                    case VR.UN:
                    case VR.OF:
                    case VR.UT:
                        retVal += NumberOfBytes_VR_Reserved;
                        retVal += NumberOfBytes_ValueLength_32Bit;
                        break;

                    default:
                        retVal += NumberOfBytes_ValueLength_16Bit;
                        break;
                }
            } else {
                retVal += NumberOfBytes_ValueLength_32Bit;
            }

            return retVal;
        }

        /// <summary>
        /// Calculates the length of a Pixel Data offset table given an Element and the transfer syntax.
        /// </summary>
        /// <param name="e">The element for which to calculate the offset table length.</param>
        /// <param name="usePixelDataOffsetTable">Whether or not the pixel data offset table is present.</param>
        /// <returns>The length of the pixel data offset table in bytes.</returns>
        public static UInt32 CalculatePixelDataOffsetTableLength(Element e, Boolean usePixelDataOffsetTable) {
            if (e == null) {
                throw new ArgumentNullException("e");
            }

            if (e.Tag != VrDictionary.Tags.PixelData) {
                throw new InvalidOperationException("Element is not of the correct type.");
            }

            // The 8 byte item tag is always counted, so an empty offset table still gives 8.
            UInt32 retVal = NumberOfBytes_ItemTag;

            if (usePixelDataOffsetTable) {
                // One 4 byte entry per value: three frames give 8 + 12 = 20.
                retVal += (UInt32)(e.VM * NumberOfBytes_BasicOffsetTableItemEntry);
            }

            return retVal;
        }

        /// <summary>
        /// Calculates the length of an Element with a String Type VR.
        /// </summary>
        /// <remarks>
        /// String type VRs (LO, LT, SH, ST, UT).
        /// </remarks>
        private static UInt32 CalculateEncodedStringTypeElementLength(Element e, CharacterSet cs) {
            UInt32 retVal = 0;

            System.Text.Encoding encoder = null;

            // Index 0 is read before Count is checked, so the character set must hold at least one
            // entry; when the first entry is the default character set, the encoder of the second
            // entry is used.
            if (cs[0] == CharacterSet.CharacterSets.Empty) {
                if (cs.Count > 0) {
                    encoder = cs.GetEncoder(1);
                } else {
                    encoder = System.Text.Encoding.GetEncoding(1252);
                }
            } else {
                encoder = cs.GetEncoder(0);
            }

            // Code page 50220 is swapped for 932 when counting bytes, so the length is not taken
            // from the 50220 encoder itself.
            if (encoder.CodePage == 50220)
            {
                encoder = System.Text.Encoding.GetEncoding(932);
            }

            // Counts down so a backslash separator is added between values but not after the last:
            // three values "AB","C","DE" give 2+1+1+1+2 = 7, padded to 8.
            int count = e.VM;

            for (int i = 0; i < e.VM; i++) {
                String s = e.GetValue(i) as String;

                // Each value must be a string; a non-string value makes s null.
                retVal += (UInt32)encoder.GetByteCount(s);

                if ((--count) != 0) {
                    retVal += (UInt32)encoder.GetByteCount(@"\");
                }
            }

            // Values are padded to an even length; the pad byte is counted here but not written.
            if ((retVal % 2) != 0) {
                retVal++;
            }

            return retVal;
        }

        /// <summary>
        /// Calculates the length of an Element with the VR PN.
        /// </summary>
        private static UInt32 CalculatePNElementLength(Element e, CharacterSet cs) {
            UInt32 retVal = 0;

            System.Text.Encoding encoder = null;
            int count = e.VM;

            for (int i = 0; i < e.VM; i++) {
                Int32 csCounter = 0;

                String s = e.GetValue(i) as String;

                // Each '=' separated name part gets its own encoder in order of the character set
                // entries; parts beyond the last entry reuse the last encoder.
                String[] namePieces = s.Split('=');

                if (cs.Count > csCounter) {
                    encoder = cs.GetEncoder(csCounter);
                } else {
                    encoder = cs.GetEncoder(cs.Count - 1);
                }

                foreach (String namePiece in namePieces) {
                    if (cs.Count > csCounter) {
                        encoder = cs.GetEncoder(csCounter);

                        if (encoder == null) {
                            encoder = cs.GetEncoder(cs.Count - 1);
                        }
                        if (encoder.CodePage == 50220)
                        {
                            encoder = System.Text.Encoding.GetEncoding(932);
                        }
                    } else {
                        encoder = cs.GetEncoder(cs.Count - 1);
                        if (encoder.CodePage == 50220)
                        {
                            encoder = System.Text.Encoding.GetEncoding(932);
                        }
                    }

                    // Falls back to code page 1252 when the character set gives no encoder.
                    if (encoder == null) {
                        encoder = System.Text.Encoding.GetEncoding(1252);
                    }

                    retVal += (UInt32)(encoder.GetByteCount(namePiece));

                    csCounter++;
                }

                // The '=' separators and the backslash between values are counted with whichever
                // encoder the final name part used.
                retVal += (UInt32)(encoder.GetByteCount(@"=") * (namePieces.Length - 1));

                if ((--count) != 0) {
                    retVal += (UInt32)encoder.GetByteCount(@"\");
                }
            }

            if ((retVal % 2) != 0) {
                retVal++;
            }

            return retVal;
        }

        /// <summary>
        /// Calculates the length of an element with a Character String Type VR.
        /// </summary>
        /// <remarks>
        /// Character String Type VRs are (AE, AS, CS, DA, DS, DT, IS, TM, UI)
        /// </remarks>
        private static UInt32 CalculateCharacterStringTypeElementLength(Element e) {
            UInt32 retVal = 0;

            int count = e.VM;

            for (int i = 0; i < e.VM; i++) {
                String s = e.GetValue(i) as String;

                // Counts characters, not encoded bytes, so these values are assumed to be single
                // byte text; "1.2" plus "3" gives 3+1+1 = 5, padded to 6.
                retVal += (UInt32)s.Length;

                if ((--count) != 0) {
                    retVal++;
                }
            }

            if ((retVal % 2) != 0) {
                retVal++;
            }

            return retVal;
        }

        /// <summary>
        /// Calculates the length of an Element with a Byte String Type VR.
        /// </summary>
        /// <remarks>
        /// Byte String Type VRs are (OB, OF, OW).
        /// </remarks>
        private static UInt32 CalculateByteStringTypeElementLength(Element e, TransferSyntax tsn, Boolean usePixelDataOffsetTable) {
            UInt32 retVal = 0;

            // Compressed pixel data is counted in encapsulated form: a leading item for the offset
            // table, one item tag per fragment, and a closing sequence delimitation tag.
            if (e.Tag == VrDictionary.Tags.PixelData && tsn.Compressed) {
                retVal += NumberOfBytes_ItemTag;        // For the Fragment sequence header.

                if (usePixelDataOffsetTable) {
                    retVal += (UInt32)(e.VM * NumberOfBytes_BasicOffsetTableItemEntry);
                }

                // e.VM is taken as the number of fragments, each stream being one fragment with
                // its own 8 byte item tag.
                retVal += (UInt32)(e.VM * NumberOfBytes_ItemTag);

                // The count of odd-length fragments is computed but does not change the result.
                UInt32 delimiterCounter = 0;

                for (int i = 0; i < e.VM; i++) {
                    if ((e.GetValue(i) as System.IO.Stream).Length % 2 != 0) {
                        delimiterCounter++;
                    }
                }

                if (delimiterCounter > 0) {
                    delimiterCounter--;
                }

                retVal += NumberOfBytes_SequenceDelimitationItemTag;
            }

            // Raw stream bytes are always added, even for encapsulated data; two fragments of 3
            // and 4 bytes give 7, padded to 8.
            retVal += CalculatePrehistericByteStringTypeElementLength(e);

            return retVal;
        }

        /// <summary>
        /// Calculates the length of an encoded Byte String Type VR.
        /// </summary>
        /// <remarks>
        /// The total length is padded to an even number of bytes.
        /// </remarks>
        private static UInt32 CalculatePrehistericByteStringTypeElementLength(Element e) {
            UInt32 retVal = 0;

            for (int i = 0; i < e.VM; i++) {
                // Each value must be a stream; its full Length is counted whatever its current
                // position.
                retVal += (UInt32)(e.GetValue(i) as System.IO.Stream).Length;
            }

            // Padding is applied once to the total, not to each stream.
            if ((retVal % 2) != 0) {
                retVal++;
            }

            return retVal;
        }
    }
}
