/*
 * Wraps one item of a DICOM Ion Range Compensator Sequence over the inherited element e. String
 * attributes are read with GetString and written with SetString, using the DICOM value
 * representation each needs: IS, SH, CS or DS. Each setter rejects null. Float attributes come
 * from getters that add an empty FL element to e when absent and then wrap it in a FloatList, so
 * reading them can change the data.
 */
using System;

using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Common.DicomData.Iod {
    public sealed class IonRangeCompensatorSequenceIOD : SQIOD {
        /// <summary>
        /// Starts a new element tagged Ion Range Compensator Sequence.
        /// </summary>
        public IonRangeCompensatorSequenceIOD()
            : base(Tags.IonRangeCompensatorSequence) {
        }

        /// <summary>
        /// Wraps an existing element. A null element throws ArgumentNullException; an element with
        /// any other tag throws ApplicationException.
        /// </summary>
        public IonRangeCompensatorSequenceIOD(Element e)
            : base(e) {
            if (e == null) {
                throw new ArgumentNullException("e");
            }
            if (e.Tag != Tags.IonRangeCompensatorSequence) {
                throw new ApplicationException("Invalid Element for Ion_Range_Compensator_Sequence");
            }
        }

        #region Properties

        /// <summary>
        /// IS text, stored as written; uniqueness among compensators is not checked here.
        /// </summary>
        public string CompensatorNumber {
            get { return GetString(Tags.CompensatorNumber); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.CompensatorNumber, VR.IS, value);
            }
        }

        public string MaterialId {
            get { return GetString(Tags.MaterialId); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.MaterialId, VR.SH, value);
            }
        }

        public string CompensatorId {
            get { return GetString(Tags.CompensatorId); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.CompensatorId, VR.SH, value);
            }
        }

        /// <summary>
        /// The first read on data without this attribute adds an empty FL element to e.
        /// </summary>
        public FloatList IsocenterToCompensatorTrayDistance {
            get {
                if (!e.Exists(Tags.IsocenterToCompensatorTrayDistance)) {
                    e.Add(new Element(Tags.IsocenterToCompensatorTrayDistance, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.IsocenterToCompensatorTrayDistance));
            }
        }

        public string CompensatorDivergence {
            get { return GetString(Tags.CompensatorDivergence); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.CompensatorDivergence, VR.CS, value);
            }
        }

        public string CompensatorMountingPosition {
            get { return GetString(Tags.CompensatorMountingPosition); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.CompensatorMountingPosition, VR.DS, value);
            }
        }

        /// <summary>
        /// Rows and columns are IS text set independently, e.g. "2" and "3". Nothing here checks
        /// them against each other or against the thickness data.
        /// </summary>
        public string CompensatorRows {
            get { return GetString(Tags.CompensatorRows); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.CompensatorRows, VR.IS, value);
            }
        }

        public string CompensatorColumns {
            get { return GetString(Tags.CompensatorColumns); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.CompensatorColumns, VR.IS, value);
            }
        }

        /// <summary>
        /// DS text; a pair of spacings goes in one backslash-separated string.
        /// </summary>
        public string CompensatorPixelSpacing {
            get { return GetString(Tags.CompensatorPixelSpacing); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.CompensatorPixelSpacing, VR.DS, value);
            }
        }

        public string CompensatorPosition {
            get { return GetString(Tags.CompensatorPosition); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.CompensatorPosition, VR.DS, value);
            }
        }

        public FloatList CompensatorColumnOffset {
            get {
                if (!e.Exists(Tags.CompensatorColumnOffset)) {
                    e.Add(new Element(Tags.CompensatorColumnOffset, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.CompensatorColumnOffset));
            }
        }

        /// <summary>
        /// DS text holding every thickness value in one string. A 2-row by 3-column compensator
        /// needs 6 backslash-separated values, but the setter stores whatever count it is given.
        /// </summary>
        public string CompensatorThicknessData {
            get { return GetString(Tags.CompensatorThicknessData); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.CompensatorThicknessData, VR.DS, value);
            }
        }

        /// <summary>
        /// Add-if-missing FL element, like IsocenterToCompensatorTrayDistance.
        /// </summary>
        public FloatList IsocenterToCompensatorDistances {
            get {
                if (!e.Exists(Tags.IsocenterToCompensatorDistances)) {
                    e.Add(new Element(Tags.IsocenterToCompensatorDistances, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.IsocenterToCompensatorDistances));
            }
        }

        /// <summary>
        /// Same lazy FL pattern; a read alone creates the element.
        /// </summary>
        public FloatList CompensatorRelativeStoppingPowerRatio {
            get {
                if (!e.Exists(Tags.CompensatorRelativeStoppingPowerRatio)) {
                    e.Add(new Element(Tags.CompensatorRelativeStoppingPowerRatio, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.CompensatorRelativeStoppingPowerRatio));
            }
        }

        public FloatList CompensatorMillingToolDiameter {
            get {
                if (!e.Exists(Tags.CompensatorMillingToolDiameter)) {
                    e.Add(new Element(Tags.CompensatorMillingToolDiameter, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.CompensatorMillingToolDiameter));
            }
        }
        #endregion
    }
}
