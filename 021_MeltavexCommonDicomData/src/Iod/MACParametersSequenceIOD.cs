using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// This encapsulates the MAC Parameters Sequence (0400,0550).
    /// Note that in DICOM Standard 2003, Part 5, Section 6.6,
    /// the sequence was marked with a type 3 usage, but in Part 13,
    /// Annex A.1, the sequence category was changed to a type 1.
    /// So this implementation assumes the sequence must be present.
    /// </summary>
    public sealed class MACParametersSequenceIOD : SQIOD
    {
        /// <summary>
        /// The parameterless constructor creates a new sequence under the MAC Parameters Sequence
        /// tag.
        /// </summary>
        public MACParametersSequenceIOD()
            : base(VrDictionary.Tags.MacParametersSequenceRetired)
        {
        }

        public MACParametersSequenceIOD(Element e) : base(e)
        {
            if (e == null) throw new ArgumentNullException("e");
            // Any element with a different tag is rejected, so the wrapper can never act on an
            // unrelated sequence.
            if (e.Tag != VrDictionary.Tags.MacParametersSequenceRetired)
            {
                throw new ApplicationException("Invalid Element for MAC_Parameters_Sequence");
            }
        }

        public int MACIDNumber
        {
            get { return GetUShort(VrDictionary.Tags.MacIdNumber); }
            set { SetUShort(VrDictionary.Tags.MacIdNumber, value); }
        }

        public TransferSyntax MACCalculationTransferSyntaxUID
        {
            // Returns null when the stored UID is not one of the well-known transfer syntaxes.
            get
            {
                string s = GetString(VrDictionary.Tags.MacCalculationTransferSyntaxUid);
                if (WellKnownTSNs.Exists(s))
                {
                    return WellKnownTSNs.Get(s);
                }
                return null;
            }
            set { SetString(VrDictionary.Tags.MacCalculationTransferSyntaxUid, VR.UI, value.ToString()); }
        }

        public string MACAlgorithm
        {
            get { return GetString(VrDictionary.Tags.MacAlgorithm); }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.MacAlgorithm, VR.CS, value);
            }
        }

        /// <summary>
        /// Reading this property adds an empty AT element when it is missing, so merely reading it
        /// changes the item.
        /// </summary>
        public TagList DataElementsSigned
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.DataElementsSigned))
                {
                    e.Add(new Element(VrDictionary.Tags.DataElementsSigned, VR.AT));
                }
                return new TagList(e.GetSequenceElement(VrDictionary.Tags.DataElementsSigned));
            }
        }
    }
}
