using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Pixel Spacing Sequence IOD
    /// </summary>
    public sealed class PixelSpacingSequenceIOD : SQIOD
    {
        #region Constructors
        /// <summary>
        /// Construct Pixel Spacing Sequence
        /// </summary>
        public PixelSpacingSequenceIOD()
            : base(VrDictionary.Tags.PixelSpacingSequence)
        {
        }

        /// <summary>
        /// Construct a Pixel Spacing Sequence macro for an existing Element
        /// </summary>
        /// <param name="e">Element which holds Pixel Spacing Sequence</param>
        public PixelSpacingSequenceIOD(Element e)
            : base(e)
        {
            if (e == null)
                throw new ArgumentNullException("e");
            // Any element other than the Pixel Spacing Sequence throws ApplicationException.
            if (e.Tag != VrDictionary.Tags.PixelSpacingSequence)
                throw new ApplicationException("Invalid parent sequence element for PIXEL_SPACING_SEQUENCE");
        }
        #endregion // Constructors

        #region Properties
        /// <summary>
        /// Code for axis being measured.
        /// </summary>
        /// <value>CodeSequenceMacroIOD</value>
        public CodeSequenceMacroIOD CoordinateSystemAxisCodeSequence
        {
            get
            {
                // The first read adds an empty SQ element to the item, so reading alone changes
                // the data.
                if (!e.Exists(VrDictionary.Tags.CoordinateSystemAxisCodeSequence))
                    e.Add(new Element(VrDictionary.Tags.CoordinateSystemAxisCodeSequence, VR.SQ));
                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.CoordinateSystemAxisCodeSequence));
            }
        }
        /// <summary>
        /// <para>
        /// Numeric Value assigned to a variable or measurement.
        /// </para>
        /// <para>
        /// The Spatial Location of individual pixels is not specified or encoded in this IOD.
        /// </para>
        /// </summary>
        /// <value>DecimalList</value>
        public DecimalList NumericValue
        {
            get
            {
                // Created as DS, so numeric values may be fractional. Reading adds the element
                // when absent.
                if (!e.Exists(VrDictionary.Tags.NumericValue))
                    e.Add(new Element(VrDictionary.Tags.NumericValue, VR.DS));
                return new DecimalList(e.GetSequenceElement(VrDictionary.Tags.NumericValue));
            }
        }
        /// <summary>
        /// Code for the measurement unit of the variable.
        /// </summary>
        /// <value>CodeSequenceMacroIOD</value>
        public CodeSequenceMacroIOD MeasurementUnitsCodeSequence
        {
            get
            {
                // The units code describes NumericValue. Added as an empty SQ on first read.
                if (!e.Exists(VrDictionary.Tags.MeasurementUnitsCodeSequence))
                    e.Add(new Element(VrDictionary.Tags.MeasurementUnitsCodeSequence, VR.SQ));
                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.MeasurementUnitsCodeSequence));
            }
        }
        #endregion // Properties
    }
}
