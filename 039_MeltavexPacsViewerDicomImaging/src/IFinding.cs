using System;

namespace Meltavex.Pacs.ViewerDicomImaging {
    /// <summary>
    /// Flags, so statistics can be combined; each value is a distinct bit, e.g. Min | Max = 6.
    /// </summary>
    [Flags]
	public enum RoiStat {
		None = 0,
        Average = 1,
        Min = 2,
		Max = 4,
		Median = 8,
		StDev = 16,
		Count = 32,
        Area = 64
	}

    // get a snapshot of a finding of a certain type and name
    public interface IFinding {
        string Type { get; }
        string Name { get; }

        /// <summary>
        /// Measurements come from the moment the snapshot was taken.
        /// </summary>
        FindingMeasurement [] Measurements { get; }
    }
}
