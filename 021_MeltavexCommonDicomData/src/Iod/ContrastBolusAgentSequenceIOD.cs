using Meltavex.Common.DicomData.Iod;
namespace Meltavex.Common.DicomData.Iod
{
    #region using
    using System;
    #endregion //using

    /// <summary>
    ///     Contrast Bolus Agent Sequence
    /// </summary>
    [Serializable]
    public sealed class ContrastBolusAgentSequenceIOD : SQIOD
    {
        /// <summary>
        /// The minimal elements you're going to need to create this object
        /// </summary>
        public ContrastBolusAgentSequenceIOD()
            : base(VrDictionary.Tags.ContrastBolusAgentSequence)
        {
        }

        /// <summary>
        /// Creates the sequence from an existing Contrast Bolus Agent Sequence element
        /// </summary>
        public ContrastBolusAgentSequenceIOD(Element e)
            : base(e)
        {
            // The base constructor has already run before this null test.
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Only the Contrast Bolus Agent Sequence tag is accepted.
            if (e.Tag != VrDictionary.Tags.ContrastBolusAgentSequence)
            {
                throw new ApplicationException("Invalid Element for Contrast_Bolus_Agent_Sequence");
            }
        }

        /// <summary>
        /// The agent used to opacify arteries, veins, etc.
        /// </summary>
        public CodeSequenceMacroIOD CodeSequenceMacro
        {
            get
            {
                // Uses this sequence's own tag for the nested code sequence, creating it empty on
                // first read.
                if (!e.Exists(VrDictionary.Tags.ContrastBolusAgentSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ContrastBolusAgentSequence, VR.SQ));
                }

                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.ContrastBolusAgentSequence));
            }
        }

        /// <summary>
        /// Numbered item so that more than one usage is possible for each image
        /// </summary>
        public int ContrastBolusAgentNumber
        {
            get
            {
                // Stored as an unsigned short, so the int value must fit in 0 to 65535.
                return GetUShort(VrDictionary.Tags.ContrastBolusAgentNumber);
            }
            set
            {
                SetUShort(VrDictionary.Tags.ContrastBolusAgentNumber, value);
            }
        }

        /// <summary>
        /// The route taken
        /// </summary>
        public ContrastBolusAdministrationRouteSequenceIOD ContrastBolusAdministrationRouteSequence
        {
            get
            {
                // Created empty on first read; the route constructor accepts it because the tag
                // matches.
                if (!e.Exists(VrDictionary.Tags.ContrastBolusAdministrationRouteSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ContrastBolusAdministrationRouteSequence, VR.SQ));
                }

                return new ContrastBolusAdministrationRouteSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ContrastBolusAdministrationRouteSequence));
            }
        }

        /// <summary>
        /// The components of the contrast agent
        /// </summary>
        public CodeSequenceMacroIOD ContrastBolusIngredientCodeSequence
        {
            get
            {
                // Created empty on first read.
                if (!e.Exists(VrDictionary.Tags.ContrastBolusIngredientCodeSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ContrastBolusIngredientCodeSequence, VR.SQ));
                }

                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.ContrastBolusIngredientCodeSequence));
            }
        }

        /// <summary>
        /// The amount of contrast delivered in milliliters
        /// </summary>
        public decimal ContrastBolusVolume
        {
            get
            {
                // Volume in ml, read as a decimal.
                return GetDecimal(VrDictionary.Tags.ContrastBolusVolume);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.ContrastBolusVolume, value);
            }
        }

        /// <summary>
        /// The concentration of the contrast agent in milligrams per milliliter
        /// </summary>
        public decimal ContrastBolusIngredientConcentration
        {
            get
            {
                // Concentration in mg/ml.
                return GetDecimal(VrDictionary.Tags.ContrastBolusIngredientConcentration);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.ContrastBolusIngredientConcentration, value);
            }
        }

        /// <summary>
        /// True (YES) if the contrast agent opacifies arteries, veins, etc.
        /// False (NO) if the contrast agent is used to highlight, rather than
        /// opacify, and artery, vein, organ, etc.
        /// </summary>
        public bool ContrastBolusIngredientOpaque
        {
            get
            {
                // Only "YES", after trimming and uppercasing, counts as true; "NO", an empty value
                // or any other text gives false.
                if (this.GetString(VrDictionary.Tags.ContrastBolusIngredientOpaque).Trim().ToUpper() == "YES")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            set
            {
                // Always writes the full words YES or NO, which the getter reads back.
                string valString = value ? "YES" : "NO";
                // Writes through e.Add rather than SetString, the only setter here that does so.
                this.e.Add(new Element(VrDictionary.Tags.ContrastBolusIngredientOpaque, VR.CS, valString));
            }
        }
    }
}
