/*
 * Exposes the XRF positioner attributes as decimal properties over the element list inherited from
 * IODLegacy. Each getter and setter passes its fixed tag from VrDictionary.Tags to the base
 * GetDecimal or SetDecimal, so reads and writes go straight to the shared list with nothing cached
 * in this class.
 */
#pragma warning disable 1591

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// DICOM XRF Positioner Attributes
    /// </summary>
    public sealed class XRFPositionerModuleIOD : IODLegacy
    {
        public XRFPositionerModuleIOD() { }

        /// <summary>
        /// Passes the given list to the base class; the properties below act on whatever list the
        /// base holds.
        /// </summary>
        public XRFPositionerModuleIOD(ElementList el) : base(el)
        {
        }

        public decimal DistanceSourcetoDetector
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.DistanceSourceToDetector);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.DistanceSourceToDetector, value);
            }
        }

        public decimal DistanceSourcetoPatient
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.DistanceSourceToPatient);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.DistanceSourceToPatient, value);
            }
        }

        public decimal EstimatedRadiographicMagnificationFactor
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.EstimatedRadiographicMagnificationFactor);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.EstimatedRadiographicMagnificationFactor, value);
            }
        }

        /// <summary>
        /// Units are Degrees
        /// </summary>
        public decimal ColumnAngulation
        {
            // The value is passed through as given; no conversion to or from degrees happens here.
            get
            {
                return GetDecimal(VrDictionary.Tags.ColumnAngulation);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.ColumnAngulation, value);
            }
        }
    }
}
