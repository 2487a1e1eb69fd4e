/*
 * Finds the value representation for a DICOM tag in _dictionary, which is keyed by Tags; the uint
 * overloads cast the raw tag first.
 */
using System.Collections.Generic;

namespace Meltavex.Common.DicomData
{
    public sealed partial class VrDictionary : IVrDictionary
    {
        public bool Exists(uint tag)
        {
            return _dictionary.ContainsKey((Tags)tag);
        }

        /// <summary>
        /// The lookup is unguarded here, so check unknown tags with Exists first.
        /// </summary>
        public Meltavex.Common.DicomData.VR Vr(uint tag)
        {
            return _dictionary[(Tags)tag];
        }

        public Meltavex.Common.DicomData.VR Vr(Tags tag)
        {
            return _dictionary[tag];
        }
    }
}
