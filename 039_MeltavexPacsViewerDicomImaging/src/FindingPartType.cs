using System;

namespace Meltavex.Pacs.ViewerDicomImaging {
    /// <summary>
    /// Type of data that will be returned when requesting a finding.
    /// Flag values are powers of two so parts can be combined, e.g. Center | Outline = 0x0003.
    /// </summary>
    [Flags]
    public enum FindingPartType {
        /// <summary>
        /// Do not return any data.
        /// </summary>
        None = 0x00,
        /// <summary>
        /// No finding part is chosen (the preference value for "show nothing").
        /// </summary>
        NoFinding = None,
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
        IndCalc = 0x04,
        /// <summary>
        /// Mass findings of a mammography CAD report.
        /// </summary>
        Mass = 0x08,
        /// <summary>
        /// Calcification findings of a mammography CAD report.
        /// </summary>
        Calcification = 0x10,
        /// <summary>
        /// The legend that counts the findings shown.
        /// </summary>
        Legend = 0x20,
        /// <summary>
        /// The finding's description text.
        /// </summary>
        Description = 0x40,
        /// <summary>
        /// The finding's interpretation.
        /// </summary>
        Interpretation = 0x80,
        /// <summary>
        /// The report's key images.
        /// </summary>
        KeyImages = 0x100
    }
}
