using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Copies the technical information on the state and relationship of the structured display to images in other SOP Instances.
    /// </summary>
    /// 
    public sealed class PresentationStateModuleIOD : IODLegacy
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref='PresentationStateModuleIOD' />.
        /// </summary>
        ///
        public PresentationStateModuleIOD() : base()
        {
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref='PresentationStateModuleIOD' />.
        /// </summary>
        /// <param name="el">An <see cref='ElementList'/> which represents the Dicom Attributes for the instance.</param>
        public PresentationStateModuleIOD(ElementList el) : base(el)
        {
        }


        /// <summary>
        /// Instance Number.
        /// VR: IS
        /// VM: 1
        /// Type:  1
        /// A number that identifies this SOP Instance, intended to be uniquely assigned within a Series.
        /// </summary>
        public int InstanceNumber
        {
            get
            {
                return GetInteger(VrDictionary.Tags.InstanceNumber);
            }
            set
            {
                SetInteger(VrDictionary.Tags.InstanceNumber, value);
            }
        }

        /// <summary>
        /// Content Label.
        /// VR: CS
        /// VM: 1
        /// Type:  1
        /// Content Description label for the Presentation State.
        /// </summary>
        public string ContentLabel
        {
            get
            {
                return GetString(VrDictionary.Tags.ContentPresentationLabel);
            }
            set
            {
                // Null is rejected, but an empty string passes through and is stored as given.
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.ContentPresentationLabel, VR.CS, value);
            }
        }



        /// <summary>
        /// Content Description.
        /// VR: LO
        /// VM: 1-n
        /// Type:  2
        /// Label of the content item.
        /// </summary>
        public string ContentDescription
        {
            get
            {
                return GetString(VrDictionary.Tags.ContentPresentationDescription);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.ContentPresentationDescription, VR.LO, value);
            }
        }


        /// <summary>
        /// Presentation Creation Date.
        /// VR: DA
        /// VM: 1
        /// Type:  1
        /// Date the content of the Presentation State was created.
        /// </summary>
        public DateTime PresentationCreationDate
        {
            get
            {
                return GetDate(VrDictionary.Tags.PresentationCreationDate);
            }
            set
            {
                SetDate(VrDictionary.Tags.PresentationCreationDate, value);

            }
        }


        /// <summary>
        /// Presentation Creation Time
        /// VR: TM
        /// VM: 1
        /// Type:  1
        /// Time the content of the Presentation State was created.
        /// </summary>
        public DateTime PresentationCreationTime
        {
            get
            {
                return GetTime(VrDictionary.Tags.PresentationCreationTime);
            }
            set
            {
                SetTime(VrDictionary.Tags.PresentationCreationTime, value);

            }
        }

        /// <summary>
        /// combines Presentation Creation Date and Presentation Creation Time
        /// </summary>
        public DateTime PresentationCreationDateTime
        {
            get
            {
                // The result depends on both the date and the time tags; if either one is absent,
                // the outcome is whatever GetCombinedDateTime does with a missing part.
                return GetCombinedDateTime(VrDictionary.Tags.PresentationCreationDate, VrDictionary.Tags.PresentationCreationTime);
            }
            set
            {
                // The same DateTime value is written to both tags: the date part goes to the DA
                // tag and the time part goes to the TM tag, so any date or time set on its own
                // earlier is overwritten.
                SetDate(VrDictionary.Tags.PresentationCreationDate, value);
                SetTime(VrDictionary.Tags.PresentationCreationTime, value);
            }
        }


        /// <summary>
        /// Content Creator's Name.
        /// VR: PN
        /// VM: 1
        /// Type:  2
        /// Name of the person creating the content.
        /// </summary>
        public PersonName ContentCreatorsName
        {
            get
            {
                return GetPersonName(VrDictionary.Tags.PresentationCreatorsName);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                // Only FullName is stored, so any other state held by the PersonName object is
                // lost on write.
                SetString(VrDictionary.Tags.PresentationCreatorsName, VR.PN, value.FullName);
            }
        }




        /// <summary>
        /// Referenced Series.
        /// Type:  2
        /// Sequence that references the source DICOM image for the composite Presentation State.
        /// </summary>
        public SequenceIOD<PSReferencedSeriesIOD> ReferencedSeriesSequence
        {
            get
            {
                // The getter adds an empty SQ element when the tag is missing, so merely reading
                // this property changes the attribute list.
                if (!elist.Exists(VrDictionary.Tags.ReferencedSeriesSequence))
                    elist.Add(new Element(VrDictionary.Tags.ReferencedSeriesSequence, VR.SQ));

                // The existence check uses elist but the read uses BaseElementList; the two are
                // expected to refer to the same list, otherwise the element just added would not
                // be found here.
                return new SequenceIOD<PSReferencedSeriesIOD>(BaseElementList.Get(VrDictionary.Tags.ReferencedSeriesSequence), 0);
            }
        }


        /// <summary>
        /// Shutter Presentation Value.
        /// VR: US
        /// VM: 1
        /// Type:  1C
        /// Luminance of the shutter envelope display in P-Values.
        /// Required if shutters are present within the Presentation State.
        /// </summary>
        public int ShutterPresentationValue
        {
            get
            {
                // The value is read as an unsigned short, so it falls in the range 0 to 65535 even
                // though the property type is int.
                return GetUShort(VrDictionary.Tags.ShutterPresentationValue);
            }
            set
            {
                // The int is passed without a cast here, whereas the shutter module casts it to
                // short first.
                SetUShort(VrDictionary.Tags.ShutterPresentationValue, value);
            }
        }


        /// <summary>
        /// Mask Subtraction Sequence.
        /// Type:  1C
        /// Specifies whether masking is applied to an image.
        /// Required if the image does not already exist.
        /// </summary>
        public MaskSubtractionSequenceIOD MaskSubtractionSequence
        {
            get
            {
                // Reading creates an empty mask subtraction sequence if none exists, so a Type 1C
                // sequence can appear in output just because it was read.
                if (!elist.Exists(VrDictionary.Tags.MaskSubtractionSequence))
                    elist.Add(new Element(VrDictionary.Tags.MaskSubtractionSequence, VR.SQ));

                return new MaskSubtractionSequenceIOD(elist.Get(VrDictionary.Tags.MaskSubtractionSequence));
            }
        }


        /// <summary>
        /// Recommended Viewing Mode.
        /// VR: CS
        /// VM: 1
        /// Type:  1C
        /// Indicates whether the VOI LUT is recommended for grayscale or color display.
        /// Required if the image does not already exist.
        /// </summary>
        public string RecommendedViewingMode
        {
            get
            {
                return GetString(VrDictionary.Tags.RecommendedViewingMode);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.RecommendedViewingMode, VR.CS, value);
            }
        }
    }
}
