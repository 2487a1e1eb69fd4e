namespace Meltavex.Libraries.Dicom {

   //This class assigns names to the unit types.
   public class UnitTypeNames {

      //This function returns the corresponding unit name given a unit.  
      public static string GetName(UnitType unit) {

         // Any value with no case here, including values added to UnitType later, falls through to
         // "?" rather than throwing.
         switch (unit) {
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

            // The label uses a lowercase "db", unlike the "dB" returned for Decibels.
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

      //This function returns the units that are to the power of two.  
      public static string GetNameSquared(UnitType unit) {
         // Squaring appends to the base label, so CentimetersSquared yields "cm^2^2" and Unknown
         // yields "?^2".
         return string.Format("{0}^2", GetName(unit));
      }

      //This function returns the units that are to the power of three.  
      public static string GetNameCubed(UnitType unit) {
         // Cubing Millimeters gives "mm^3"; a compound unit such as CentimetersPerSecond gives
         // "cm/s^3", with no grouping.
         return string.Format("{0}^3", GetName(unit));
      }

   }
}
