/*
 * Exposes a frame's laterality string and passes the same element list on for its general anatomy
 * fields.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class FrameAnatomyMacroIOD : IODLegacy
    {
        public string FrameLaterality { get { return GetString(VrDictionary.Tags.FrameLaterality); } }

        public GeneralAnatomyIOD GeneralAnatomy { get { return new GeneralAnatomyIOD(BaseElementList); } }
    }
}
