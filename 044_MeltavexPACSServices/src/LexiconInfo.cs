/*
 * Exposes Lexicon as a data-contract type that adds only an explicit, empty parameterless
 * constructor.
 */
namespace Meltavex.PACS.Services
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    [Serializable]
    public class LexiconInfo : Lexicon
    {
        public LexiconInfo()
        {
            // This is intentionally empty
        }
    }
}
