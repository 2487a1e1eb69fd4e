namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// RT Ion Tolerance Tables Module
    /// C.8.8.27.1 RT ION TOLERANCE TABLES MODULE
    /// </summary>
    public sealed class RTIONToleranceTablesModuleIOD : IODLegacy
    {
        /// <summary>
        /// RTIONToleranceTablesModuleIOD default constructor
        /// </summary>
        public RTIONToleranceTablesModuleIOD() : base() { }

        /// <summary>
        /// RTIONToleranceTablesModuleIOD constructor
        /// </summary>
        /// <param name="elist">Element list to use</param>
        public RTIONToleranceTablesModuleIOD(ElementList elist) : base(elist) { }

        /// <summary>
        /// IonToleranceTableSequence
        /// </summary>
        public IonToleranceTableSequenceIOD IonToleranceTableSequence
        {
            get {
                // The tolerance table sequence is added empty on first read and is shared with
                // later wrappers through the element list.
                if (!elist.Exists(VrDictionary.Tags.IonToleranceTableSequence))
                    elist.Add(new Element(VrDictionary.Tags.IonToleranceTableSequence, VR.SQ));

                return new IonToleranceTableSequenceIOD(elist.Get(VrDictionary.Tags.IonToleranceTableSequence));
            }
        } // end property
    }
}
