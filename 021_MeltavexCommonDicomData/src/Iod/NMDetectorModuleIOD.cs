/*
 * Exposes the nuclear medicine detector module over an element list. Text attributes use GetString
 * and SetString, with SH for the collimator grid name and CS for collimator type and field of view
 * shape, and null is rejected. Single numeric values go through GetDecimal and SetDecimal.
 * Multi-valued ones are returned as IntegerList (IS) or DecimalList (DS) wrappers, and the two
 * view code sequences as CodeSequenceMacroIOD. Each list getter and both view code sequence
 * getters add an empty element of the right VR when the tag is absent, so reading them changes the
 * data set.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class NMDetectorModuleIOD : IODLegacy
    {
        public NMDetectorModuleIOD()
            : base()
        {
        }
        public NMDetectorModuleIOD(ElementList el)
            : base(el)
        {
        }

        /// <summary>
        /// Read-only; the detector information sequence is obtained through
        /// GetReferencedInstanceIOD, the same helper the MR series module uses for its referenced
        /// step sequence.
        /// </summary>
        public ReferencedInstanceIOD DetectorInformationSequence
        {
            get
            {
                return (GetReferencedInstanceIOD(VrDictionary.Tags.DetectorInformationSequence));
            }
        }

        /// <summary>
        /// SH value; the setter throws ArgumentNullException on null before calling SetString.
        /// </summary>
        public String CollimatorGridName
        {
            get
            {
                return GetString(VrDictionary.Tags.CollimatorGridName);

            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.CollimatorGridName, VR.SH, value);
            }
        }

        /// <summary>
        /// CS value with the same null rejection on write.
        /// </summary>
        public String CollimatorType
        {
            get
            {
                return GetString(VrDictionary.Tags.CollimatorType);

            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.CollimatorType, VR.CS, value);
            }
        }

        public String FieldOfViewShape
        {
            get
            {
                return GetString(VrDictionary.Tags.FieldOfViewShape);

            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.FieldOfViewShape, VR.CS, value);
            }
        }

        /// <summary>
        /// IS element, so its values are integer strings exposed as an IntegerList; the element is
        /// created empty when missing.
        /// </summary>
        public IntegerList FieldOfViewDimensions
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.FieldOfViewDimensions))
                {
                    elist.Add(new Element(VrDictionary.Tags.FieldOfViewDimensions, VR.IS));
                }
                return new IntegerList(elist.Get(VrDictionary.Tags.FieldOfViewDimensions));
            }
        }

        /// <summary>
        /// Same IS create-if-missing pattern as FieldOfViewDimensions.
        /// </summary>
        public IntegerList FocalDistance
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.FocalDistance))
                {
                    elist.Add(new Element(VrDictionary.Tags.FocalDistance, VR.IS));
                }
                return new IntegerList(elist.Get(VrDictionary.Tags.FocalDistance));
            }
        }

        /// <summary>
        /// The property name puts the axis first, but the tag used is FocusCenterX; values are DS
        /// decimals wrapped in a DecimalList.
        /// </summary>
        public DecimalList XFocusCenter
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.FocusCenterX))
                {
                    elist.Add(new Element(VrDictionary.Tags.FocusCenterX, VR.DS));
                }
                return new DecimalList(elist.Get(VrDictionary.Tags.FocusCenterX));
            }
        }

        /// <summary>
        /// Maps to the FocusCenterY tag, with the same DS create-if-missing behaviour as
        /// XFocusCenter.
        /// </summary>
        public DecimalList YFocusCenter
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.FocusCenterY))
                {
                    elist.Add(new Element(VrDictionary.Tags.FocusCenterY, VR.DS));
                }
                return new DecimalList(elist.Get(VrDictionary.Tags.FocusCenterY));
            }
        }

        /// <summary>
        /// DS element wrapped as DecimalList and added empty when absent; ZoomFactor below follows
        /// the same steps.
        /// </summary>
        public DecimalList ZoomCenter
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ZoomCenter))
                {
                    elist.Add(new Element(VrDictionary.Tags.ZoomCenter, VR.DS));
                }
                return new DecimalList(elist.Get(VrDictionary.Tags.ZoomCenter));
            }
        }

        public DecimalList ZoomFactor
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ZoomFactor))
                {
                    elist.Add(new Element(VrDictionary.Tags.ZoomFactor, VR.DS));
                }
                return new DecimalList(elist.Get(VrDictionary.Tags.ZoomFactor));
            }
        }

        /// <summary>
        /// Single value through GetDecimal and SetDecimal, unlike the list properties, which wrap
        /// the whole element.
        /// </summary>
        public decimal CenterOfRotationOffset
        {
            get
            {
                return (GetDecimal(VrDictionary.Tags.CenterOfRotationOffset));
            }
            set
            {
                SetDecimal(VrDictionary.Tags.CenterOfRotationOffset, value);
            }
        }

        public decimal GantryDetectorTilt
        {
            get
            {
                return (GetDecimal(VrDictionary.Tags.GantryDetectorTilt));
            }
            set
            {
                SetDecimal(VrDictionary.Tags.GantryDetectorTilt, value);
            }
        }

        public decimal DistanceSourceToDetector
        {
            get
            {
                return (GetDecimal(VrDictionary.Tags.DistanceSourceToDetector));
            }
            set
            {
                SetDecimal(VrDictionary.Tags.DistanceSourceToDetector, value);
            }
        }

        public decimal StartAngle
        {
            get
            {
                return (GetDecimal(VrDictionary.Tags.StartAngle));
            }
            set
            {
                SetDecimal(VrDictionary.Tags.StartAngle, value);
            }
        }

        /// <summary>
        /// DS list created empty when missing, like the orientation and position properties that
        /// follow.
        /// </summary>
        public DecimalList RadialPosition
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.RadialPosition))
                {
                    elist.Add(new Element(VrDictionary.Tags.RadialPosition, VR.DS));
                }
                return (new DecimalList(elist.Get(VrDictionary.Tags.RadialPosition)));
            }
        }

        public DecimalList ImageOrientationPatient
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ImageOrientationPatient))
                {
                    elist.Add(new Element(VrDictionary.Tags.ImageOrientationPatient, VR.DS));
                }
                return (new DecimalList(elist.Get(VrDictionary.Tags.ImageOrientationPatient)));
            }
        }

        public DecimalList ImagePositionPatient
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ImagePositionPatient))
                {
                    elist.Add(new Element(VrDictionary.Tags.ImagePositionPatient, VR.DS));
                }
                return (new DecimalList(elist.Get(VrDictionary.Tags.ImagePositionPatient)));
            }
        }

        /// <summary>
        /// Created as an empty SQ element when missing and wrapped as a CodeSequenceMacroIOD;
        /// ViewModifierCodeSequence below follows the same steps.
        /// </summary>
        public CodeSequenceMacroIOD ViewCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ViewCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ViewCodeSequence, VR.SQ));

                }
                return (new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ViewCodeSequence)));
            }
        }

        public CodeSequenceMacroIOD ViewModifierCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ViewModifierCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ViewModifierCodeSequence, VR.SQ));

                }
                return (new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ViewModifierCodeSequence)));
            }
        }
    }
}
