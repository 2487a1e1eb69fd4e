/*
 * A code sequence whose CreateInstance makes Clone return a
 * ReasonForRequestedProcedureCodeSequence.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public sealed class ReasonForRequestedProcedureCodeSequence : CodeSequenceMacroSequence
    {
        protected override CodeSequenceMacroSequence CreateInstance()
        {
            return new ReasonForRequestedProcedureCodeSequence();
        }
    }
}
