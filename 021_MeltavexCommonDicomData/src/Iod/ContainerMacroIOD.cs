using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod
{
    #region Using System

    using System;

    #endregion

    /// <summary>
    ///     Class to handle DICOM Container Macro, Part 3 Section C.17.5.1
    /// </summary>
    [Serializable]
    public sealed class ContainerMacroIOD : IODLegacy
    {
        /// <summary>
        ///     Empty constructor for ContainerMacroIOD
        /// </summary>
        public ContainerMacroIOD()
        {}

        /// <summary>
        ///     Constructor for ContainerMacroIOD a given ElementList
        /// </summary>
        /// <param name="elist">The ElementList to create it from</param>
        public ContainerMacroIOD(ElementList elist)
            : base(elist)
        {}

        /// <summary>
        ///     The ContinuityOfContent value
        /// </summary>
        public string ContinuityOfContent
        {
            get
            {
                return GetString(VrDictionary.Tags.ContinuityOfContent);
            }
            set
            {
                // No null check; written as CS.
                SetString(VrDictionary.Tags.ContinuityOfContent, VR.CS, value);
            }
        }

        /// <summary>
        ///     The ContentTemplateSequence value
        /// </summary>
        public ContentTemplateSequenceIOD ContentTemplateSequence
        {
            get
            {
                // Reading this property inserts an empty Content Template Sequence, so it also
                // changes elist.
                if (!elist.Exists(VrDictionary.Tags.ContentTemplateSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ContentTemplateSequence, VR.SQ));
                }

                // The ContentTemplateSequenceIOD constructor rejects any other tag, which this tag
                // always satisfies.
                return new ContentTemplateSequenceIOD(elist.Get(VrDictionary.Tags.ContentTemplateSequence));
            }
        }
    }
}
