/*
 * Wraps one Applicator_Sequence element so its three string attributes can be read and written
 * through the base class GetString and SetString helpers. An instance is either created empty for
 * the sequence tag or built around an existing element whose tag is checked. Each setter rejects
 * null and writes with a fixed VR: SH for the ID, CS for the type and LO for the description.
 */
namespace Meltavex.Common.DicomData.Iod { 
    using System;

    /// <summary>
    /// PS3.3 2007 - Section C.8.19.4
    /// Applicator_Sequence
    /// </summary>
    public sealed class ApplicatorSequenceIOD
        : SQIOD {

        /// <summary>
        /// Instantiate a new Applicator_Sequence
        /// </summary>
        public ApplicatorSequenceIOD()
            : base(VrDictionary.Tags.ApplicatorSequence) {
            // no-op
        }

        /// <summary>
        /// Wrap an existing Applicator_Sequence
        /// </summary>
        public ApplicatorSequenceIOD(Element e)
            : base(e) {
            // The base constructor has already received e when these checks run, so they only
            // decide whether this wrapper is returned.
            if (e == null) {
                throw new ArgumentNullException("e");
            }

            // Only the Applicator_Sequence tag is accepted; any other element raises
            // ApplicationException instead of being wrapped.
            if (e.Tag != VrDictionary.Tags.ApplicatorSequence) {
                throw new ApplicationException("Invalid Element for Applicator_Sequence");
            }
        }

        /// <summary>
        /// PS3.3 2007 - Section C.8.19.4.1
        /// (300A,0107) Applicator_ID
        /// </summary>
        public string ApplicatorId {
            get {
                return GetString(VrDictionary.Tags.ApplicatorId);
            }
            set {
                // Null is stopped here before SetString; an empty string passes this check and is
                // written as given.
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.ApplicatorId, VR.SH, value);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Section C.8.19.4.2
        ///(300A,0108) Applicator_Type
        /// </summary>
        public string ApplicatorType {
            get {
                return GetString(VrDictionary.Tags.ApplicatorType);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.ApplicatorType, VR.CS, value);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Section C.8.19.4.2
        /// (300A,0109) Applicator_Description
        /// </summary>
        public string ApplicatorDescription {
            get {
                return GetString(VrDictionary.Tags.ApplicatorDescription);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.ApplicatorDescription, VR.LO, value);
            }
        }
    }
}
