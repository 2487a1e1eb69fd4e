using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// This Primary Anatomic Structure Identification Macro encodes a Primary anatomic structure of the body part.
    /// </summary>
    /// 
    public sealed class PrimaryAnatomicStructureSequenceIOD : SQIOD
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref='PrimaryAnatomicStructureSequenceIOD' />.
        /// </summary>
        ///
        public PrimaryAnatomicStructureSequenceIOD() : base(VrDictionary.Tags.PrimaryAnatomicStructureSequence)
        {
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref='PrimaryAnatomicStructureSequenceIOD' />.
        /// </summary>
        /// <param name="e">An <see cref='Element'/> which represents the Dicom item for the Primary Anatomic Structure sequence.</param>
        public PrimaryAnatomicStructureSequenceIOD(Element e) : base(e)
        {
            // By the time this check runs, base(e) has already received the element, so this null
            // test can only catch a null that the base constructor accepted.
            if (e == null)
            {
                throw new System.ArgumentNullException("e");
            }
            // This class wraps both the structure sequence and its modifier sequence, so both tags
            // are allowed and any other tag throws.
            switch (e.Tag)
            {
                case VrDictionary.Tags.PrimaryAnatomicStructureSequence:
                    break;
                case VrDictionary.Tags.PrimaryAnatomicStructureModifierSequence:
                    break;
                default:
                    throw new System.ApplicationException(String.Format("Invalid Element for Primary_Anatomic_Structure_Sequence"));
            }
        }


        /// <summary>
        /// Code Value.
        /// VR: SH
        /// VM: 1
        /// Type:  1
        /// Synonymous with Code Value (0008,0100) 
        /// </summary>
        public string CodeValue
        {
            get
            {
                return GetString(VrDictionary.Tags.CodeValue);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.CodeValue, VR.SH, value);
            }
        }


        /// <summary>
        /// Coding Scheme Designator.
        /// VR: SH
        /// VM: 1
        /// Type:  1
        /// Synonymous with Coding Scheme Designator (0008,0102)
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
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.CodingSchemeDesignator, VR.SH, value);
            }
        }


        /// <summary>
        /// Coding Scheme Version.
        /// VR: SH
        /// VM: 1
        /// Type:  1C
        /// Synonymous with Coding Scheme Version (0008,0103)
        /// Required if version is defined for the coding scheme.
        /// May be sent otherwise.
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
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.CodingSchemeVersion, VR.SH, value);
            }
        }


        /// <summary>
        /// Code Meaning.
        /// VR: LO
        /// VM: 1
        /// Type:  1
        /// Synonymous with Code Meaning (0008,0104)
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
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.CodeMeaning, VR.LO, value);
            }
        }


        /// <summary>
        /// Context Identifier.
        /// VR: CS
        /// VM: 1
        /// Type:  3C
        /// Identifier of the Context Group defined in an external coding system.
        /// Required for entries selected from a Context Group.
        /// May be present otherwise.
        /// </summary>
        public string ContextIdentifier
        {
            get
            {
                return GetString(VrDictionary.Tags.ContextIdentifier);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.ContextIdentifier, VR.CS, value);
            }
        }


        /// <summary>
        /// Mapping Resource.
        /// VR: CS
        /// VM: 1
        /// Type:  1C
        /// Identification of the standard which defines the identified context.
        /// Required if Context Group Extension Flag (0008,010B) is Yes.
        /// May be present otherwise.
        /// Refer to Table 8.1-1 in PS 3.16 for mapping resources defined in the DICOM Standard
        /// </summary>
        public string MappingResource
        {
            get
            {
                return GetString(VrDictionary.Tags.MappingResource);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.MappingResource, VR.CS, value);
            }
        }


        /// <summary>
        /// Context Group Version.
        /// VR: DT
        /// VM: 1
        /// Type:  1C
        /// Version number of the context group.
        /// Required if Context Group Extension Flag (0008,010B) is Yes.
        /// May be present otherwise.
        /// </summary>
        public DateTime ContextGroupVersion
        {
            get
            {
                return GetDateTime(VrDictionary.Tags.ContextGroupVersion);
            }
            set
            {
                SetDateTime(VrDictionary.Tags.ContextGroupVersion, value);
            }
        }


        /// <summary>
        /// Context Group Extension Flag.
        /// VR: CS
        /// VM: 1
        /// Type:  3
        /// If Yes extension on the Context Group of a closer context is allowed.
        /// </summary>
        public bool ContextGroupExtensionFlag
        {
            get
            {
                // The comparison ignores case and surrounding spaces, so " yes " counts as true
                // and anything other than YES reads as false.
                string s = GetString(VrDictionary.Tags.ContextGroupExtensionFlag).Trim().ToUpper();
                if (s == "YES")
                    return true;
                return false;
            }
            set
            {
                // The flag is stored as YES or NO in upper case, which matches what the getter
                // accepts as true.
                string v = value ? "YES" : "NO";
                // This adds a new element directly instead of going through SetString, so the
                // result of setting an existing flag depends on how Add handles a duplicate tag.
                e.Add(new Element(VrDictionary.Tags.ContextGroupExtensionFlag, VR.CS, (object)v));
            }
        }


        /// <summary>
        /// Context Group Local Version.
        /// VR: DT
        /// VM: 1
        /// Type:  1C
        /// Version number of the context group local to an include resource which defines this context group in addition to the context group it refers to.
        /// Required if Context Group Extension Flag (0008,010B) is Yes.
        /// May be present otherwise.
        /// </summary>
        public DateTime ContextGroupLocalVersion
        {
            get
            {
                return GetDateTime(VrDictionary.Tags.ContextGroupLocalVersion);
            }
            set
            {
                SetDateTime(VrDictionary.Tags.ContextGroupLocalVersion, value);
            }
        }


        /// <summary>
        /// Context Group Extension Creator UID.
        /// VR: UI
        /// VM: 1
        /// Type:  1C
        /// Identifies a defining authority of the extension to a context group.
        /// Required if Context Group Extension Flag (0008,010B) is Yes.
        /// May be present otherwise.
        /// </summary>
        public Uid ContextGroupExtensionCreatorUID
        {
            get
            {
                // Index 0 selects the first value of the UID attribute.
                return GetUid(VrDictionary.Tags.ContextGroupExtensionCreatorUid, 0);
            }
            set
            {
                SetUid(VrDictionary.Tags.ContextGroupExtensionCreatorUid, value, 0);
            }
        }


        /// <summary>
        /// Primary Anatomic Structure Modifier Sequence.
        /// Type:  3
        /// </summary>
        public PrimaryAnatomicStructureSequenceIOD PrimaryAnatomicStructureModifierSequence
        {
            get
            {
                // Reading this property creates an empty modifier sequence when one is absent.
                if (!e.Exists(VrDictionary.Tags.PrimaryAnatomicStructureModifierSequence))
                    e.Add(new Element(VrDictionary.Tags.PrimaryAnatomicStructureModifierSequence, VR.SQ));

                // The returned wrapper is the same class, and its constructor accepts the modifier
                // tag, which allows modifiers to nest.
                return new PrimaryAnatomicStructureSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.PrimaryAnatomicStructureModifierSequence));
            }
        }
    }
}
