using System;
using System.Collections.Generic;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Positron Emission Tomography (PET) Multi-gated Acquisition Module
    /// </summary>
    public sealed class PETMultiGatedAcquisitionModuleIOD : IODLegacy
    {
        #region Constructors
        /// <summary>
        /// Construct a new PET Multi-gated Acquisition Module
        /// </summary>
        public PETMultiGatedAcquisitionModuleIOD()
        {
        }

        /// <summary>
        /// Construct a new PET Multi-gated Acquisition Module
        /// </summary>
        /// <param name="el">Element List</param>
        public PETMultiGatedAcquisitionModuleIOD(ElementList el)
            : base(el)
        {
        }
        #endregion // Constructors

        #region Public Properties
        /// <summary>
        /// A flag to indicate the presence of pulses that do not produce a QRS complex of sufficient amplitude to be detected by the R-wave sensing assembly.
        /// Valid values include:
        /// <list type="">
        /// <item>NO</item>
        /// <item>YES</item>
        /// </list>
        /// </summary>
        /// <value>boolean</value>
        public bool BeatRejectionFlag
        {
            // Reads as true only when the stored text is exactly YES after trimming and
            // upper-casing, so " yes " counts. NO, an empty value or any other text reads as
            // false.
            get
            {
                if (GetString(VrDictionary.Tags.BeatRejectionFlag).Trim().ToUpper() == "YES")
                    return true;
                else
                    return false;
            }
            set
            {
                // Writes the flag as a CS element holding YES or NO, the two spellings the getter
                // compares against.
                string veNO = value == true ? "YES" : "NO";
                elist.Add(new Element(VrDictionary.Tags.BeatRejectionFlag, VR.CS, veNO));
            }
        }
        /// <summary>
        /// Defines the nature of physiological signal source/type used to trigger the acquisition.
        /// </summary>
        /// <remarks>
        /// <para>
        /// One or more of the following:
        /// </para>
        /// <list type="">
        /// <item>EKG_RREPETITION</item>
        /// <item>EKG_R_R</item>
        /// <item>EKG_R_RREPETITION</item>
        /// <item>PLETHYSMOGRAPH</item>
        /// <item>RESPIRATION</item>
        /// </list>
        /// </remarks>
        /// <value>string</value>
        public string TriggerSourceOrType
        {
            get
            {
                return GetString(VrDictionary.Tags.TriggerSourceOrType);
            }
            set
            {
                // Null is rejected rather than stored, so null cannot be used to clear the trigger
                // source.
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.TriggerSourceOrType, VR.LO, value);
            }
        }
        /// <summary>
        /// Defines whether or not premature ventricular contractions are rejected from being included in the frames which form the multi-gated image set.
        /// </summary>
        /// <value>string</value>
        public string PVCRejection
        {
            get
            {
                return GetString(VrDictionary.Tags.PvcRejection);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.PvcRejection, VR.LO, value);
            }
        }
        /// <summary>
        /// Number of R-wave trigger cycles skipped between acquired frames.
        /// </summary>
        /// <value>int</value>
        public int SkipBeats
        {
            get
            {
                // Whole cycles only: a value of 2 means two trigger cycles are skipped between
                // acquired frames.
                return GetInteger(VrDictionary.Tags.SkipBeats);
            }
            set
            {
                SetInteger(VrDictionary.Tags.SkipBeats, value);
            }
        }
        /// <summary>
        /// Heart rate in beats per minute.
        /// </summary>
        /// <value>int</value>
        public int HeartRate
        {
            get
            {
                // Stored as an integer, so a fractional rate such as 72.5 cannot be kept.
                return GetInteger(VrDictionary.Tags.HeartRate);
            }
            set
            {
                SetInteger(VrDictionary.Tags.HeartRate, value);
            }
        }
        /// <summary>
        /// Indicates if the acquisition is in PLAIN FLOW or BOWLUS form. 
        /// A frame is defined as PLAIN FLOW only if all acquired frames of data used to construct the image have the same starting point (relative to the R-wave trigger). 
        /// A frame is defined as BOWLUS if at least one acquired frame of data used to construct the image has a different starting point (relative to the R-wave trigger).
        /// </summary>
        /// <value>string</value>
        public string FramingType
        {
            get
            {
                return GetString(VrDictionary.Tags.FramingType);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.FramingType, VR.LO, value);
            }
        }
        #endregion // Public Properties
    }
}
