/*
 * Wraps the Media Installed Sequence element as a sequence IOD, either as a new element with that
 * tag or around an existing element.
 */
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
    public class MediaInstalledSequenceIOD : SQIOD
    {
        public MediaInstalledSequenceIOD()
            : base(VrDictionary.Tags.MediaInstalledSequence)
        {
        }

        public MediaInstalledSequenceIOD(Element e)
            : base(e)
        {
        }
    }

}
