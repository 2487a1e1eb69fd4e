namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// RT Ion Beams Module
    /// C.8.8.26.1 RT ION BEAMS MODULE
    /// </summary>
    public sealed class RTIONBeamsModuleIOD : IODLegacy
    {
        /// <summary>
        /// RTIONBeamsModuleIOD default constructor
        /// </summary>
        public RTIONBeamsModuleIOD() : base() { }

        /// <summary>
        /// RTIONBeamsModuleIOD constructor
        /// </summary>
        /// <param name="elist">Element list to use</param>
        public RTIONBeamsModuleIOD(ElementList elist) : base(elist) { }


        /// <summary>
        /// IonBeamSequence
        /// </summary>
        public IonBeamSequenceIOD IonBeamSequence
        {
            get 
            {
                // The ion beam sequence is created empty on first read, and beams are then added
                // through the returned wrapper.
                if (!elist.Exists(VrDictionary.Tags.IonBeamSequence))
                    elist.Add(new Element(VrDictionary.Tags.IonBeamSequence, VR.SQ));

                return new IonBeamSequenceIOD(elist.Get(VrDictionary.Tags.IonBeamSequence));
            }
        }

    

    }
}
