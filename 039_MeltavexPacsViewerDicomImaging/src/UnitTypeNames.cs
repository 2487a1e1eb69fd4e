/*
 * Turns UnitType values into short unit labels for display, such as "cm" or "mmHg", and builds
 * squared and cubed forms from the same labels.
 */
using System.Linq;
using Meltavex.PACS.Graphics;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// DataUnitType enum to string helper class.  We use a helper class here in case the UnitType
    /// is a localization string so that we can retrieve it from the Resources.
    /// </summary>
    public class UnitTypeNames
    {
        /// <summary>
        /// Each listed unit maps to a fixed label; Unknown and any value not listed fall through to
        /// "?".
        /// </summary>
        public static string GetName(UnitType unit)
        {
            switch (unit)
            {
                case UnitType.Percent:
                    return "%";
                case UnitType.Decibels:
                    return "dB";
                case UnitType.Centimeters:
                    return "cm";
                case UnitType.Seconds:
                    return "s";
                case UnitType.Hertz:
                    return "Hz";
                case UnitType.DecibelsPerSecond:
                    return "db/s";
                case UnitType.CentimetersPerSecond:
                    return "cm/s";
                case UnitType.CentimetersSquared:
                    return "cm^2";
                case UnitType.CentimetersSquaredPerSecond:
                    return "cm^2/s";
                case UnitType.Degrees:
                    return "deg";
                case UnitType.MillimetersOfMercury:
                    return "mmHg";
                case UnitType.Millimeters:
                    return "mm";
                case UnitType.Milliliters:
                    return "ml";
                case UnitType.Unknown:
                default:
                    return "?";
            }
        }

        public static string GetNameSquared(UnitType unit)
        {
            // Appends "^2" to the base label, so Centimeters gives "cm^2" and an unlisted unit
            // gives "?^2".
            return string.Format("{0}^2", GetName(unit));
        }

        public static string GetNameCubed(UnitType unit)
        {
            // Same pattern with "^3", so Milliliters gives "ml^3".
            return string.Format("{0}^3", GetName(unit));
        }
        
    }
}
