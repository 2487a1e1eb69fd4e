/*
 * Wraps the retired overlay pixel data sequence element and exposes its overlay attributes as
 * properties. The integer attributes go through the base class's unsigned-short getters and
 * setters. The origin and the pixel data are read and written directly on the wrapped element,
 * which is created or filled as needed. The constructor that takes an existing element throws on
 * null and on an element with any other tag.
 */
using System;
using System.IO;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
    public sealed class OverlayPixelDataSequenceIOD : SQIOD
    {
        public OverlayPixelDataSequenceIOD()
            : base(VrDictionary.Tags.OverlayPixelDataSequenceRetired)
        {
        }

        public OverlayPixelDataSequenceIOD(Element e)
            : base(e)
        {
            if (e == null) throw new ArgumentNullException("e");
            // Any other tag is rejected, so these accessors never read or write attributes of a
            // different sequence.
            if (e.Tag != VrDictionary.Tags.OverlayPixelDataSequenceRetired)
                throw new ApplicationException("Invalid Element for OVERLAY_PIXEL_DATA_SEQUENCE");
        }

        #region IODs

        #region (6000,0010) (US) Overlay rows
        public int OverlayRows
        {
            get { return GetUShort(VrDictionary.Tags.OverlayRows); }
            set { SetUShort(VrDictionary.Tags.OverlayRows, value); }
        }
        #endregion

        #region (6000,0011) (US) Overlay columns
        public int OverlayColumns
        {
            get { return GetUShort(VrDictionary.Tags.OverlayColumns); }
            set { SetUShort(VrDictionary.Tags.OverlayColumns, value); }
        }
        #endregion

        #region (6000,0050) (SS) Overlay origin
        public StringList OverlayOrigin
        {
            get
            {
                // When the origin is missing, reading it adds an empty SS element, so a get can
                // change the wrapped element. The returned StringList is built over the element
                // that GetSequenceElement finds.
                if (!e.Exists(VrDictionary.Tags.OverlayOrigin))
                    e.Add(new Element(VrDictionary.Tags.OverlayOrigin, VR.SS));
                return new StringList(e.GetSequenceElement(VrDictionary.Tags.OverlayOrigin));
            }
        }
        #endregion

        #region (6000,0100) (US) Overlay bits allocated
        public int OverlayBitsAllocated
        {
            get { return GetUShort(VrDictionary.Tags.OverlayBitsAllocated); }
            set { SetUShort(VrDictionary.Tags.OverlayBitsAllocated, value); }
        }
        #endregion

        #region (6000,0102) (US) Overlay bit position
        public int OverlayBitPosition
        {
            get { return GetUShort(VrDictionary.Tags.OverlayBitPosition); }
            set { SetUShort(VrDictionary.Tags.OverlayBitPosition, value); }
        }
        #endregion

        #region (6000,3000) (OB/OW) Overlay pix data
        /// <summary>
        /// Gets or sets the Overlay Pixel Data value.
        /// </summary>
        /// <remarks>This will return a <see cref="Stream"/></remarks>
        private Stream OverlayPixelData
        {
            get
            {
                // Returns null when the data element is missing, holds no values, or its first
                // value is not a Stream.
                if (Exists(VrDictionary.Tags.OverlayData))
                {
                    Element el = e.GetSequenceElement(VrDictionary.Tags.OverlayData);
                    if (el.VM > 0)
                    {
                        return (el.GetValue(0) as Stream);
                    }
                }

                return null;
            }
            set
            {
                // If the element exists, the setter replaces its first value or appends to an
                // empty element. A new element is created only when the tag is missing.
                if (e.Exists(VrDictionary.Tags.OverlayData))
                {
                    Element el = e.GetSequenceElement(VrDictionary.Tags.OverlayData);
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
                    // The VR of a new element comes from OverlayBitsAllocated as read at set time.
                    // For example, 16 gives OW while 1 or 8 gives OB, so bits allocated has to be
                    // set before the pixel data for the choice to reflect it.
                    if (OverlayBitsAllocated > 8)
                        e.Add(new Element(VrDictionary.Tags.OverlayData, VR.OW, value));
                    else
                        e.Add(new Element(VrDictionary.Tags.OverlayData, VR.OB, value));
                }
            }
        }
        #endregion


        #endregion // IODs
    }
}
