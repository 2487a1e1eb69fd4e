using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    /// <summary>
    /// Anatomic Region SQ class of attributes.
    /// </summary>
    public sealed class AnatomicRegionSequence : CodeSequenceMacroSequence
    {
        /// <summary>
        /// Returns this derived type so copies made by the base keep the anatomic-region type.
        /// </summary>
        protected override CodeSequenceMacroSequence CreateInstance()
        {
            return new AnatomicRegionSequence();
        }
    }
}
