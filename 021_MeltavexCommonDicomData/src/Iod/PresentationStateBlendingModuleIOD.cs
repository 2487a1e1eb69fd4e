using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Presentation State Blending Module IOD
    /// Only used for GeIsd images
    /// </summary>
    public sealed class PresentationStateBlendingModuleIOD : IODLegacy
    {
        /// <summary>
        /// Starts from an empty element list.
        /// </summary>
        public PresentationStateBlendingModuleIOD()
        {
        }

        /// <summary>
        /// Wraps the given list. Getters and setters read and add elements in it.
        /// </summary>
        public PresentationStateBlendingModuleIOD(ElementList el)
            : base(el)
        {
        }

        /// <summary>
        /// Sequence of references to the blended image instances including colormap sequence.
        /// <para>One or more Items shall be present within sequence</para>
        /// <para>Note:  The attribute Colormap only applies to images which specify PALETTE COLOR for Photometric Interpretation.</para>
        /// </summary>
        /// <value>ReferencedInstanceIOD</value>
        public ReferencedInstanceIOD BlendingSequence
        {
            get
            {
                // Reading adds an empty SQ element when absent, so the tag appears in the list
                // after any read. The blended instances are added as items of that sequence.
                if (!elist.Exists(VrDictionary.Tags.BlendingSequence))
                    elist.Add(new Element(VrDictionary.Tags.BlendingSequence, VR.SQ));
                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.BlendingSequence));
            }
        }

        /// <summary>
        /// Position of the blended image
        /// <para>Defined Terms:							
        /// <para>BLUE IMAGE</para>							
        /// <para>GREEN IMAGE</para>							
        /// <para>RED IMAGE</para>						
        /// <para>	BLUE OVERLAY IMAGE</para>							
        ///	<para>GREEN OVERLAY IMAGE</para>							
        ///	<para>RED OVERLAY IMAGE</para></para>							
        /// </summary>
        /// <value>string</value>
        public string BlendingPosition
        {
            get
            {
                return GetString(VrDictionary.Tags.BlendingPosition);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // CS code naming the colour or overlay position of the blended image.
                SetString(VrDictionary.Tags.BlendingPosition, VR.CS, value);
            }
        }
        /// <summary>
        /// The Study Instance UID that is targeted to receive the structured reports contained in the supplemental presentation state attribute of the Study.
        /// </summary>
        /// <value>Uid</value>
        public Uid StudyInstanceUID
        {
            get
            {
                // Read and written as a Uid rather than as plain text.
                return GetUid(VrDictionary.Tags.StudyInstanceUid);
            }
            set
            {
                SetUid(VrDictionary.Tags.StudyInstanceUid, value);
            }
        }
        /// <summary>
        /// Sequence of references containing VOI LUTs that shall be used for rendering all frames of the images referenced within the sequence.
        /// </summary>
        /// <value>ReferencedInstanceIOD</value>
        public ReferencedInstanceIOD SoftcopyVoiLutSequence
        {
            get
            {
                // Added as an empty SQ on first read, like the other sequences in this module.
                if (!elist.Exists(VrDictionary.Tags.SoftcopyVoiLutSequence))
                    elist.Add(new Element(VrDictionary.Tags.SoftcopyVoiLutSequence, VR.SQ));
                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.SoftcopyVoiLutSequence));
            }
        }
        /// <summary>
        /// Sequence of references to the images to which this blending applies.
        /// </summary>
        /// <value>ReferencedInstanceIOD</value>
        public ReferencedInstanceIOD ReferencedImageSequence
        {
            get
            {
                // Added as an empty SQ on first read. It lists the images the blending applies to.
                if (!elist.Exists(VrDictionary.Tags.ReferencedImageSequence))
                    elist.Add(new Element(VrDictionary.Tags.ReferencedImageSequence, VR.SQ));
                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.ReferencedImageSequence));
            }
        }
        /// <summary>
        /// Relative opacity of the blended images.
        /// </summary>
        /// <value>FloatList</value>
        public FloatList RelativeOpacity
        {
            get
            {
                // Created as FL, so opacities are single-precision floats, one value per blended
                // image. Reading adds the element when absent.
                if (!elist.Exists(VrDictionary.Tags.RelativeOpacity))
                    elist.Add(new Element(VrDictionary.Tags.RelativeOpacity, VR.FL));
                return new FloatList(elist.Get(VrDictionary.Tags.RelativeOpacity));
            }
        }
        /// <summary>
        /// Sequence of references containing Spatial Registration IODs that may be used for spatial registration of MR or CT images within the sequence.
        /// </summary>
        /// <value>ReferencedInstanceIOD</value>
        public ReferencedInstanceIOD ReferencedSpatialRegistrationSequence
        {
            get
            {
                // Added as an empty SQ on first read. Its registration references are optional for
                // blending.
                if (!elist.Exists(VrDictionary.Tags.ReferencedSpatialRegistrationSequence))
                    elist.Add(new Element(VrDictionary.Tags.ReferencedSpatialRegistrationSequence, VR.SQ));
                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.ReferencedSpatialRegistrationSequence));
            }
        }
    }
}
