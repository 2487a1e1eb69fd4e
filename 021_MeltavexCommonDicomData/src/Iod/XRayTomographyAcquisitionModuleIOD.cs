/*
 * Exposes the X-ray tomography acquisition attributes over the IODLegacy element list. Three
 * properties are decimals through GetDecimal and SetDecimal, and two are code strings written as
 * CS through SetString. The source image count goes through GetInteger and SetInteger. Every
 * accessor addresses its element by a fixed VrDictionary.Tags value, and none keeps state of its
 * own.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// DICOM X-Ray Tomography Aquisition Attributes
    /// </summary>
    public sealed class XRayTomographyAcquisitionModuleIOD : IODLegacy
    {
        /// <summary>
        /// Creates a new XRayTomographyAquisitionModuleIOD.
        /// </summary>
        public XRayTomographyAcquisitionModuleIOD() { }

        /// <summary>
        /// Passes the given list to the base class, which the accessors then read and write.
        /// </summary>
        public XRayTomographyAcquisitionModuleIOD(ElementList el) : base(el)
        {
        }

        /// <summary>
        /// SpacingBetweenSlices
        /// </summary>
        public decimal TomoLayerHeight
        {
            get
            {
                // Decimal conversion of the stored value is left to GetDecimal.
                return GetDecimal(VrDictionary.Tags.TomoLayerHeight);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.TomoLayerHeight, value);
            }
        }

        /// <summary>
        /// CT.GantryDetectorTilt
        /// </summary>
        public decimal TomoAngle
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.TomoAngle);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.TomoAngle, value);
            }
        }

        /// <summary>
        /// SliceThickness
        /// </summary>
        public decimal TomoTime
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.TomoTime);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.TomoTime, value);
            }
        }

        /// <summary>
        /// Whether the tomosynthesis is on a circle, ellipse, or other shape.
        /// </summary>
        public string TomoType
        {
            get
            {
                return GetString(VrDictionary.Tags.TomoType);
            }
            set
            {
                // Null throws ArgumentNullException before SetString runs, leaving any stored
                // value untouched.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.TomoType, VR.CS, value);
            }
        }

        /// <summary>
        /// ScanSequence
        /// </summary>
        public string TomoClass
        {
            get
            {
                return GetString(VrDictionary.Tags.TomoClass);
            }
            set
            {
                // This is the same null guard as TomoType; otherwise the value is stored as given,
                // with no check against a set of terms.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.TomoClass, VR.CS, value);
            }
        }

        /// <summary>
        /// NumberOfFrames
        /// </summary>
        public int NumberOfTomoSynthesisSourceImages
        {
            get
            {
                // Read through the integer accessor rather than the decimal one the other numeric
                // properties use.
                return GetInteger(VrDictionary.Tags.NumberOfTomosynthesisSourceImages);
            }
            set
            {
                SetInteger(VrDictionary.Tags.NumberOfTomosynthesisSourceImages, value);
            }
        }
    }
}
