using Meltavex.Common.DicomData.Iod;
namespace Meltavex.Common.DicomData.Iod
{
    #region using
    using System;
    #endregion //using

    /// <summary>
    ///     Coding Scheme Identification Sequence
    /// </summary>
    [Serializable]
    public sealed class CodingSchemeIdentificationSequenceIOD : SQIOD
    {
        /// <summary>
        ///     The minimal elements you're going to need to create this object
        /// </summary>
        public CodingSchemeIdentificationSequenceIOD(VrDictionary.Tags tag)
            : base(tag)
        {
        }

        /// <summary>
        ///     Creates the sequence from an existing element
        /// </summary>
        public CodingSchemeIdentificationSequenceIOD(Element e)
            : base(e)
        {
        }

        /// <summary>
        /// Seems to be a "Stable" identifier within the context of the coding scheme
        /// </summary>
        public string CodeValue
        {
            get
            {
                // Reads the Code Value element of this item; what comes back when the element is
                // absent depends on GetString.
                return GetString(VrDictionary.Tags.CodeValue);
            }
            set
            {
                // Null is refused here so SetString never receives a null value; pass an empty
                // string instead to write an empty element.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Written with VR SH, the short-string representation, so values longer than that
                // representation allows may be rejected or truncated downstream.
                SetString(VrDictionary.Tags.CodeValue, VR.SH, value);
            }
        }

        /// <summary>
        /// Short identifier or Coding Scheme/Lexicon/Ontology/Dictionary
        /// </summary>
        public string CodingSchemeDesignator
        {
            get
            {
                return GetString(VrDictionary.Tags.CodingSchemeDesignator);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // The designator is written as SH, the same representation as CodeValue.
                SetString(VrDictionary.Tags.CodingSchemeDesignator, VR.SH, value);
            }
        }

        /// <summary>
        /// Version of the Coding Scheme
        /// </summary>
        public string CodingSchemeVersion
        {
            get
            {
                return GetString(VrDictionary.Tags.CodingSchemeVersion);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Stored as SH like the designator, so the version travels as plain short text and
                // is never parsed.
                SetString(VrDictionary.Tags.CodingSchemeVersion, VR.SH, value);
            }
        }

        /// <summary>
        /// Human-Readable meaning of the code
        /// </summary>
        public string CodeMeaning
        {
            get
            {
                return GetString(VrDictionary.Tags.CodeMeaning);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // CodeMeaning uses LO, a longer string representation than the SH codes above.
                SetString(VrDictionary.Tags.CodeMeaning, VR.LO, value);
            }
        }

        /// <summary>
        /// Human-Readable Name of the Coding Scheme
        /// </summary>
        public string CodingSchemeRegistry
        {
            get
            {
                return GetString(VrDictionary.Tags.CodingSchemeRegistry);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Stored as LO text.
                SetString(VrDictionary.Tags.CodingSchemeRegistry, VR.LO, value);
            }
        }

        /// <summary>
        /// Unique Identifier corresponding to a Coding Scheme
        /// </summary>
        public Uid CodingSchemeUID
        {
            get
            {
                // Value index 0 reads only the first UID held by the element.
                return GetUid(VrDictionary.Tags.CodingSchemeUid, 0);
            }
            set
            {
                // Writes at value index 0, so only the first UID slot is set. No null check is
                // made here, unlike the string setters.
                SetUid(VrDictionary.Tags.CodingSchemeUid, value, 0);
            }
        }

        /// <summary>
        /// Identifier of an enterprise controlled Coding Scheme
        /// </summary>
        public string CodingSchemeExternalID
        {
            get
            {
                return GetString(VrDictionary.Tags.CodingSchemeExternalId);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // The external identifier is written as ST, a text representation meant for free
                // text rather than a short code.
                SetString(VrDictionary.Tags.CodingSchemeExternalId, VR.ST, value);
            }
        }

        /// <summary>
        /// Name of a Coding Scheme that is not registered in CodingSchemeRegistry (0008,0111)
        /// </summary>
        public string CodingSchemeName
        {
            get
            {
                return GetString(VrDictionary.Tags.CodingSchemeName);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Stored as ST like the external identifier.
                SetString(VrDictionary.Tags.CodingSchemeName, VR.ST, value);
            }
        }

        /// <summary>
        /// Organization and Institution responsible for Coding Scheme maintenance
        /// </summary>
        public string ResponsibleOrganization
        {
            get
            {
                return GetString(VrDictionary.Tags.ResponsibleOrganization);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Stored as ST, so it may hold a full organisation description.
                SetString(VrDictionary.Tags.ResponsibleOrganization, VR.ST, value);
            }
        }
    }
}
