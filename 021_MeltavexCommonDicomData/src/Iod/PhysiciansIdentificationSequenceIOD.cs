using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Requesting/Referring Physician Identification Sequence.
    /// </summary>
    public sealed class PhysiciansIdentificationSequenceIOD : SQIOD
    {
        #region Constructors
        /// <summary>
        /// Construct Requesting/Referring Physician Identification Sequence
        /// </summary>
        public PhysiciansIdentificationSequenceIOD()
            : base(VrDictionary.Tags.RequestingPhysicianIdentificationSequence)
        {
        }

        /// <summary>
        /// Construct a Requesting/Referring Physician Identification Sequence for an existing Element
        /// </summary>
        /// <param name="e">Element which holds Requesting/Referring Physician Identification Sequence</param>
        public PhysiciansIdentificationSequenceIOD(Element e)
            : base(e)
        {
            // Only the Requesting sequence tag is accepted, even though the summary also names
            // Referring. Any other element throws ApplicationException.
            if (e == null)
                throw new ArgumentNullException("e");
            if (e.Tag != VrDictionary.Tags.RequestingPhysicianIdentificationSequence)
                throw new ApplicationException("Invalid parent sequence element for Requesting_Physician_Identification_Sequence");
        }
        #endregion // Constructors

        #region Properties
        /// <summary>
        /// Coded sequence of number, then transducer free text of the physician.  Only zero or one item shall be included in this sequence.
        /// </summary>
        /// <value>CodeSequenceMacroIOD</value>
        public CodeSequenceMacroIOD PersonIdentificationCodeSequence
        {
            get
            {
                // The first read adds an empty SQ element to the wrapped item, so reading alone
                // changes the data set.
                if (!e.Exists(VrDictionary.Tags.PersonIdentificationCodeSequence))
                    e.Add(new Element(VrDictionary.Tags.PersonIdentificationCodeSequence, VR.SQ));
                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.PersonIdentificationCodeSequence));
            }
        }
        /// <summary>
        /// Mailing address of the physician.  Multiple valeus encouraged in Person name (0040,A123) using DICOM Person Name representation (see PS 3.5).
        /// </summary>
        /// <value>string</value>
        public string PersonsAddress
        {
            get
            {
                return GetString(VrDictionary.Tags.PersonsAddress);
            }
            set
            {
                // ST allows longer free text than the LO used for the institution name, so
                // multi-line addresses fit.
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.PersonsAddress, VR.ST, value);
            }
        }
        /// <summary>
        /// Telephone number of the physician.  Multiple values encouraged in Phone Number (0000,1081) as defined by VR LO, refer to PS 3.5.
        /// </summary>
        /// <value>IntegerList</value>
        public IntegerList PersonsTelephoneNumbers
        {
            get
            {
                // Created with VR IS and read back as integers. Each stored number must therefore
                // parse as an integer string.
                if (!e.Exists(VrDictionary.Tags.PersonsTelephoneNumbers))
                    e.Add(new Element(VrDictionary.Tags.PersonsTelephoneNumbers, VR.IS));
                return new IntegerList(e.GetSequenceElement(VrDictionary.Tags.PersonsTelephoneNumbers));
            }
        }
        /// <summary>
        /// Name of the institution to which the physician is affiliated for the Requested Procedure described in this Sequence.
        /// </summary>
        /// <value>string</value>
        public string InstitutionName
        {
            get
            {
                return GetString(VrDictionary.Tags.InstitutionName);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // LO, so the institution name is a single line of free text.
                SetString(VrDictionary.Tags.InstitutionName, VR.LO, value);
            }
        }
        /// <summary>
        /// Address of the institution to which the physician is affiliated for the Requested Procedure described in this Sequence.
        /// </summary>
        /// <value>string</value>
        public string InstitutionAddress
        {
            get
            {
                return GetString(VrDictionary.Tags.InstitutionAddress);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.InstitutionAddress, VR.ST, value);
            }
        }
        /// <summary>
        /// Coded value describing the type of institution to which the physician is affiliated for the Requested Procedure described in this Sequence.
        /// Only zero or one item shall be included in this sequence.
        /// </summary>
        /// <value>CodeSequenceMacroIOD</value>
        public CodeSequenceMacroIOD InstitutionCodeSequence
        {
            get
            {
                // Added as an empty SQ on first read. The sequence is meant to hold zero or one
                // coded item.
                if (!e.Exists(VrDictionary.Tags.InstitutionCodeSequence))
                    e.Add(new Element(VrDictionary.Tags.InstitutionCodeSequence, VR.SQ));
                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.InstitutionCodeSequence));
            }
        }
        #endregion // Properties
    }
}
