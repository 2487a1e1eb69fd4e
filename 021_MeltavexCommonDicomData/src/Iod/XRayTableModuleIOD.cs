/*
 * Maps the X-ray table attributes onto the element list held by IODLegacy. TableMotion is a plain
 * string over a CS element, while the four increment and angle properties are read-only
 * DecimalList views. Each of their getters first adds an empty DS element for its tag when the tag
 * is absent, so merely reading one adds that attribute to the list.
 */
#pragma warning disable 1591

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// DICOM X-Ray Table Attributes
    /// </summary>
    public sealed class XRayTableModuleIOD : IODLegacy
    {

        public XRayTableModuleIOD() { }

        public XRayTableModuleIOD(ElementList el) : base(el)
        {
        }

        /// <summary>
        /// If patient is moving PATIENT else if Table is moving BOTH else NONE
        /// </summary>
        public string TableMotion
        {
            get
            {
                return GetString(VrDictionary.Tags.TableMotion);
            }
            set
            {
                // Null is rejected before anything is written, so the element keeps its old value.
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.TableMotion, VR.CS, value);
            }
        }

        /// <summary>
        /// Increment of table movement in the Z direction for each image
        /// </summary>
        public DecimalList TableVerticalIncrement
        {
            get
            {
                // The getter has a side effect: an absent tag gains an empty DS element, so the
                // returned list wraps a real element that callers can fill.
                if (!elist.Exists(VrDictionary.Tags.TableVerticalIncrement))
                {
                    elist.Add(new Element(VrDictionary.Tags.TableVerticalIncrement, VR.DS));
                }

                // A new DecimalList is built on each read; callers change the data through it,
                // since there is no setter.
                return new DecimalList(elist.Get(VrDictionary.Tags.TableVerticalIncrement));
            }
        }
        public DecimalList TableLongitudinalIncrement
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.TableLongitudinalIncrement))
                {
                    elist.Add(new Element(VrDictionary.Tags.TableLongitudinalIncrement, VR.DS));
                }

                return new DecimalList(elist.Get(VrDictionary.Tags.TableLongitudinalIncrement));
            }
        }
        public DecimalList TableLateralIncrement
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.TableLateralIncrement))
                {
                    elist.Add(new Element(VrDictionary.Tags.TableLateralIncrement, VR.DS));
                }

                return new DecimalList(elist.Get(VrDictionary.Tags.TableLateralIncrement));
            }
        }

        public DecimalList TableAngle
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.TableAngle))
                {
                    elist.Add(new Element(VrDictionary.Tags.TableAngle, VR.DS));
                }

                return new DecimalList(elist.Get(VrDictionary.Tags.TableAngle));
            }
        }
    }
}
