using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Summary description for ProtocolContextSequenceIOD.
    /// </summary>
    public sealed class ProtocolContextSequenceIOD : SQIOD
    {

        /// <summary>
        ///  Initializes a new instance of the <see cref='ProtocolContextSequenceIOD' />.
        /// </summary>
        ///
        public ProtocolContextSequenceIOD()
            : base(VrDictionary.Tags.ProtocolContextSequence)
        {
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref='ProtocolContextSequenceIOD' />.
        /// </summary>
        /// <param name="e">An <see cref='Element'/> which represents the Dicom item for the Protocol Context sequence.</param>
        /// 
        public ProtocolContextSequenceIOD(Element e)
            : base(e)
        {
            // This null test follows base(e), so the base constructor has already seen the
            // argument.
            if (e == null)
            {
                throw new System.ArgumentNullException("e");
            }
            // Only the Protocol Context Sequence tag is accepted; any other element throws
            // ApplicationException.
            switch (e.Tag)
            {
                case VrDictionary.Tags.ProtocolContextSequence:
                    break;
                default:
                    throw new System.ApplicationException(String.Format("Invalid Element for Protocol_Context_Sequence"));
            }
        }


        #region Data Members

        /// <summary>
        /// Value Type.
        /// VR: CS
        /// VM: 1
        /// Type:  1
        /// Value type of the content item.
        /// </summary>
        ///
        public string ValueType
        {
            get
            {
                // The tag constant name is plural (ValueTypes), but it backs the single Value Type
                // attribute.
                return GetString(VrDictionary.Tags.ValueTypes);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.ValueTypes, VR.CS, value);
            }
        }



        /// <summary>
        /// Concept Name Code Sequence.
        /// Type:  2
        /// Coded meaning of the Content Item.
        /// </summary>
        ///
        public CodeSequenceMacroIOD ConceptNameCodeSequence
        {
            get
            {
                // Reading this property inserts an empty sequence when it is missing, which Type 2
                // allows.
                if (!e.Exists(VrDictionary.Tags.ConceptNameCodeSequence))
                    e.Add(new Element(VrDictionary.Tags.ConceptNameCodeSequence, VR.SQ));

                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.ConceptNameCodeSequence));
            }
        }

        /// <summary>
        /// Date Time.
        /// VR: Dt
        /// VM: 1
        /// Type:  2C
        /// Value of DATETIME Content Item.
        /// Required if Value Type (0040,A040) is DATETIME.  
        /// </summary>
        ///
        public DateTime DateTime
        {
            get
            {
                return GetDateTime(VrDictionary.Tags.DateTime);
            }
            set
            {
                SetDateTime(VrDictionary.Tags.DateTime, value);
            }
        }



        /// <summary>
        /// Date.
        /// VR: DA
        /// VM: 1
        /// Type:  2C
        /// Value of DATE Content Item.
        /// Required if Value Type (0040,A040) is DATE.  
        /// </summary>
        ///
        public DateTime Date
        {
            get
            {
                return GetDate(VrDictionary.Tags.Date);
            }
            set
            {
                SetDate(VrDictionary.Tags.Date, value);
            }
        }



        /// <summary>
        /// Time.
        /// VR: TM
        /// VM: 1
        /// Type:  2C
        /// Value of TIME Content Item.
        /// Required if Value Type (0040,A040) is TIME.  
        /// </summary>
        ///
        public DateTime Time
        {
            get
            {
                return GetTime(VrDictionary.Tags.Time);
            }
            set
            {
                SetTime(VrDictionary.Tags.Time, value);
            }
        }


        /// <summary>
        /// Person Name.
        /// VR: PN
        /// VM: 1
        /// Type:  2C
        /// Value of PNAME Content Item.
        /// Required if Value Type (0040,A040) is PNAME.  
        /// </summary>
        ///
        public PersonName PersonName
        {
            get
            {
                return GetPersonName(VrDictionary.Tags.PersonName);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.PersonName, VR.PN, value.FullName);
            }
        }


        /// <summary>
        /// UID.
        /// VR: UI
        /// VM: 1
        /// Type:  2C
        /// Value of UIDREF Content Item.
        /// Required if Value Type (0040,A040) is UIDREF.  
        /// </summary>
        ///
        public Uid UID
        {
            get
            {
                return GetUid(VrDictionary.Tags.Uid, 0);
            }
            set
            {
                SetUid(VrDictionary.Tags.Uid, value, 0);
            }
        }


        /// <summary>
        /// Text Data.
        /// VR: UT
        /// VM: 1
        /// Type:  2C
        /// Value of TEXT Content Item.
        /// Required if Value Type (0040,A040) is TEXT.  
        /// </summary>
        ///
        public string TextValue
        {
            get
            {
                return GetString(VrDictionary.Tags.TextValue);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.TextValue, VR.UT, value);
            }
        }


        /// <summary>
        /// Concept  Code Sequence.
        /// Type:  2C
        /// Value of CODE Content Item.
        /// Required if Value Type (0040,A040) is CODE.  
        /// </summary>
        ///
        public CodeSequenceMacroIOD ConceptCodeSequence
        {
            get
            {
                // Each sequence getter creates its element on first read, so which optional items
                // end up present depends on which properties were read.
                if (!e.Exists(VrDictionary.Tags.ConceptCodeSequence))
                    e.Add(new Element(VrDictionary.Tags.ConceptCodeSequence, VR.SQ));

                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.ConceptCodeSequence));
            }
        }


        /// <summary>
        /// Numeric Value.
        /// VR: DS
        /// VM: 1-n
        /// Type:  2C
        /// Value of NUMERIC Content Item.
        /// Required if Value Type (0040,A040) is NUMERIC.  
        /// </summary>
        ///
        public StringList NumericValue
        {
            get
            {
                // Numeric Value is multi-valued DS, so it is exposed as a list of strings and not
                // parsed into numbers.
                if (!e.Exists(VrDictionary.Tags.NumericValue))
                    e.Add(new Element(VrDictionary.Tags.NumericValue, VR.DS));

                return new StringList(e.GetSequenceElement(VrDictionary.Tags.NumericValue));
            }
        }


        /// <summary>
        /// Measurement Units Code Sequence.
        ///Type:  2C 
        /// Value of NUMERIC Content Item.
        /// Required if Value Type (0040,A040) is NUMERIC.  
        /// </summary>
        ///
        public CodeSequenceMacroIOD MeasurementUnitsCodeSequence
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.MeasurementUnitsCodeSequence))
                    e.Add(new Element(VrDictionary.Tags.MeasurementUnitsCodeSequence, VR.SQ));

                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MeasurementUnitsCodeSequence));
            }
        }


        /// <summary>
        /// Content Item Modifier Sequence.
        /// Type: 3
        /// </summary>
        ///
        public ContentItemMacroIOD ContentItemModifierSequence
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.ContentItemModifierSequence))
                    e.Add(new Element(VrDictionary.Tags.ContentItemModifierSequence, VR.SQ));

                return new ContentItemMacroIOD(e.GetSequenceElement(VrDictionary.Tags.ContentItemModifierSequence));
            }
        }

        #endregion
    }
}
