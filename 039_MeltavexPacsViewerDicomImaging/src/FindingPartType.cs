using System;

namespace Meltavex.Pacs.ViewerDicomImaging {
    /// <summary>
    /// Type of data that will be returned when requesting a finding.
    /// </summary>
    [Flags]
    public enum FindingPartType {
        /// <summary>
        /// Do not return any data.
        /// </summary>
        None = 0x00,
        /// <summary>
        /// The center of the intensity field.
        /// </summary>
        Center = 0x01,
        /// <summary>
        /// The outline of the intensity field.
        /// </summary>
        Outline = 0x02,
        /// <summary>
        /// The induration and calcification fields.
        /// </summary>
        IndCalc = 0x04
    }
}
