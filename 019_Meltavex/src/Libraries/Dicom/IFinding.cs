using System;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Interface for passing information from findings detections system (provided by third party) to the viewer.
    /// </summary>
    public interface IFinding
    {
        /// <summary>
        /// Gets finding type.
        /// </summary>
        string Type { get; }

        /// <summary>
        /// Gets finding name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets measurement collection
        /// </summary>
        FindingMeasurement[] Measurements { get; }
    }
}
