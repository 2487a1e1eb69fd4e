/*
 * Represents one functional groups item of a multi-frame image, giving access to ten macro
 * sequences such as pixel measures, frame content, plane position and orientation, derivation and
 * VOI LUT. Each sequence has a pair of members. A HasX property only tests whether the tag exists.
 * An X property adds an empty SQ element to BaseElementList when the tag is missing, then wraps it
 * in a SequenceIOD of the matching item type. Callers that must leave the data set unchanged
 * should test HasX before reading X.
 */
namespace Meltavex.Common.DicomData.Iod
{
    public sealed class MultiFrameFunctionalGroupsMacroModuleIOD : IODLegacy
    {
        /// <summary>
        /// Tests presence only; unlike PixelMeasuresSequence, it never adds the tag.
        /// </summary>
        public bool HasPixelMeasuresSequence
        {
            get
            {
                return (Exists(VrDictionary.Tags.PixelMeasuresSequence));
            }
        }
        /// <summary>
        /// Adding the empty SQ element first guarantees that BaseElementList.Get returns an
        /// element. The second argument, 0, is passed as-is, as in every sequence getter of this
        /// class.
        /// </summary>
        public SequenceIOD<PixelMeasuresIOD> PixelMeasuresSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.PixelMeasuresSequence))
                {
                    this.BaseElementList.Add(new Element(VrDictionary.Tags.PixelMeasuresSequence, VR.SQ));
                }
                return (new SequenceIOD<PixelMeasuresIOD>(BaseElementList.Get(VrDictionary.Tags.PixelMeasuresSequence), 0));
            }
        }

        public bool HasFrameContentSequence
        {
            get
            {
                return (Exists(VrDictionary.Tags.FrameContentSequence));
            }
        }
        /// <summary>
        /// Same create-if-missing-then-wrap steps, with items read as FrameContentIOD.
        /// </summary>
        public SequenceIOD<FrameContentIOD> FrameContentSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.FrameContentSequence))
                {
                    this.BaseElementList.Add(new Element(VrDictionary.Tags.FrameContentSequence, VR.SQ));
                }
                return (new SequenceIOD<FrameContentIOD>(BaseElementList.Get(VrDictionary.Tags.FrameContentSequence), 0));
            }
        }

        public bool HasPlanePositionSequence
        {
            get
            {
                return (Exists(VrDictionary.Tags.PlanePositionSequence));
            }
        }
        /// <summary>
        /// Items are read as PlanePositionIOD; reading this property adds the tag when it is
        /// absent.
        /// </summary>
        public SequenceIOD<PlanePositionIOD> PlanePositionSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.PlanePositionSequence))
                {
                    this.BaseElementList.Add(new Element(VrDictionary.Tags.PlanePositionSequence, VR.SQ));
                }
                return (new SequenceIOD<PlanePositionIOD>(BaseElementList.Get(VrDictionary.Tags.PlanePositionSequence), 0));
            }
        }

        public bool HasPlaneOrientationSequence
        {
            get
            {
                return (Exists(VrDictionary.Tags.PlaneOrientationSequence));
            }
        }
        /// <summary>
        /// Items are read as PlaneOrientationIOD; it is paired with HasPlaneOrientationSequence for
        /// presence checks that leave the list unchanged.
        /// </summary>
        public SequenceIOD<PlaneOrientationIOD> PlaneOrientationSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.PlaneOrientationSequence))
                {
                    this.BaseElementList.Add(new Element(VrDictionary.Tags.PlaneOrientationSequence, VR.SQ));
                }
                return (new SequenceIOD<PlaneOrientationIOD>(BaseElementList.Get(VrDictionary.Tags.PlaneOrientationSequence), 0));
            }
        }

        public bool HasReferencedImageSequence
        {
            get
            {
                return (Exists(VrDictionary.Tags.ReferencedImageSequence));
            }
        }
        /// <summary>
        /// Items are read as ReferencedImageIOD, using the same lazy creation as the other
        /// sequences here.
        /// </summary>
        public SequenceIOD<ReferencedImageIOD> ReferencedImageSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.ReferencedImageSequence))
                {
                    this.BaseElementList.Add(new Element(VrDictionary.Tags.ReferencedImageSequence, VR.SQ));
                }
                return (new SequenceIOD<ReferencedImageIOD>(BaseElementList.Get(VrDictionary.Tags.ReferencedImageSequence), 0));
            }
        }

        public bool HasDerivationImageSequence
        {
            get
            {
                return (Exists(VrDictionary.Tags.DerivationImageSequence));
            }
        }
        /// <summary>
        /// Items are read as DerivationImageIOD, using the same lazy creation as the other
        /// sequences here.
        /// </summary>
        public SequenceIOD<DerivationImageIOD> DerivationImageSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.DerivationImageSequence))
                {
                    this.BaseElementList.Add(new Element(VrDictionary.Tags.DerivationImageSequence, VR.SQ));
                }
                return (new SequenceIOD<DerivationImageIOD>(BaseElementList.Get(VrDictionary.Tags.DerivationImageSequence), 0));
            }
        }

        /// <summary>
        /// Despite the property name, presence is tested on the CardiacTriggerSequence tag, the
        /// same tag that the getter below creates and wraps.
        /// </summary>
        public bool HasCardiacSynchronizationSequence
        {
            get
            {
                return (Exists(VrDictionary.Tags.CardiacTriggerSequence));
            }
        }
        /// <summary>
        /// Items are read as CardiacSynchronizationMacroIOD, while the element stored and created
        /// under this property is the CardiacTriggerSequence tag.
        /// </summary>
        public SequenceIOD<CardiacSynchronizationMacroIOD> CardiacSynchronizationSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.CardiacTriggerSequence))
                {
                    this.BaseElementList.Add(new Element(VrDictionary.Tags.CardiacTriggerSequence, VR.SQ));
                }
                return (new SequenceIOD<CardiacSynchronizationMacroIOD>(BaseElementList.Get(VrDictionary.Tags.CardiacTriggerSequence), 0));
            }
        }

        public bool HasFrameAnatomySequence
        {
            get
            {
                return (Exists(VrDictionary.Tags.FrameAnatomySequence));
            }
        }
        /// <summary>
        /// Items are read as FrameAnatomyMacroIOD; the tag is added empty if absent.
        /// </summary>
        public SequenceIOD<FrameAnatomyMacroIOD> FrameAnatomySequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.FrameAnatomySequence))
                {
                    this.BaseElementList.Add(new Element(VrDictionary.Tags.FrameAnatomySequence, VR.SQ));
                }
                return (new SequenceIOD<FrameAnatomyMacroIOD>(BaseElementList.Get(VrDictionary.Tags.FrameAnatomySequence), 0));
            }
        }

        public bool HasPixelValueTransformationSequence
        {
            get
            {
                return (Exists(VrDictionary.Tags.PixelValueTransformationSequence));
            }
        }
        /// <summary>
        /// Items are wrapped as RescaleMacroIOD, so each entry of the pixel value transformation
        /// sequence is read through the rescale macro accessors.
        /// </summary>
        public SequenceIOD<RescaleMacroIOD> PixelValueTransformationSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.PixelValueTransformationSequence))
                {
                    this.BaseElementList.Add(new Element(VrDictionary.Tags.PixelValueTransformationSequence, VR.SQ));
                }
                return (new SequenceIOD<RescaleMacroIOD>(BaseElementList.Get(VrDictionary.Tags.PixelValueTransformationSequence), 0));
            }
        }

        public bool HasFrameVOILUTSequence
        {
            get
            {
                return (Exists(VrDictionary.Tags.FrameVoiLutSequence));
            }
        }
        /// <summary>
        /// Uses the FrameVoiLutSequence tag and wraps each item as a VOILUTModuleIOD.
        /// </summary>
        public SequenceIOD<VOILUTModuleIOD> FrameVOILUTSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.FrameVoiLutSequence))
                {
                    this.BaseElementList.Add(new Element(VrDictionary.Tags.FrameVoiLutSequence, VR.SQ));
                }
                return (new SequenceIOD<VOILUTModuleIOD>(BaseElementList.Get(VrDictionary.Tags.FrameVoiLutSequence), 0));
            }
        }

        /// <summary>
        /// This is the only constructor. Unlike the other modules here, there is no ElementList
        /// overload, so an instance starts from whatever the IODLegacy default constructor sets up.
        /// </summary>
        public MultiFrameFunctionalGroupsMacroModuleIOD()
            : base()
        {
        }

    }
}
