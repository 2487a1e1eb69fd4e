using System.Collections.Generic;


namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// A value representation dictionary.
    /// </summary>
    public sealed partial class VrDictionary : IVrDictionary
    {
        /// <summary>
        /// Dictionary of tags to value representations.
        /// </summary>
        private static Dictionary<Tags, VR> _dictionary;

        /// <summary>
        /// The dictionary of VRs.
        /// </summary>
        public Dictionary<Tags, VR>.Enumerator DictionaryEnumerator
        {
            // Returns a struct enumerator, so each get yields a fresh copy; it throws if the
            // static dictionary is modified while enumerating.
            get { return _dictionary.GetEnumerator(); }
        }
    }
}
