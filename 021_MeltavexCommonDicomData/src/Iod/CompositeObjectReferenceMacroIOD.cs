/*
 * Presents a composite object reference macro as typed views over the ElementList given to the
 * constructor, or one left to the IODLegacy base. Every property is read-only and follows one
 * pattern: if its tag is absent from elist, an empty element of a fixed VR is appended, then the
 * element for that tag is fetched and wrapped in a fresh IntegerList or sequence wrapper. Reading
 * any property can therefore grow the list by one element. Each property touches only its own tag,
 * so they can be used in any order.
 */
using Meltavex.Common.DicomData.Iod;
namespace Meltavex.Common.DicomData.Iod
{
    #region Using System
    using System;
    #endregion

    /// <summary>
    /// Class to handle DICOMObject Macros  DICOM Part 3 Section C.12.4 
    /// </summary>
    [Serializable]
    public sealed class CompositeObjectReferenceMacroIOD : IODLegacy
    {
        /// <summary>
        ///     Empty constructor for CompositeObjectReferenceMacroIOD
        /// </summary>
        public CompositeObjectReferenceMacroIOD()
        {
        }

        /// <summary>
        ///     Constructor for CompositeObjectReferenceMacroIOD a given elist
        /// </summary>
        /// <param name="elist">The ElementList to create it from</param>
        public CompositeObjectReferenceMacroIOD(ElementList elist)
            : base(elist)
        {
        }

        /// <summary>
        ///     The ReferencedFrameNumber value
        /// </summary>
        public IntegerList ReferencedFrameNumber
        {
            // Lazy creation: when the frame number tag is missing, an IS element is added first so
            // that elist.Get finds the tag; if the tag already exists, its element and VR are used
            // as they are and the IS here plays no part.
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ReferencedFrameNumber))
                {
                    elist.Add(new Element(VrDictionary.Tags.ReferencedFrameNumber, VR.IS));
                }

                return new IntegerList(elist.Get(VrDictionary.Tags.ReferencedFrameNumber));
            }
        }

        /// <summary>
        ///     The ReferencedSegmentNumber value
        /// </summary>
        public IntegerList ReferencedSegmentNumber
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ReferencedSegmentNumber))
                {
                    // Segment numbers are created as US, unlike frame numbers above, though both
                    // come back as an IntegerList.
                    elist.Add(new Element(VrDictionary.Tags.ReferencedSegmentNumber, VR.US));
                }

                return new IntegerList(elist.Get(VrDictionary.Tags.ReferencedSegmentNumber));
            }
        }

        /// <summary>
        ///     The ReferencedSOPSequence value
        /// </summary>
        public ReferencedInstanceIOD ReferencedSOPSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ReferencedSopSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ReferencedSopSequence, VR.SQ));
                }

                // Each read builds a new ReferencedInstanceIOD around the stored SQ element, so
                // two reads give two separate wrapper objects.
                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.ReferencedSopSequence));
            }
        }

        /// <summary>
        ///     The ReferencedRealWorldValueMappingInstanceSequence value
        /// </summary>
        public ReferencedRealWorldValueMappingInstanceSequenceIOD ReferencedRealWorldValueMappingInstanceSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ReferencedRealWorldValueMappingInstanceSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ReferencedRealWorldValueMappingInstanceSequence, VR.SQ));
                }

                return new ReferencedRealWorldValueMappingInstanceSequenceIOD(elist.Get(VrDictionary.Tags.ReferencedRealWorldValueMappingInstanceSequence));
            }
        }

        /// <summary>
        ///     The IconImageSequence value
        /// </summary>
        public IconImageSequenceIOD IconImageSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.IconImageSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.IconImageSequence, VR.SQ));
                }

                // The icon sequence follows the same add-if-absent rule, so merely inspecting it
                // leaves an empty SQ element in elist.
                return new IconImageSequenceIOD(elist.Get(VrDictionary.Tags.IconImageSequence));
            }
        }

        /// <summary>
        ///     The ReferencedWaveformChannels value
        /// </summary>
        public IntegerList ReferencedWaveformChannels
        {
            get
            {
                // Waveform channels, like segment numbers, are created with VR US when absent.
                if (!elist.Exists(VrDictionary.Tags.ReferencedWaveformChannels))
                {
                    elist.Add(new Element(VrDictionary.Tags.ReferencedWaveformChannels, VR.US));
                }

                return new IntegerList(elist.Get(VrDictionary.Tags.ReferencedWaveformChannels));
            }
        }
    }
}
