/*
 * Keeps a process-wide registry of DICOM transfer syntaxes, keyed by UID string. Each well-known
 * syntax is built once as a public static readonly TransferSyntax, and the static constructor
 * enters every one of those objects into a shared private dictionary. Lookups by UID therefore
 * hand back the same instances the fields hold. Exists and Get trim the queried UID before looking
 * it up, Add registers further syntaxes at run time, and enumerating any instance walks the
 * dictionary's values. All state is static, so every instance and every caller sees one shared
 * table.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;

#endregion

namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// This class contains all of the known transfer syntaxes that we can specify.
    /// </summary>
    public sealed class WellKnownTSNs : IEnumerable<TransferSyntax>
    {
        #region " Static Variable"

        /// <summary>
        /// private dictionary used to help look up transfer syntaxes.
        /// </summary>
        private static Dictionary<string, TransferSyntax> sm_tsnDictionary = new Dictionary<string, TransferSyntax>();

        #endregion

        #region " Properties "

        /// <summary>
        /// implicit vr little endian transfer syntax
        /// </summary>
        public static readonly TransferSyntax ImplicitVrLittleEndian = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2",
                                                                                            "Implicit Vr Little Endian",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            false,
                                                                                            TransferSyntax.TVR.Implicit);

        /// <summary>
        /// explicit vr little endian transfer syntax
        /// </summary>
        public static readonly TransferSyntax ExplicitVrLittleEndian = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.1",
                                                                                            "Explicit Vr Little Endian",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            false,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Deflated Explicit VR Little Endian transfer syntax
        /// </summary>
        public static readonly TransferSyntax DeflatedExplicitVRLittleEndian = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.1.99",
                                                                                            "Deflated Explicit VR Little Endian",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// explicit vr big endian transfer syntax
        /// </summary>
        public static readonly TransferSyntax ExplicitVrBigEndian = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.2",
                                                                                            "Explicit Vr Big Endian",
                                                                                            TransferSyntax.ByteOrder.BigEndian,
                                                                                            false,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// RLE Lossless transfer syntax
        /// </summary>
        public static readonly TransferSyntax RleLossless = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.5",
                                                                                            "RLE Lossless",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Baseline (Process 1) - Default Transfer Syntax for Lossy JPEG 8-bit Image Compression.
        /// </summary>
        public static readonly TransferSyntax Jpeg_1 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.50",
                                                                                            "JPEG Baseline (Process 1)",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Extended (Process 2 & 4) - Default Transfer Syntax for Lossy JPEG 12-bit Image Compression (Process 4 only).
        /// </summary>
        public static readonly TransferSyntax Jpeg_2_4 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.51",
                                                                                            "JPEG Extended (Process 2 & 4)",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);
        /// <summary>
        /// Extended (Process 3 & 5) RETIRED
        /// </summary>
        public static readonly TransferSyntax Jpeg_3_5 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.52",
                                                                                            "JPEG Extended (Process 3 & 5) RETIRED",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Spectral Selection, Non-Hierarchical (Process 6 & 8) RETIRED
        /// </summary>
        public static readonly TransferSyntax Jpeg_6_8 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.53",
                                                                                            "JPEG Spectral Selection, Non-Hierarchical (Process 6 & 8) RETIRED",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Spectral Selection, Non-Hierarchical (Process 7 & 9) RETIRED
        /// </summary>
        public static readonly TransferSyntax Jpeg_7_9 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.54",
                                                                                            "JPEG Spectral Selection, Non-Hierarchical (Process 7 & 9) RETIRED",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Full Progression, Non-Hierarchical (Process 10 & 12) RETIRED
        /// </summary>
        public static readonly TransferSyntax Jpeg_10_12 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.55",
                                                                                            "JPEG Full Progression, Non-Hierarchical (Process 10 & 12) RETIRED",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Full Progression, Non-Hierarchical (Process 11 & 13) RETIRED
        /// </summary>
        public static readonly TransferSyntax Jpeg_11_13 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.56",
                                                                                            "JPEG Full Progression, Non-Hierarchical (Process 11 & 13) RETIRED",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Lossless, Non-Hierarchical, First-Order Prediction (Process 14) - Default Transfer Syntax for Lossless JPEG Image Compression.
        /// </summary>
        public static readonly TransferSyntax Jpeg_14 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.57",
                                                                                            "JPEG Lossless, Non-Hierarchical (Process 14)",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Lossless, Non-Hierarchical (Process 15) - RETIRED
        /// </summary>
        public static readonly TransferSyntax Jpeg_15 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.58",
                                                                                            "JPEG Lossless, Non-Hierarchical (Process 15) RETIRED",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Extended, Hierarchical (Process 16 & 18) RETIRED
        /// </summary>
        public static readonly TransferSyntax Jpeg_16_18 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.59",
                                                                                            "JPEG Extended, Hierarchical (Process 16 & 18) RETIRED",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Extended, Hierarchical (Process 17 & 19) RETIRED
        /// </summary>
        public static readonly TransferSyntax Jpeg_17_19 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.60",
                                                                                            "JPEG Extended, Hierarchical (Process 17 & 19) RETIRED",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Spectral Selection, Hierarchical (Process 20 & 22) RETIRED
        /// </summary>
        public static readonly TransferSyntax Jpeg_20_22 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.61",
                                                                                            "JPEG Spectral Selection, Hierarchical (Process 20 & 22) RETIRED",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Spectral Selection, Hierarchical (Process 21 & 23) RETIRED
        /// </summary>
        public static readonly TransferSyntax Jpeg_21_23 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.62",
                                                                                            "JPEG Spectral Selection, Hierarchical (Process 21 & 23) RETIRED",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Full Progression, Hierarchical (Process 24 & 26) RETIRED
        /// </summary>
        public static readonly TransferSyntax Jpeg_24_26 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.63",
                                                                                            "JPEG Full Progression, Hierarchical (Process 24 & 26) RETIRED",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Full Progression, Hierarchical (Process 25 & 27) RETIRED
        /// </summary>
        public static readonly TransferSyntax Jpeg_25_27 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.64",
                                                                                            "JPEG Full Progression, Hierarchical (Process 25 & 27) RETIRED",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Lossless, Hierarchical (Process 28) RETIRED
        /// </summary>
        public static readonly TransferSyntax Jpeg_28 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.65",
                                                                                            "JPEG Lossless, Hierarchical (Process 28) RETIRED",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Lossless, Hierarchical (Process 29) RETIRED
        /// </summary>
        public static readonly TransferSyntax Jpeg_29 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.66",
                                                                                            "JPEG Lossless, Hierarchical (Process 29) RETIRED",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// Non-hierarchical First-Order Prediction (Process 14 [Selection Value 1]).
        /// </summary>
        public static readonly TransferSyntax Jpeg_14_1 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.70",
                                                                                            "JPEG Lossless, Non-Hierarchical, First-Order Prediction (Process 14 [Selection Value 1])",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// JPEG-LS Lossless image compression
        /// </summary>
        public static readonly TransferSyntax Jpeg_Lossless = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.80",
                                                                                            "JPEG-LS Lossless Image Compression",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// JPEG-LS Lossy (Near-Lossless) Image Compression
        /// </summary>
        public static readonly TransferSyntax Jpeg_Lossy = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.81",
                                                                                            "JPEG-LS Lossy (Near-Lossless) Image Compression",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// JPEG 2000 Image Compression (Lossless Only)
        /// </summary>
        public static readonly TransferSyntax JPEG2000Lossless = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.90",
                                                                                            "JPEG 2000 Image Compression (Lossless Only)",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// JPEG 2000 Image Compression
        /// </summary>
        public static readonly TransferSyntax JPEG2000 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.91",
                                                                                            "JPEG 2000 Image Compression",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// JPEG 2000 Part 2 Multi-component Image Compression (Lossless Only)
        /// </summary>
        public static readonly TransferSyntax JPEG2000Part2MultiComponentImageCompressionLosslessOnly = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.92",
                                                                                            "JPEG 2000 Part 2 Multi-componentImage Compression (LosslessOnly)",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// JPEG 2000 Part 2 Multi-component Image Compression
        /// </summary>
        public static readonly TransferSyntax JPEG2000Part2MultiComponentImageCompression = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.93",
                                                                                            "JPEG 2000 Part 2 Multi-componentImage Compression",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// JPIP Referenced
        /// </summary>
        public static readonly TransferSyntax JPIPReferenced = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.94",
                                                                                            "JPIP Referenced",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// JPIP Referenced Deflate
        /// </summary>
        public static readonly TransferSyntax JPIPReferencedDeflate = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.95",
                                                                                            "JPIP Referenced Deflate",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// MPEG2 Main Profile @ Main Level
        /// </summary>
        public static readonly TransferSyntax MPEG2 = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.4.100",
                                                                                            "MPEG2 Main Profile @ Main Level",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);

        /// <summary>
        /// RFC 2557 MIME encapsulation
        /// </summary>
        public static readonly TransferSyntax RFC2557MIMEEncapsulation = new TransferSyntax(
                                                                                            "1.2.840.10008.1.2.6.1",
                                                                                            "RFC 2557 MIME encapsulation",
                                                                                            TransferSyntax.ByteOrder.LittleEndian,
                                                                                            true,
                                                                                            TransferSyntax.TVR.Explicit);
        #endregion

        #region " Initialize "

        /// <summary>
        /// Runs once, before the class is first used. C# runs static field initializers in textual
        /// order before this body, so sm_tsnDictionary, declared first, already exists and every
        /// TransferSyntax field is already built when the Add calls below read them. Dictionary.Add
        /// throws ArgumentException on a repeated key, so a duplicated UID here would make the type
        /// initializer fail, and every later access to WellKnownTSNs would throw
        /// TypeInitializationException. The 33 calls cover each of the 33 static TransferSyntax
        /// fields exactly once.
        /// </summary>
        static WellKnownTSNs()
        {
            // Each key is a literal that repeats the UID string passed to the matching field's
            // constructor. Nothing in the code ties the two together, so editing one without the
            // other makes Get return an object whose own UID differs from the key it was found
            // under. This entry is the only one built with TransferSyntax.TVR.Implicit.
            sm_tsnDictionary.Add("1.2.840.10008.1.2", ImplicitVrLittleEndian);
            // ExplicitVrLittleEndian is one of only three entries whose fourth constructor
            // argument is false. The other two are ImplicitVrLittleEndian and ExplicitVrBigEndian;
            // every other field passes true.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.1", ExplicitVrLittleEndian);
            // This is the only entry built with TransferSyntax.ByteOrder.BigEndian. Every other
            // field, including all the compressed syntaxes, passes LittleEndian, so among the
            // built-in entries a big-endian byte order identifies this UID alone.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.2", ExplicitVrBigEndian);
            // Registration order differs from field declaration order. The JPEG run starts here,
            // although DeflatedExplicitVRLittleEndian and RleLossless are declared earlier and are
            // added near the end. Lookups go by key, so they do not depend on that order.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.50", Jpeg_1);
            // Key for Jpeg_2_4. Like Jpeg_1 it is built as explicit VR and little endian, with
            // true as the fourth argument, a combination every JPEG entry shares.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.51", Jpeg_2_4);
            // This is the first entry whose display name ends in RETIRED. Those names are only
            // text passed to the TransferSyntax constructor. Such entries are registered, and
            // returned by Get, exactly like the others, and nothing in this class filters them
            // out.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.52", Jpeg_3_5);
            // Keys are compared with the dictionary's default string comparer, which is ordinal
            // and case-sensitive. Since these UIDs are digits and dots, only whitespace around the
            // query can cause a mismatch, and Exists and Get remove it with Trim.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.53", Jpeg_6_8);
            // The dictionary stores references, so Get("1.2.840.10008.1.2.4.54") returns the very
            // object held in WellKnownTSNs.Jpeg_7_9, and a reference comparison between the two is
            // true.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.54", Jpeg_7_9);
            // The digits in the field name Jpeg_10_12 match the process numbers in its display
            // name, not its UID, whose final component is 55.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.55", Jpeg_10_12);
            // Key for Jpeg_11_13. The UIDs from .4.50 through .4.66 are registered on these lines
            // in ascending order, with none skipped.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.56", Jpeg_11_13);
            // Key for Jpeg_14. It is separate from Jpeg_14_1 at UID .4.70: both names mention
            // process 14, but they are different objects under different keys.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.57", Jpeg_14);
            // Key for Jpeg_15. Its display name is marked RETIRED and Jpeg_14's is not; apart from
            // that, the two are constructed the same way except for their UIDs.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.58", Jpeg_15);
            // This starts the hierarchical entries. Jpeg_16_18 through Jpeg_29 all carry RETIRED
            // in their display names.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.59", Jpeg_16_18);
            // Keys must stay unique across the whole table, including any later Add calls, because
            // a second Add for the same UID throws instead of replacing the entry.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.60", Jpeg_17_19);
            // The dictionary holds one reference per key. Registering one TransferSyntax under two
            // UIDs would be accepted, but enumeration would then yield that object twice.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.61", Jpeg_20_22);
            // Key for Jpeg_21_23, which pairs with the entry above by display name. The two differ
            // only in their UID and name strings.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.62", Jpeg_21_23);
            // Key for Jpeg_24_26. As with every JPEG field, the syntax is declared explicit VR,
            // although its name says nothing about VR.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.63", Jpeg_24_26);
            // No member of this class removes or replaces an entry, and the fields are readonly,
            // so this key points at the Jpeg_25_27 object for the life of the process.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.64", Jpeg_25_27);
            // Key for Jpeg_28. Its UID ends in .65, one before Jpeg_29, which is the last of the
            // contiguous .4.50 to .4.66 block.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.65", Jpeg_28);
            // Jpeg_29 closes the contiguous run. The next registered UID jumps to .4.70.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.66", Jpeg_29);
            // Key for Jpeg_14_1 at .4.70, the first UID after the gap. A Get for .4.67 through
            // .4.69 finds nothing and throws KeyNotFoundException, unless a caller has registered
            // such a key through Add.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.70", Jpeg_14_1);
            // Key for Jpeg_Lossless. Despite its general field name, its display name identifies
            // the JPEG-LS lossless syntax, which is distinct from the Jpeg_14 and Jpeg_14_1
            // lossless entries.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.80", Jpeg_Lossless);
            // Key for Jpeg_Lossy, the near-lossless JPEG-LS entry. It pairs with Jpeg_Lossless
            // above by UID: .4.80 and .4.81.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.81", Jpeg_Lossy);
            // In the JPEG 2000 pair, the lossless-only entry comes first at .4.90, and the general
            // JPEG2000 entry follows at .4.91.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.90", JPEG2000Lossless);
            // All JPEG 2000 and JPIP entries are built with the same byte order, VR mode and
            // fourth argument as the JPEG entries, so only the UID and the display name tell them
            // apart.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.91", JPEG2000);
            // This field's display name is written without spaces in "Multi-componentImage" and
            // "LosslessOnly", so any text compared against that name must use the same spelling.
            // Lookups here go by UID and are not affected.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.92", JPEG2000Part2MultiComponentImageCompressionLosslessOnly);
            // Key for the general Part 2 entry at .4.93. It follows its lossless-only variant,
            // just as JPEG2000 follows JPEG2000Lossless.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.93", JPEG2000Part2MultiComponentImageCompression);
            // The two JPIP entries close the .4.9x range. Like all the compressed entries, they
            // pass true as the fourth argument.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.94", JPIPReferenced);
            // Although its name mentions deflate, JPIPReferencedDeflate is constructed identically
            // to JPIPReferenced apart from its UID and name.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.95", JPIPReferencedDeflate);
            // DeflatedExplicitVRLittleEndian is declared third among the fields but is registered
            // here. Its UID, .1.2.1.99, sits under the explicit little-endian UID rather than in
            // the .1.2.4 branch.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.1.99", DeflatedExplicitVRLittleEndian);
            // UIDs are matched as whole strings, so .4.100 matches only itself and never a prefix
            // such as .4.10.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.4.100", MPEG2);
            // RleLossless is declared fifth among the fields but is registered near the end. Its
            // UID .1.2.5 lies outside the .1.2.4 branch that holds the JPEG, JPIP and MPEG2
            // entries.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.5", RleLossless);
            // This is the last built-in entry. Once this body finishes, the table holds 33
            // entries, and any further keys can come only from Add.
            sm_tsnDictionary.Add("1.2.840.10008.1.2.6.1", RFC2557MIMEEncapsulation);
        }
        #endregion

        #region " Interfaces "

        /// <summary>
        /// Checks to see if the specified tsn exists in the WellKnownTSNs list
        /// </summary>
        /// <param name="tsn">Transfer Syntax to look for</param>
        /// <returns>bool</returns>
        public static bool Exists(string tsn)
        {
            // Returns true when the trimmed tsn is a registered key, including keys added at run
            // time through Add. Trim removes leading and trailing whitespace, so "
            // 1.2.840.10008.1.2.1 " is found as ExplicitVrLittleEndian. tsn must not be null:
            // calling Trim on null throws NullReferenceException before the dictionary is
            // consulted. Call this first when a UID may be unknown, because Get throws on a miss.
            return (sm_tsnDictionary.ContainsKey(tsn.Trim()));
        }


        /// <summary>
        /// Returns a known transfer syntax
        /// </summary>
        /// <param name="tsn">the transfer syntax to return</param>
        /// <returns>TransferSyntax</returns>
        public static TransferSyntax Get(string tsn)
        {
            // Returns the registered instance itself, so the result for "1.2.840.10008.1.2" is the
            // very object held in ImplicitVrLittleEndian. The indexer throws KeyNotFoundException
            // when the trimmed UID is not a key, and a null tsn throws NullReferenceException from
            // Trim, so guard unknown input with Exists. Whitespace is trimmed the same way as in
            // Exists, so the two methods agree on which strings are found.
            return (sm_tsnDictionary[tsn.Trim()]);
        }


        /// <summary>
        /// Add new TS to WellKnownTSNs class
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="tsn"></param>
        public static void Add(string uid, TransferSyntax tsn)
        {
            // Registers tsn under uid in the shared table used by Exists, Get and enumeration. uid
            // is stored exactly as given. Exists and Get trim only the query, so a uid with
            // surrounding spaces would never match; pass it already trimmed. A uid that is already
            // present, built in or added earlier, makes Dictionary.Add throw ArgumentException,
            // and a null uid throws ArgumentNullException. Nothing checks that uid equals the UID
            // inside tsn.
            sm_tsnDictionary.Add(uid, tsn);
        }
        #endregion

        #region " interface IEnumerable Members "

        /// <summary>
        /// Returns an enumerator over the known transfer syntaxes.
        /// </summary>
        /// <returns>TransferSyntax enumerator</returns>
        System.Collections.Generic.IEnumerator<TransferSyntax> IEnumerable<TransferSyntax>.GetEnumerator()
        {
            // The class keeps no per-instance data, so every instance enumerates the same static
            // dictionary: new WellKnownTSNs() in a foreach yields each registered TransferSyntax,
            // built in or added. Both GetEnumerator methods are explicit interface
            // implementations, so they are reached through foreach or an interface cast. The value
            // enumerator is a struct that implements IEnumerator<TransferSyntax>, so the cast
            // boxes it and always succeeds. Calling Add while an enumeration is running makes its
            // next MoveNext throw InvalidOperationException.
            return (System.Collections.Generic.IEnumerator<TransferSyntax>)(sm_tsnDictionary.Values.GetEnumerator());
        }

        /// <summary>
        /// Returns an IEnumerator.
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // This non-generic form serves callers that see the class only as IEnumerable. It
            // returns the same value enumerator boxed as IEnumerator, so Current yields the same
            // TransferSyntax objects, typed as object, in the same order as the generic form.
            return (IEnumerator)(sm_tsnDictionary.Values.GetEnumerator());
        }

        #endregion
    }
}
