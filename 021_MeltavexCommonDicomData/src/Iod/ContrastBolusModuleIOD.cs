/*
 * Exposes a contrast bolus module as typed properties over an ElementList, either supplied to the
 * constructor or left to the IODLegacy base. Strings, decimals and times are read and written
 * through base helpers keyed by tag, and each string setter throws ArgumentNullException on null
 * before any write. Sequence and multi-valued properties have no setters. When read, they append
 * an empty element of a fixed VR if their tag is missing. They then return a new
 * CodeSequenceMacroIOD, ContrastBolusAdministrationRouteSequenceIOD, AdditionalDrugSequenceIOD or
 * DecimalList around the element from elist.Get. The properties share only elist, so they can be
 * used in any order.
 */
using Meltavex.Common.DicomData.Iod;
namespace Meltavex.Common.DicomData.Iod
{
    #region Using System

    using System;

    #endregion

    /// <summary>
    ///     Class to handle DICOM Contrast Bolus Module Macro, Part 3 Section C.7.6.4
    /// </summary>
    [Serializable]
    public sealed class ContrastBolusModuleIOD : IODLegacy
    {
        /// <summary>
        ///     Empty constructor for ContrastBolusModuleIOD
        /// </summary>
        public ContrastBolusModuleIOD()
        {}

        /// <summary>
        ///     Constructor for ContrastBolusModuleIOD a given ElementList
        /// </summary>
        /// <param name="el">The ElementList to create it from</param>
        public ContrastBolusModuleIOD(ElementList el)
            : base(el)
        {}

        /// <summary>
        ///     The ContrastBolusAgent value
        /// </summary>
        public string ContrastBolusAgent
        {
            get
            {
                return GetString(VrDictionary.Tags.ContrastBolusAgent);
            }
            set
            {
                // Null is rejected before SetString, so a failed assignment leaves any stored
                // agent text as it was.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.ContrastBolusAgent, VR.LO, value);
            }
        }

        /// <summary>
        ///     The ContrastBolusAgentSequence value
        /// </summary>
        public CodeSequenceMacroIOD ContrastBolusAgentSequence
        {
            get
            {
                // Add-if-absent: the first read creates an empty SQ under this tag, so even
                // inspecting the sequence changes elist.
                if (!elist.Exists(VrDictionary.Tags.ContrastBolusAgentSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ContrastBolusAgentSequence, VR.SQ));
                }

                // This tag is wrapped as a CodeSequenceMacroIOD, not as
                // ContrastBolusAgentSequenceIOD, whose Element constructor requires this same tag.
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ContrastBolusAgentSequence));
            }
        }

        /// <summary>
        ///     The ContrastBolusRoute value
        /// </summary>
        public string ContrastBolusRoute
        {
            get
            {
                return GetString(VrDictionary.Tags.ContrastBolusRoute);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.ContrastBolusRoute, VR.LO, value);
            }
        }

        /// <summary>
        ///     The ContrastBolusAdministrationRouteSequence value
        /// </summary>
        public ContrastBolusAdministrationRouteSequenceIOD ContrastBolusAdministrationRouteSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ContrastBolusAdministrationRouteSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ContrastBolusAdministrationRouteSequence, VR.SQ));
                }

                // ContrastBolusAdministrationRouteSequenceIOD throws ApplicationException for any
                // element with another tag; the element fetched here was looked up by that very
                // tag, so the check passes.
                return new ContrastBolusAdministrationRouteSequenceIOD(elist.Get(VrDictionary.Tags.ContrastBolusAdministrationRouteSequence));
            }
        }

        /// <summary>
        ///     The AdditionalDrugSequence value
        /// </summary>
        public AdditionalDrugSequenceIOD AdditionalDrugSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.AdditionalDrugSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.AdditionalDrugSequence, VR.SQ));
                }

                return new AdditionalDrugSequenceIOD(elist.Get(VrDictionary.Tags.AdditionalDrugSequence));
            }
        }

        /// <summary>
        ///     The ContrastBolusVolume value
        /// </summary>
        public decimal ContrastBolusVolume
        {
            get
            {
                // Decimal values go through GetDecimal and SetDecimal with no VR given here,
                // unlike the string setters.
                return GetDecimal(VrDictionary.Tags.ContrastBolusVolume);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.ContrastBolusVolume, value);
            }
        }

        /// <summary>
        ///     The ContrastBolusStartTime value
        /// </summary>
        public DateTime ContrastBolusStartTime
        {
            get
            {
                // Start and stop times are separate tags, each handled with the time helpers;
                // nothing here orders or compares them.
                return GetTime(VrDictionary.Tags.ContrastBolusStartTime);
            }
            set
            {
                SetTime(VrDictionary.Tags.ContrastBolusStartTime, value);
            }
        }

        /// <summary>
        /// The ContrastBolusStopTime value
        /// </summary>
        public DateTime ContrastBolusStopTime
        {
            get
            {
                return GetTime(VrDictionary.Tags.ContrastBolusStopTime);
            }
            set
            {
                SetTime(VrDictionary.Tags.ContrastBolusStopTime, value);
            }
        }

        /// <summary>
        ///     The ContrastBolusTotalDose value
        /// </summary>
        public decimal ContrastBolusTotalDose
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.ContrastBolusTotalDose);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.ContrastBolusTotalDose, value);
            }
        }

        /// <summary>
        ///     The ContrastFlowRates value
        /// </summary>
        public DecimalList ContrastFlowRates
        {
            get
            {
                // Flow rates and durations are each created as DS when missing and returned as a
                // fresh DecimalList; no code here keeps the two lists the same length.
                if (!elist.Exists(VrDictionary.Tags.ContrastFlowRates))
                {
                    elist.Add(new Element(VrDictionary.Tags.ContrastFlowRates, VR.DS));
                }

                return new DecimalList(elist.Get(VrDictionary.Tags.ContrastFlowRates));
            }
        }

        /// <summary>
        ///     The ContrastFlowDurations value
        /// </summary>
        public DecimalList ContrastFlowDurations
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ContrastFlowDurations))
                {
                    elist.Add(new Element(VrDictionary.Tags.ContrastFlowDurations, VR.DS));
                }

                return new DecimalList(elist.Get(VrDictionary.Tags.ContrastFlowDurations));
            }
        }

        /// <summary>
        ///     The ContrastBolusIngredient value
        /// </summary>
        public string ContrastBolusIngredient
        {
            get
            {
                return GetString(VrDictionary.Tags.ContrastBolusIngredient);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // The agent and route text are written as LO, but the ingredient is written as CS.
                SetString(VrDictionary.Tags.ContrastBolusIngredient, VR.CS, value);
            }
        }

        /// <summary>
        ///     The ContrastBolusIngredientConcentration value
        /// </summary>
        public decimal ContrastBolusIngredientConcentration
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.ContrastBolusIngredientConcentration);
            }
            set
            {
                // Concentration uses the same decimal helpers as volume and total dose.
                SetDecimal(VrDictionary.Tags.ContrastBolusIngredientConcentration, value);
            }
        }
    }
}
