/*
 * Wraps the retired Presentation LUT content sequence element and exposes the LUT descriptor,
 * explanation, data and shape as properties. Scalar attributes go through the base class's typed
 * getters and setters. LUT data is kept as a Stream stored directly on the wrapped element. The
 * constructor that takes an existing element throws on null and on an element whose tag differs.
 */
using System;
using System.IO;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
    public sealed class PresentationLUTContentSequenceIOD : SQIOD
    {
        public PresentationLUTContentSequenceIOD()
            : base(VrDictionary.Tags.PresentationLutContentSequenceRetired)
        {
        }

        public PresentationLUTContentSequenceIOD(Element e)
            : base(e)
        {
            if (e == null) throw new ArgumentNullException("e");
            // The tag check keeps these accessors from operating on some other sequence element.
            if (e.Tag != VrDictionary.Tags.PresentationLutContentSequenceRetired)
                throw new ApplicationException("Invalid Sequence Element for PRESENTATION_LUT_CONTENT_SEQUENCE");
        }

        #region IOD


        #region (0028,3002) (US) LUT Descriptor
        public int LUTDescriptor
        {
            get { return GetUShort(VrDictionary.Tags.LutDescriptor); }
            set { SetUShort(VrDictionary.Tags.LutDescriptor, value); }
        }
        #endregion

        #region (0028,3003) LUT Explanation
        /// <summary>
        /// Gets or sets the LUT Explanation
        /// </summary>
        /// <remarks>Type 3 attribute</remarks>
        public string LUTExplanation
        {
            get { return GetString(VrDictionary.Tags.LutExplanation); }
            set
            {
                // Null is rejected before SetString, so an LT element is never written without
                // text.
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.LutExplanation, VR.LT, value);
            }
        }
        #endregion

        #region (0028,3006) LUT Data
        /// <summary>
        /// Gets or sets the LUT Data attribute value in a <see cref="Stream"/>
        /// </summary>
        public Stream LUTData
        {
            get
            {
                // Yields null when the LUT data element is absent, has no values, or its first
                // value is not a Stream.
                if (e.Exists(VrDictionary.Tags.LutData))
                {
                    Element el = e.GetSequenceElement(VrDictionary.Tags.LutData);
                    if (el.VM > 0)
                    {
                        return (el.GetValue(0) as Stream);
                    }
                }

                return null;
            }
            set
            {
                // An existing element is reused by replacing its first value, or by appending one
                // when it is empty. Only a missing tag leads to a new element.
                if (e.Exists(VrDictionary.Tags.LutData))
                {
                    Element el = e.GetSequenceElement(VrDictionary.Tags.LutData);
                    if (el.VM > 0)
                    {
                        el.SetValue(0, value);
                    }
                    else
                    {
                        el.Add(value);
                    }
                }
                else
                {
                    // A newly created LUT data element is always given VR OW, with no check of bit
                    // depth.
                    e.Add(new Element(VrDictionary.Tags.LutData, VR.OW, value));
                }
            }
        }
        #endregion

        #region (2050,0020) Presentation LUT Shape
        /// <summary>
        /// Gets or sets the Presentation LUT shape.
        /// Valid values are INVERSE or IDENTITY.
        /// </summary>
        public string PresentationLUTShape
        {
            get { return GetString(VrDictionary.Tags.PresentationLutShape); }
            set
            {
                // Only null is rejected here; the text is stored as given with VR CS.
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.PresentationLutShape, VR.CS, value);
            }
        }
        #endregion

        #endregion // IOD

    }
}
