using System;
namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Enum for 
    /// Whether the Patient was wholly present and the sole subject of the acquisition. 
    /// If the examination that created this data set has consisted of multiple body parts 
    /// or several passes were made dynamically there is a chance that a study with a single 
    /// body part in the Modules specifying body part had other body area or image views 
    /// included in it. Whether these other passes were made or other body area relevant or not
    /// is mentioned here. This doesn't say whether they were included in the same study on the 
    /// same device.
    /// </summary>
    public enum PatientExaminationCharacteristics
    {
        /// <summary>
        /// Only two values are defined; PRIMARY is 0, so it is also the default for an unset field.
        /// </summary>
        PRIMARY,
        /// <summary>
        /// The summary above gives no direct mapping from either value to the two cases it
        /// describes.
        /// </summary>
        SECONDARY
    }
}
