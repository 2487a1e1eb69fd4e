using Meltavex.Common.DicomData.Iod;
namespace Meltavex.Common.DicomData.Iod
{
    #region using
    using System;
    #endregion //using

    /// <summary>
    ///     Compensator Sequence
    /// </summary>
    [Serializable]
    public sealed class CompensatorSequenceIOD : SQIOD
    {
        /// <summary>
        /// The minimal elements you're going to need to create this object
        /// </summary>
        public CompensatorSequenceIOD()
            : base(VrDictionary.Tags.CompensatorSequence)
        {
        }

        /// <summary>
        ///     Creates the sequence from an existing Compensator Sequence element
        /// </summary>
        public CompensatorSequenceIOD(Element e)
            : base(e)
        {
            // This check runs after the base constructor has already received e, so it only
            // decides which exception the caller sees for a null argument.
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Rejects any element carrying another tag, so this wrapper is only ever bound to a
            // Compensator Sequence.
            if (e.Tag != VrDictionary.Tags.CompensatorSequence)
            {
                throw new ApplicationException("Invalid Element for Compensator_Sequence");
            }
        }

        /// <summary>
        /// A number identifying the compensator.  
        /// May be unique or duplicate.
        /// </summary>
        public string CompensatorNumber
        {
            get
            {
                return GetString(VrDictionary.Tags.CompensatorNumber);
            }
 
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Stored as IS, an integer string, even though the property is a string; callers
                // must supply digits.
                this.SetString(VrDictionary.Tags.CompensatorNumber, VR.IS, value);
            }
        }

        /// <summary>
        /// Type of the compensator.
        /// </summary>
        public string CompensatorType
        {
            get
            {
                return GetString(VrDictionary.Tags.CompensatorType);
            }
 
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Written as CS, a code string.
                this.SetString(VrDictionary.Tags.CompensatorType, VR.CS, value);
            }
        }

        /// <summary>
        /// A user-defined identification of the compensator material.
        /// </summary>
        public string MaterialId
        {
            get
            {
                return GetString(VrDictionary.Tags.MaterialId);
            }
 
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                this.SetString(VrDictionary.Tags.MaterialId, VR.SH, value);
            }
        }

        /// <summary>
        /// A user defined compensator identification
        /// </summary>
        public string CompensatorId
        {
            get
            {
                return GetString(VrDictionary.Tags.CompensatorId);
            }
 
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                this.SetString(VrDictionary.Tags.CompensatorId, VR.SH, value);
            }
        }

        /// <summary>
        /// An identifier of an Accessory holding a compensator created for the corresponding field. The identifier has no significance until the trays are 
        /// scanned or entered into a treatment device.
        /// </summary>
        public string AccessoryCode
        {
            get
            {
                return GetString(VrDictionary.Tags.AccessoryCode);
            }
 
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Written as LO text.
                this.SetString(VrDictionary.Tags.AccessoryCode, VR.LO, value);
            }
        }

        /// <summary>
        /// Distance from the radiation Source to the Compensator tray or block in mm
        /// </summary>
        public decimal SourceToCompensatorTrayDistance
        {
            get
            {
                // Read as a decimal in millimetres; the result for a missing element depends on
                // GetDecimal.
                return GetDecimal(VrDictionary.Tags.SourceToCompensatorTrayDistance);
            }
 
            set
            {
                // SetDecimal picks the representation itself, so no VR is passed here.
                SetDecimal(VrDictionary.Tags.SourceToCompensatorTrayDistance, value);
            }
        }

        /// <summary>
        /// Compensator Divergence may have the values DIVERGENT or CONVERGENT.
        /// </summary>
        public string CompensatorDivergence
        {
            get
            {
                return GetString(VrDictionary.Tags.CompensatorDivergence);
            }
 
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Written as CS; the summary lists DIVERGENT and CONVERGENT, but no check is made
                // here.
                this.SetString(VrDictionary.Tags.CompensatorDivergence, VR.CS, value);
            }
        }

        /// <summary>
        /// The mounting position of the compensator
        /// </summary>
        public string CompensatorMountingPosition
        {
            get
            {
                return GetString(VrDictionary.Tags.CompensatorMountingPosition);
            }
 
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Written as DS, a decimal string, although the mounting position is described as
                // a position name.
                this.SetString(VrDictionary.Tags.CompensatorMountingPosition, VR.DS, value);
            }
        }

        /// <summary>
        /// The number of rows of elements defined by the compensator data.
        /// </summary>
        public string CompensatorRows
        {
            get
            {
                return GetString(VrDictionary.Tags.CompensatorRows);
            }
 
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Stored as IS; the count is kept as text, so it is never checked against the
                // sizes of the data arrays.
                this.SetString(VrDictionary.Tags.CompensatorRows, VR.IS, value);
            }
        }

        /// <summary>
        /// The number of columns of elements defined by the compensator data.
        /// </summary>
        public string CompensatorColumns
        {
            get
            {
                return GetString(VrDictionary.Tags.CompensatorColumns);
            }
 
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Written as IS like CompensatorRows. Rows times columns gives the element count
                // of the transmission and thickness data, e.g. 3 rows by 4 columns means 12
                // values.
                this.SetString(VrDictionary.Tags.CompensatorColumns, VR.IS, value);
            }
        }

        /// <summary>
        /// The spacing between elements that describe the compensator.  The first value is the spacing between rows, 
        /// the second value is the spacing between columns.  Spacing is specified in mm
        /// </summary>
        public string CompensatorPixelSpacing
        {
            get
            {
                return GetString(VrDictionary.Tags.CompensatorPixelSpacing);
            }
 
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Both spacings travel in one DS string as multiple values, e.g. "2.5\2.5" for 2.5
                // mm rows and 2.5 mm columns.
                this.SetString(VrDictionary.Tags.CompensatorPixelSpacing, VR.DS, value);
            }
        }

        /// <summary>
        /// The position of the center of the first element of the compensator, in mm
        /// </summary>
        public string CompensatorPosition
        {
            get
            {
                return GetString(VrDictionary.Tags.CompensatorPosition);
            }
 
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // The position is also a multi-valued DS string holding the first element's centre
                // in mm.
                this.SetString(VrDictionary.Tags.CompensatorPosition, VR.DS, value);
            }
        }

        /// <summary>
        /// The transmission values of the compensator elements, of the type DS.
        /// </summary>
        public string CompensatorTransmissionData
        {
            get
            {
                return GetString(VrDictionary.Tags.CompensatorTransmissionData);
            }
 
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // All transmission values are passed as one DS string, so their count is not
                // checked against rows times columns here.
                this.SetString(VrDictionary.Tags.CompensatorTransmissionData, VR.DS, value);
            }
        }

        /// <summary>
        /// The thickness of the compensator for each compensator element, of the type DS
        /// </summary>
        public string CompensatorThicknessData
        {
            get
            {
                return GetString(VrDictionary.Tags.CompensatorThicknessData);
            }
 
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Thickness values are stored as one DS string, in the same layout as the
                // transmission data.
                this.SetString(VrDictionary.Tags.CompensatorThicknessData, VR.DS, value);
            }
        }

        /// <summary>
        /// Distance from the Source to the Compensator datum along the central axis in mm
        /// </summary>
        public string SourceToCompensatorDistance
        {
            get
            {
                return GetString(VrDictionary.Tags.SourceToCompensatorDistance);
            }
 
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Kept as a DS string, unlike SourceToCompensatorTrayDistance, which is handled as
                // a decimal.
                this.SetString(VrDictionary.Tags.SourceToCompensatorDistance, VR.DS, value);
            }
        }
    }
}
