/*
 * Presents one content item as typed accessors over the element held by the SQIOD base, either
 * made new for a given tag or wrapped from an existing element; neither constructor checks the
 * tag. Scalar values go through the base Get and Set helpers, and the string and PersonName
 * setters reject null before anything is written. Code sequences and the numeric value work
 * differently: if their tag is absent from e, an empty element is added, and then the result of
 * e.GetSequenceElement is wrapped in a new CodeSequenceMacroIOD or StringList. Reading them can
 * therefore change the item.
 */
namespace Meltavex.Common.DicomData.Iod
{
    using System;
    /// <summary>
    ///     Content Item Macro
    /// </summary>
    [Serializable]
    public sealed class ContentItemMacroIOD : SQIOD
    {
        /// <summary>
        /// The minimal elements you're going to need to create this object
        /// </summary>
        public ContentItemMacroIOD(VrDictionary.Tags tag)
            : base(tag)
        {
        }

        /// <summary>
        ///     Creates the content item from an existing element
        /// </summary>
        public ContentItemMacroIOD(Element e)
            : base(e)
        {
        }

        /// <summary>
        /// Data type of the Value Types
        /// </summary>
        public string ValueType
        {
            get
            {
                return GetString(VrDictionary.Tags.ValueTypes);
            }
            set
            {
                // Null is refused here, so SetString is reached only with a real string; an empty
                // string is not refused and is passed on as CS.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.ValueTypes, VR.CS, value);
            }
        }

        /// <summary>
        ///     The ConceptNameCodeSequence value
        /// </summary>
        public CodeSequenceMacroIOD ConceptNameCodeSequence
        {
            get
            {
                // Add-if-absent: an empty SQ element is appended to e before the lookup, so the
                // GetSequenceElement call that follows finds the tag.
                if (!e.Exists(VrDictionary.Tags.ConceptNameCodeSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ConceptNameCodeSequence, VR.SQ));
                }

                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.ConceptNameCodeSequence));
            }
        }

        /// <summary>
        ///     The DateTime value
        /// </summary>
        public DateTime DateTime
        {
            // DateTime, Date and Time each pass their own tag to their own helper pair; keeping
            // the three in agreement is left to the caller.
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
        ///     The Date value
        /// </summary>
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
        ///     The Time value
        /// </summary>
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
        ///     The PersonName value
        /// </summary>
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
                    throw new ArgumentNullException("value");
                }

                // Only the FullName string of the PersonName is kept, written with VR PN; the
                // getter reads it back through GetPersonName.
                SetString(VrDictionary.Tags.PersonName, VR.PN, value.FullName);
            }
        }

        /// <summary>
        ///     The UID value
        /// </summary>
        public Uid UID
        {
            get
            {
                // The same 0 is passed to GetUid and SetUid, so reads and writes address the same
                // value position.
                return GetUid(VrDictionary.Tags.Uid, 0);
            }
            set
            {
                SetUid(VrDictionary.Tags.Uid, value, 0);
            }
        }

        /// <summary>
        ///     The TextValue value
        /// </summary>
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
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.TextValue, VR.UT, value);
            }
        }

        /// <summary>
        ///     The ConceptCodeSequence value;
        /// </summary>
        public CodeSequenceMacroIOD ConceptCodeSequence
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.ConceptCodeSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ConceptCodeSequence, VR.SQ));
                }

                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.ConceptCodeSequence));
            }
        }

        /// <summary>
        ///     The NumericValue value;
        /// </summary>
        public StringList NumericValue
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.NumericValue))
                {
                    // When absent, the numeric value is created as a DS element and then wrapped
                    // as a StringList, so its values are handled as strings through this property.
                    e.Add(new Element(VrDictionary.Tags.NumericValue, VR.DS));
                }

                return new StringList(e.GetSequenceElement(VrDictionary.Tags.NumericValue));
            }
        }


        /// <summary>
        ///     The MeasurementUnitsCodeSequence value;
        /// </summary>
        public CodeSequenceMacroIOD MeasurementUnitsCodeSequence
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.MeasurementUnitsCodeSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.MeasurementUnitsCodeSequence, VR.SQ));
                }

                // Each read wraps the element in a new CodeSequenceMacroIOD; as with the concept
                // sequences, the empty SQ added on first read stays in e.
                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MeasurementUnitsCodeSequence));
            }
        }

    }
}
