/*
 * Maps acquisition parameters of an ophthalmic photograph onto a shared element list: yes/no
 * flags, code sequences for eye-movement commands and mydriatic agents, a refractive-state
 * sequence and float measurements. Flags are stored as the CS strings YES or NO and read back by
 * exact match after trimming and upper-casing. Float values pass straight to GetFloat and
 * SetFloat. The sequence getters add an empty SQ element for a missing tag before wrapping it.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Summary description for OphthalmicPhotographyAcquisitionParametersModuleIOD.
    /// </summary>
    public sealed class OphthalmicPhotographyAcquisitionParametersModuleIOD : IODLegacy
    {
        public OphthalmicPhotographyAcquisitionParametersModuleIOD()
        {
        }

        public OphthalmicPhotographyAcquisitionParametersModuleIOD(ElementList el)
            : base(el)
        {

        }

        public bool PatientEyeMovementCommanded
        {
            get
            {
                // Only YES after trimming and upper-casing counts as true: " yes" gives true,
                // while "Y", "NO" or an empty value give false.
                string t = GetString(VrDictionary.Tags.PatientEyeMovementCommanded).Trim().ToUpper();
                if (t == "YES") return true;
                return false;
            }
            set
            {
                string val = value ? "YES" : "NO";
                // The setter adds a new CS element with Add rather than calling SetString, as the
                // string properties elsewhere do.
                elist.Add(new Element(VrDictionary.Tags.PatientEyeMovementCommanded, VR.CS, (object)val));
            }
        }

        public CodeSequenceMacroIOD PatientEyeMovementCommandCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.PatientEyeMovementCommandCodeSequence))
                    elist.Add(new Element(VrDictionary.Tags.PatientEyeMovementCommandCodeSequence, VR.SQ));
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PatientEyeMovementCommandCodeSequence));
            }
        }

        public RefractiveStateSequenceIOD RefractiveStateSequence
        {
            get
            {
                // RefractiveStateSequence has its own wrapper type rather than
                // CodeSequenceMacroIOD, but keeps the same add-if-missing order.
                if (!elist.Exists(VrDictionary.Tags.RefractiveStateSequence))
                    elist.Add(new Element(VrDictionary.Tags.RefractiveStateSequence, VR.SQ));
                return new RefractiveStateSequenceIOD(elist.Get(VrDictionary.Tags.RefractiveStateSequence));
            }
        }

        public float EmmetropicMagnification
        {
            get
            {
                return GetFloat(VrDictionary.Tags.EmmetropicMagnification);
            }
            set
            {
                // Floats are handed to SetFloat unchanged, and no range check happens here.
                SetFloat(VrDictionary.Tags.EmmetropicMagnification, value);
            }
        }

        public float IntraOcularPressure
        {
            get
            {
                return GetFloat(VrDictionary.Tags.IntraOcularPressure);
            }
            set
            {
                SetFloat(VrDictionary.Tags.IntraOcularPressure, value);
            }
        }

        public float HorizontalFieldOfView
        {
            get
            {
                return GetFloat(VrDictionary.Tags.HorizontalFieldOfView);
            }
            set
            {
                SetFloat(VrDictionary.Tags.HorizontalFieldOfView, value);
            }
        }

        public bool PupilDilated
        {
            get
            {
                // Uses the same YES/NO parsing as PatientEyeMovementCommanded, so both flags read
                // identically.
                string t = GetString(VrDictionary.Tags.PupilDilated).Trim().ToUpper();
                if (t == "YES") return true;
                return false;
            }
            set
            {
                string val = value ? "YES" : "NO";
                elist.Add(new Element(VrDictionary.Tags.PupilDilated, VR.CS, (object)val));
            }
        }

        public CodeSequenceMacroIOD MydriaticAgentCodeSequence
        {
            get
            {
                // The mydriatic agent sequence is created empty on first read, like the other code
                // sequences in this module.
                if (!elist.Exists(VrDictionary.Tags.MydriaticAgentCodeSequence))
                    elist.Add(new Element(VrDictionary.Tags.MydriaticAgentCodeSequence, VR.SQ));
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.MydriaticAgentCodeSequence));
            }
        }

        public float DegreeOfDilation
        {
            get
            {
                return GetFloat(VrDictionary.Tags.DegreeOfDilation);
            }
            set
            {
                SetFloat(VrDictionary.Tags.DegreeOfDilation, value);
            }
        }

    }
}
