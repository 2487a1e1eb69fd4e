/*
 * Keeps a list of unique, non-empty strings for each modality in a hashtable keyed by the modality
 * string. Looking up a modality that is not yet stored creates an empty list for it. Adding and
 * removing text both go through that lookup. LexiconValues flattens every list into modality/value
 * pairs and can rebuild the whole table from such pairs, replacing its previous contents.
 */
namespace Meltavex.Applications.PacsViewer.AppCore.Options {
    public class LexiconPreferences : PreferencesBase {
        /// <summary>
        /// Maps each modality string to an ArrayList of strings, with initial capacity 20 and load
        /// factor 1.
        /// </summary>
        private System.Collections.Hashtable lexicon = new System.Collections.Hashtable(20, 1f);
        public LexiconPreferences() { }

        public System.Collections.ArrayList GetLexiconForModality(string modality) {
            // The Hashtable indexer returns null for a key that is absent, which leads to the
            // create branch; a null modality key makes the indexer throw.
            System.Collections.ArrayList modalityLexicon = (System.Collections.ArrayList)lexicon[modality];
            if (modalityLexicon != null) {
                return modalityLexicon;
            } else {
                modalityLexicon = new System.Collections.ArrayList();
                // The list is stored before it is returned, so callers get the live list and their
                // changes land in the table.
                lexicon[modality] = modalityLexicon;
                return modalityLexicon;
            }

        }

        public void AddTextToLexicon(string modality, string value) {
            // Empty strings are ignored, and a null value throws on Length.
            if (value.Length > 0) {
                System.Collections.ArrayList modalityLexicon = GetLexiconForModality(modality);
                // Contains uses string equality, so an exact (case-sensitive) duplicate is not
                // added twice.
                if (!modalityLexicon.Contains(value))
                    modalityLexicon.Add(value);
            }
        }

        public void RemoveTextFromLexicon(string modality, string value) {
            // Removing from an unknown modality still creates an empty list for it, which adds no
            // pairs to LexiconValues.
            System.Collections.ArrayList modalityLexicon = GetLexiconForModality(modality);
            if (modalityLexicon.Contains(value))
                modalityLexicon.Remove(value);
        }

        public LexiconValue[] LexiconValues {
            get {

                // The first pass only counts entries so the result array can be sized exactly.
                int numValues = 0;
                System.Collections.IDictionaryEnumerator e = lexicon.GetEnumerator();
            while (e.MoveNext()) {
                    numValues += ((System.Collections.ArrayList)e.Value).Count;
                }


                LexiconValue[] values = new LexiconValue[numValues];
                // Rewinds the same enumerator for the fill pass; the table is not modified between
                // the passes, so the count matches the number written.
                e.Reset();

                int p = 0;
            while (e.MoveNext()) {
                    string modality = (string)e.Key;
                foreach (string val in (System.Collections.ArrayList)e.Value) {
                        values[p++] = new LexiconValue(modality, val);
                    }
                }
            return values;
            }
            set {
                // Assignment replaces everything, so any modality missing from the new array is
                // dropped.
                lexicon.Clear();

                string prevModality = "";
                System.Collections.ArrayList modalityList = null;
            foreach (LexiconValue val in value) {
                // The list is fetched again only when the modality changes. For interleaved input
                // such as CT, MR, CT, the second CT lookup returns the existing CT list, so no
                // values are lost.
                if (modalityList == null || val.Modality != prevModality) {
                        modalityList = GetLexiconForModality(val.Modality);
                    prevModality = val.Modality;
                }
                // Unlike AddTextToLexicon, this path neither skips empty strings nor drops
                // duplicates.
                modalityList.Add(val.Value);
            }
        }

        }
    }

    /// <summary>
    /// A modality/value pair that LexiconValues produces when read and consumes when set.
    /// </summary>
    public class LexiconValue {
        public string Modality;
        public string Value;
        public LexiconValue() { }
        public LexiconValue(string modality, string value) {
            this.Value = value;
            this.Modality = modality;
        }
    }
}
