/*
 * Physical units for a measured value, stored as fixed ushort codes in plain, per-second, squared
 * and cubed forms.
 */
namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Physical units of a measured value.
    /// </summary>
    public enum UnitType : ushort
    {
        Unknown = 0,
        Percent = 1,
        Decibels = 2,
        Centimeters = 3,
        Seconds = 4,
        Hertz = 5,
        DecibelsPerSecond = 6,
        CentimetersPerSecond = 7,
        CentimetersSquared = 8,
        CentimetersSquaredPerSecond = 9,
        CentimetersCubed = 10,
        CentimetersCubedPerSecond = 11,
        Degrees = 12,
        /// <summary>
        /// No member uses the code 13, so Degrees and MillimetersOfMercury are not consecutive
        /// values.
        /// </summary>
        MillimetersOfMercury = 14,
        Millimeters = 15,
        Milliliters = 16
    }
}
