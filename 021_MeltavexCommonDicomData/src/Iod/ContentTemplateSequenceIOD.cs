using Meltavex.Common.DicomData.Iod;
namespace Meltavex.Common.DicomData.Iod
{
    #region Using System
    using System;
    #endregion

    /// <summary>
    ///     Content Template Sequence
    /// </summary>
    [Serializable]
    public sealed class ContentTemplateSequenceIOD : SQIOD
    {
        /// <summary>
        /// The minimal elements you're going to need to create this object
        /// </summary>
        public ContentTemplateSequenceIOD()
            : base(VrDictionary.Tags.ContentTemplateSequence)
        {
        }

        /// <summary>
        ///     Creates the sequence from an existing Content Template Sequence element
        /// </summary>
        public ContentTemplateSequenceIOD(Element e)
            : base(e)
        {
            // The base constructor has already run before this null test.
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Any element without the Content Template Sequence tag is rejected.
            if (e.Tag != VrDictionary.Tags.ContentTemplateSequence)
            {
                throw new ApplicationException("Invalid Element for Content Template Sequence");
            }
        }

        /// <summary>
        /// Unique identification of the Mapping Resource used to maintain the identification. 
        /// Note: If the mapping resource is the DICOM controlled terminology defined in CID7021 then this attribute shall have a value of DCMR.
        /// </summary>
        public string MappingResource
        {
            get
            {
                return GetString(VrDictionary.Tags.MappingResource);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Per the summary this is DCMR for the standard DICOM terminology, but any CS
                // value is accepted here.
                SetString(VrDictionary.Tags.MappingResource, VR.CS, value);
            }
        }

        /// <summary>
        /// Identifier of the TID used to create the content of the document.
        /// </summary>
        public string TemplateIdentifier
        {
            get
            {
                return GetString(VrDictionary.Tags.TemplateIdentifier);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // The template id is written as CS text, not as a number.
                SetString(VrDictionary.Tags.TemplateIdentifier, VR.CS, value);
            }
        }
    }
}
