/*
 * Exposes the multi-frame module: the number of frames and the frame increment pointer, each with
 * a Has property that tests presence without changing the list. FrameIncrementPointer adds an
 * empty AT element when it is absent and wraps it in a TagList, so reading it alters the data set.
 * Unlike the other module classes here, this one is not sealed.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    public class MultiFrameModuleIOD : IODLegacy
    {
        public MultiFrameModuleIOD()
            : base()
        {
        }
        public MultiFrameModuleIOD(ElementList el)
            : base(el)
        {
        }

        public bool HasNumberOfFrames
        {
            get
            {
                return (BaseElementList.Exists(VrDictionary.Tags.NumberOfFrames));
            }
        }
        public Int32 NumberOfFrames
        {
            get
            {
                return (GetInteger(VrDictionary.Tags.NumberOfFrames));
            }
            set
            {
                SetInteger(VrDictionary.Tags.NumberOfFrames, value);
            }
        }

        public bool HasFrameIncrementPointer
        {
            get
            {
                return (BaseElementList.Exists(VrDictionary.Tags.FrameIncrementPointer));
            }
        }
        /// <summary>
        /// AT means each stored value is an attribute tag, so the element is exposed through
        /// TagList rather than as a number or string.
        /// </summary>
        public TagList FrameIncrementPointer
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.FrameIncrementPointer))
                {
                    elist.Add(new Element(VrDictionary.Tags.FrameIncrementPointer, VR.AT));
                }
                return (new TagList(elist.Get(VrDictionary.Tags.FrameIncrementPointer)));
            }
        }

    }
}
