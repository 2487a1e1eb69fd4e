/*
 * Pairs a region's index and bounds with per-axis unit types and per-axis deltas.
 */
namespace Meltavex.Libraries.Dicom {
   //This class holds calibration constants.
   public class RegionalCalibration {
      public int Index;
      public System.Drawing.RectangleF Bounds;
      public UnitType UnitTypeX;
      public UnitType UnitTypeY;
      public float UnitDeltaX;
      public float UnitDeltaY;
      public System.Drawing.Point ReferencePoint;
      /// <summary>
      /// ReferencePoint is a struct and always holds some value, so this flag is what tells whether
      /// that point applies.
      /// </summary>
      public bool HasReferencePoint;
   }
}
