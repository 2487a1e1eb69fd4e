/*
 * A code sequence whose CreateInstance makes Clone return a ProcedureCodeSequence.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public sealed class ProcedureCodeSequence : CodeSequenceMacroSequence
    {
        protected override CodeSequenceMacroSequence CreateInstance()
        {
            return new ProcedureCodeSequence();
        }
    }
}
