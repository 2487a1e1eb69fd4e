/*
 * Exposes the MR pulse sequence attributes of a DICOM element list as typed properties, each
 * reading or writing one tag through the IODLegacy helpers. String properties use GetString and
 * SetString with a fixed value representation: SH for the pulse sequence name and CS for the rest.
 * Every string setter throws on null before touching the list. Six yes/no attributes appear as
 * bool: the getter compares the stored text with "YES", and the setter adds a new CS element
 * holding "YES" or "NO" straight to elist instead of calling SetString. NumberOfKSpaceTrajectories
 * is the only numeric member and goes through the unsigned short accessors.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class MRPulseSequenceModuleIOD : IODLegacy
    {
        /// <summary>
        /// The parameterless form leaves setup to the IODLegacy default constructor; use the
        /// ElementList overload to read attributes from an existing data set.
        /// </summary>
        public MRPulseSequenceModuleIOD()
            : base()
        {
        }
        public MRPulseSequenceModuleIOD(ElementList el)
            : base(el)
        {
        }

        /// <summary>
        /// Short string (SH) value; the setter throws ArgumentNullException on null, so a missing
        /// name cannot be written through this property.
        /// </summary>
        public string PulseSequenceName
        {
            get
            {
                return GetString(VrDictionary.Tags.PulseSequenceName);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.PulseSequenceName, VR.SH, value);
            }
        }

        /// <summary>
        /// Code string (CS) attribute; the getter returns whatever GetString yields, and no check
        /// against a set of allowed codes is made here on read or write.
        /// </summary>
        public string MRAcquisitionType
        {
            get
            {
                return GetString(VrDictionary.Tags.MRAcquisitionType);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.MRAcquisitionType, VR.CS, value);
            }
        }

        public string EchoPulseSequence
        {
            get
            {
                return GetString(VrDictionary.Tags.EchoPulseSequence);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.EchoPulseSequence, VR.CS, value);
            }
        }

        /// <summary>
        /// The getter trims and upper-cases the stored text before comparing, so " yes " and "Yes"
        /// both give true, while any other text, such as "NO" or "Y", gives false.
        /// </summary>
        public bool MultipleSpinEcho
        {
            get
            {
                string spinEcho = GetString(VrDictionary.Tags.MultipleSpinEcho);

                if (spinEcho.Trim().ToUpper() == "YES")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            // Maps true to "YES" and false to "NO", then adds a new CS element through elist.Add
            // rather than SetString; a bool cannot be null, so no null check is needed.
            set
            {
                string spinEcho = (value ? "YES" : "NO");
                elist.Add(new Element(VrDictionary.Tags.MultipleSpinEcho, VR.CS, spinEcho));
            }
        }

        /// <summary>
        /// Same trimmed, case-insensitive "YES" match and "YES"/"NO" write as MultipleSpinEcho,
        /// applied to the multi-planar excitation tag.
        /// </summary>
        public bool MultiPlanarExcitation
        {
            get
            {
                string multipleplaner = GetString(VrDictionary.Tags.MultiPlanarExcitation);

                if (multipleplaner.Trim().ToUpper() == "YES")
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
                string multipleplaner = (value ? "YES" : "NO");
                elist.Add(new Element(VrDictionary.Tags.MultiPlanarExcitation, VR.CS, multipleplaner));
            }
        }

        /// <summary>
        /// Same YES/NO mapping, applied to the phase contrast tag.
        /// </summary>
        public bool PhaseContrast
        {
            get
            {
                string phasecontrast = GetString(VrDictionary.Tags.PhaseContrast);

                if (phasecontrast.Trim().ToUpper() == "YES")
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
                string phasecontrast = (value ? "YES" : "NO");
                elist.Add(new Element(VrDictionary.Tags.PhaseContrast, VR.CS, phasecontrast));
            }
        }

        /// <summary>
        /// Same YES/NO mapping, applied to the time-of-flight contrast tag.
        /// </summary>
        public bool TimeOfFlightContrast
        {
            get
            {
                string tofcontrast = GetString(VrDictionary.Tags.TimeOfFlightContrast);

                if (tofcontrast.Trim().ToUpper() == "YES")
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
                string tofcontrast = (value ? "YES" : "NO");
                elist.Add(new Element(VrDictionary.Tags.TimeOfFlightContrast, VR.CS, tofcontrast));
            }
        }

        /// <summary>
        /// CS value; as with the other string properties, null is rejected before SetString is
        /// called.
        /// </summary>
        public string SteadyStatePulseSequence
        {
            get
            {
                return GetString(VrDictionary.Tags.SteadyStatePulseSequence);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.SteadyStatePulseSequence, VR.CS, value);
            }
        }

        /// <summary>
        /// Reads the tag inline without a local, with the same trimmed, case-insensitive match on
        /// "YES"; anything else, such as "NO", returns false.
        /// </summary>
        public bool EchoPlanarPulseSequence
        {
            get
            {

                if (GetString(VrDictionary.Tags.EchoPlanarPulseSequence).Trim().ToUpper() == "YES")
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
                string echoplanerpulsesq = (value ? "YES" : "NO");

                elist.Add(new Element(VrDictionary.Tags.EchoPlanarPulseSequence, VR.CS, echoplanerpulsesq));

            }
        }

        /// <summary>
        /// Same YES/NO mapping as the other bool properties, applied to the saturation recovery
        /// tag.
        /// </summary>
        public bool SaturationRecovery
        {
            get
            {
                if (GetString(VrDictionary.Tags.SaturationRecovery).Trim().ToUpper() == "YES")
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
                string saturationrecovery = (value ? "YES" : "NO");

                elist.Add(new Element(VrDictionary.Tags.SaturationRecovery, VR.CS, saturationrecovery));

            }
        }

        /// <summary>
        /// The property name is singular, but it reads and writes the
        /// SpectrallySelectedSuppressions tag.
        /// </summary>
        public string SpectrallySelectedSuppression
        {
            get
            {
                return GetString(VrDictionary.Tags.SpectrallySelectedSuppressions);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.SpectrallySelectedSuppressions, VR.CS, value);
            }
        }

        /// <summary>
        /// Maps to the OverSamplingPhase tag, spelled with a capital S in the tag dictionary.
        /// </summary>
        public string OversamplingPhase
        {
            get
            {
                return GetString(VrDictionary.Tags.OverSamplingPhase);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.OverSamplingPhase, VR.CS, value);
            }
        }

        /// <summary>
        /// This and the three k-space properties after it are CS strings with the same pattern:
        /// read through GetString, and on write reject null, then SetString with VR.CS.
        /// </summary>
        public string GeometryOfKSpaceTraversal
        {
            get
            {
                return GetString(VrDictionary.Tags.GeometryOfKSpaceTraversal);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.GeometryOfKSpaceTraversal, VR.CS, value);
            }
        }

        public string RectilinearPhaseEncodeReordering
        {
            get
            {
                return GetString(VrDictionary.Tags.RectilinearPhaseEncodeReordering);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.RectilinearPhaseEncodeReordering, VR.CS, value);
            }
        }

        public string SegmentedKSpaceTraversal
        {
            get
            {
                return GetString(VrDictionary.Tags.SegmentedKSpaceTraversal);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.SegmentedKSpaceTraversal, VR.CS, value);
            }
        }

        public string CoverageOfKSpace
        {
            get
            {
                return GetString(VrDictionary.Tags.CoverageOfKSpace);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.CoverageOfKSpace, VR.CS, value);
            }
        }

        /// <summary>
        /// Exposed as Int32, but the value is read with GetUShort and written with SetUShort, so
        /// the element goes through the unsigned 16-bit accessors.
        /// </summary>
        public Int32 NumberOfKSpaceTrajectories
        {
            get
            {
                return GetUShort(VrDictionary.Tags.NumberOfKSpaceTrajectories);
            }
            set
            {
                SetUShort(VrDictionary.Tags.NumberOfKSpaceTrajectories, value);
            }
        }
    }
}
