/*
 * Wraps a shared element list to read and write the series modality as a CS string, refusing null
 * on write.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Summary description for OphthalmicPhotographySeriesModuleIOD.
    /// </summary>
    public sealed class OphthalmicPhotographySeriesModuleIOD : IODLegacy
    {
        public OphthalmicPhotographySeriesModuleIOD()
        {
        }

        public OphthalmicPhotographySeriesModuleIOD(ElementList el)
            : base(el)
        {

        }

        public string Modality
        {
            get
            {
                return GetString(VrDictionary.Tags.Modality);
            }
            set
            {
                // Null throws before SetString runs, which leaves any stored modality as it was.
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.Modality, VR.CS, value);
            }
        }

    }
}
