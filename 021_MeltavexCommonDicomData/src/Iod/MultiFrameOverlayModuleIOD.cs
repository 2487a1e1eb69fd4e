/*
 * Exposes the multi-frame overlay attributes. The number of frames in the overlay is read and
 * written as an integer. The image frame origin is a US element, created empty when missing and
 * wrapped in an IntegerList.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class MultiFrameOverlayModuleIOD : IODLegacy
    {
        public MultiFrameOverlayModuleIOD()
            : base()
        {
        }
        public MultiFrameOverlayModuleIOD(ElementList el)
            : base(el)
        {
        }

        public Int32 NumberOfFramesInOverlay
        {
            get
            {
                return (GetInteger(VrDictionary.Tags.NumberOfFramesInOverlay));
            }
            set
            {
                SetInteger(VrDictionary.Tags.NumberOfFramesInOverlay, value);
            }
        }
        /// <summary>
        /// Reading this property adds the ImageFrameOrigin element when the list lacks it.
        /// </summary>
        public IntegerList ImageFrameOrigin
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ImageFrameOrigin))
                {
                    elist.Add(new Element(VrDictionary.Tags.ImageFrameOrigin, VR.US));
                }
                return (new IntegerList(elist.Get(VrDictionary.Tags.ImageFrameOrigin)));
            }
        }
    }
}
