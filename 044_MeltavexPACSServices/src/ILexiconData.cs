/*
 * Declares reading lexicons by modality and inserting, updating or deleting them by integer ID,
 * with no WCF attributes.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    public interface ILexiconData
    {
        List<LexiconInfo> ReadLexicons(string modality);
        void InsertLexicon(Lexicon lexicon);
        void UpdateLexicon(Lexicon lexicon);
        void DeleteLexicon(int lexiconID);
    }
}
