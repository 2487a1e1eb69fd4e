/*
 * Serializable record for one atlas item: an anatomic area, three structure labels and a volume.
 * The constructor starts every label as an empty string and the volume as null.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing.Models.Annotations
{
    [Serializable]
    public class AtlasItemDefinition
    {
        /// <summary>
        /// Labels start empty rather than null, so callers can read them without a null check. Only
        /// Volume starts null.
        /// </summary>
        public AtlasItemDefinition()
        {
            AnatomicArea = String.Empty;
            PrimaryStructure = String.Empty;
            SecondaryStructure = String.Empty;
            TertiaryStructure = String.Empty;
            Volume = null;
        }


        /// <summary>
        /// Gets or sets the anatomic area.
        /// </summary>
        public string AnatomicArea { get; set; }

        public string PrimaryStructure { get; set; }

        public string SecondaryStructure { get; set; }

        public string TertiaryStructure { get; set; }

        public BitStreamSystem Volume { get; set; }
    }
}
