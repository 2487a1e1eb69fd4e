namespace Meltavex.Common.DicomData.Iod { 
    using System;

    /// <summary>
    /// <para>PS3.3 2007 - Section C.17.4</para>
    /// <para>Anatomic_Region_Sequence</para>
    /// </summary>
    /// <remarks>
    /// This Sequence provides an optional means for referring to the anatomic location of an entire object.
    /// </remarks>
    public sealed class AnatomicRegionSequenceIOD
        : SQIOD {

        /// <summary>
        /// Instantiate a new Anatomic_Region_Sequence
        /// </summary>
        public AnatomicRegionSequenceIOD()
            : base(VrDictionary.Tags.AnatomicRegionSequence) {
            // no-op
        }

        /// <summary>
        /// Wrap an existing Anatomic Sequence element
        /// </summary>
        public AnatomicRegionSequenceIOD(Element e)
            : base(e) {
            if (e == null) {
                throw new ArgumentNullException("e");
            }

            // Two tags are accepted because the same wrapper serves for the Anatomic Region
            // Modifier Sequence returned by AnatomicRegionModifierSequence below; rejecting that
            // tag would make the modifier property throw.
            if ((e.Tag != VrDictionary.Tags.AnatomicRegionSequence) && (e.Tag != VrDictionary.Tags.AnatomicRegionModifierSequence)) {
                throw new ApplicationException("Invalid Element for Anatomic_Region_Sequence");
            }
        }

        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.4.1</para>
        /// <para>(0008,0100) Unique identifier for the Value Item, independent of Value and Scheme Designator</para>
        /// </summary>
        public string CodeValue {
            get {
                return GetString(VrDictionary.Tags.CodeValue);
            }
            set
            {
                // Null values throw; each code attribute is stored with the VR given in its
                // SetString call.
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.CodeValue, VR.SH, value);
            }
        }

        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.4.2</para>
        /// <para>(0008,0102) Identification of the coding scheme that assigns and guarantees meaning to Code Value</para>
        /// </summary>
        public string CodingSchemeDesignator {
            get {
                return GetString(VrDictionary.Tags.CodingSchemeDesignator);
            }
            set
            {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.CodingSchemeDesignator, VR.SH, value);
            }
        }

        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.4.3</para>
        /// <para>(0008,0103) Version of the coding scheme if Coding Scheme Designator are not sufficient</para>
        /// </summary>
        public string CodingSchemeVersion {
            get {
                return GetString(VrDictionary.Tags.CodingSchemeVersion);
            }
            set
            {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.CodingSchemeVersion, VR.SH, value);
            }
        }

        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.4.4</para>
        /// <para>(0008,0104) Meaning of the Code Value, Primary definition</para>
        /// </summary>
        public string CodeMeaning {
            get {
                return GetString(VrDictionary.Tags.CodeMeaning);
            }
            set
            {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.CodeMeaning, VR.LO, value);
            }
        }

        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.4.5</para>
        /// <para>(0008, 010F) A DICOM Controlled Terminology coding scheme used to encode a context</para>
        /// </summary>
        public string ContextIdentifier {
            get {
                return GetString(VrDictionary.Tags.ContextIdentifier);
            }
            set
            {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.ContextIdentifier, VR.CS, value);
            }
        }

        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.4.6</para>
        /// <para>(0008,0105) Identifies the resource in which coded representations of this context are defined</para>
        /// </summary>
        public string MappingResource {
            get {
                return GetString(VrDictionary.Tags.MappingResource);
            }
            set
            {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.MappingResource, VR.CS, value);
            }
        }

        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.4.7</para>
        /// <para>(0008,0112) Date and time of the normative version of the Context Group</para>
        /// </summary>
        public DateTime ContextGroupVersion {
            get {
                return GetDateTime(VrDictionary.Tags.ContextGroupVersion);
            }
            set {
                SetDateTime(VrDictionary.Tags.ContextGroupVersion, value);
            }

        }

        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.4.8</para>
        /// <para>Identifies whether the context has been extended locally prior to coding the resource</para>
        /// </summary>
        public bool ContextGroupExtensionFlag {
            get {
                // Only "YES" gives true; the value is trimmed and upper-cased first, so " yes " is
                // true, while any other text such as "Y" or "NO" gives false.
                if (GetString(VrDictionary.Tags.ContextGroupExtensionFlag).Trim().ToUpper() == "YES") {
                    return true;
                } else {
                    return false;
                }
            }
            set {
                // true is written as "YES" and false as "NO", the two forms the getter reads back.
                string s = value ? "YES" : "NO";
                // The flag is written with Add on the element rather than through SetString as the
                // other setters do.
                e.Add(new Element(VrDictionary.Tags.ContextGroupExtensionFlag, VR.CS, s));
            }
        }
        
        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.4.9</para>
        /// <para>(0008,0115) Date and time of the local version of the Context Group</para>
        /// </summary>
        public DateTime ContextGroupLocalVersion {
            get {
                return GetDateTime(VrDictionary.Tags.ContextGroupLocalVersion);
            }
            set {
                SetDateTime(VrDictionary.Tags.ContextGroupLocalVersion, value);
            }

        }

        /// <summary>
        /// <para>PS3.3 2007 - Section C.17.4.10</para>
        /// <para>(0008,0116) Identification of the group that generates Context Groups based on keys obtained from external normative resources</para>
        /// </summary>
        public Uid ContextGroupExtensionCreatorUID {
            get {
                // Index 0 reads and writes the first value of the UID attribute.
                return GetUid(VrDictionary.Tags.ContextGroupExtensionCreatorUid, 0);
            }
            set {
                SetUid(VrDictionary.Tags.ContextGroupExtensionCreatorUid, value, 0);
            }
        }

        /// <summary>
        /// <para>(0008,6032) Additional qualifying modifiers of the anatomic region</para>
        /// </summary>
        public AnatomicRegionSequenceIOD AnatomicRegionModifierSequence {
            get {
                // The modifier sequence is created on first read and wrapped in this same class,
                // which is why the constructor accepts the modifier tag.
                if (!e.Exists(VrDictionary.Tags.AnatomicRegionModifierSequence)) {
                    e.Add(new Element(VrDictionary.Tags.AnatomicRegionModifierSequence, VR.SQ));
                }
                return new AnatomicRegionSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.AnatomicRegionModifierSequence));
            }
        }
    }
}
