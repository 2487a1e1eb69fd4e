/*
 * Wraps a film box module's element list, exposing its instance number and the film box content
 * sequence.
 */
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;
using static Meltavex.Common.DicomData.VrDictionary;

namespace Meltavex.Common.DicomCommunications.Print 
{
    public sealed class FilmBoxModuleIOD : IODLegacy 
    {
        public FilmBoxModuleIOD(ElementList el) : base(el) {}
        public int InstanceNumber {
            get {return GetInteger(Tags.InstanceNumber);}
            set {SetInteger(Tags.InstanceNumber, value);}
        }

        /// <summary>
        /// If the content sequence doesn't exist, this will create one
        /// </summary>
        public FilmBoxContentSequenceIOD FilmBoxContentSequence {
            get {
                // A missing content sequence is added as an empty VR.SQ element. The tag then
                // always matches what the FilmBoxContentSequenceIOD constructor requires, so its
                // tag check passes.
                if (!elist.Exists(Tags.FilmBoxContentSequenceRetired)) {
                    elist.Add(new Element(Tags.FilmBoxContentSequenceRetired, VR.SQ));
                }
                return new FilmBoxContentSequenceIOD(elist.Get(Tags.FilmBoxContentSequenceRetired));
            }
        }
    }
}
