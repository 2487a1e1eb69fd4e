namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// IOD for RT_Beams_Module
    /// </summary>
    public sealed class RTBeamsModuleIOD : IODLegacy
    {
        /// <summary>
        /// Constructs a new RT Beams Module IOD
        /// </summary>
        public RTBeamsModuleIOD()
        {
        }

        /// <summary>
        /// Constructs a new RT Beams Module IOD using an existing element list
        /// </summary>
        /// <param name="elist">an element list</param>
        public RTBeamsModuleIOD(ElementList elist)
            : base(elist)
        {
        }

        /// <summary>
        /// Gets or sets a Beam Sequence.
        /// </summary>
        public BeamSequenceIOD BeamSequence
        {
            get
            {
                // The first read inserts an empty Beam Sequence, so a read changes the list.
                if (!elist.Exists(VrDictionary.Tags.BeamSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.BeamSequence, VR.SQ));
                }

                // The beam wrapper edits the element stored in elist.
                return (new BeamSequenceIOD(elist.Get(VrDictionary.Tags.BeamSequence)));
            }
        }
    }
}
