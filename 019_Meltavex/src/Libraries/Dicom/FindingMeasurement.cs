namespace Meltavex.Libraries.Dicom

{
    #region Using Statements

    using System;
    using Meltavex.Common.DicomCommunications;
    using Meltavex.Common.DicomData;
    using static Meltavex.Libraries.Dicom.DicomSCPManager;
    using Meltavex.Common.DicomCommunications.Storage;
    #endregion // using statements

    

   #region Finding Measurement container class

   /// <summary>
   /// Container for measurements in the Findings structured reports 
   /// </summary>
   public class FindingMeasurement
   {
      string type;
      /// <summary>
      /// Gets or sets the type.
      /// </summary>
      /// <value>The type.</value>
      public string Type
      {
         get { return type; }
         set { type = value; }
      }

      string name;
      /// <summary>
      /// Gets or sets the name.
      /// </summary>
      /// <value>The name.</value>
      public string Name
      {
         get { return name; }
         set { name = value; }
      }

      string unittype;
      /// <summary>
      /// Gets or sets the type of the unit.
      /// </summary>
      /// <value>The type of the unit.</value>
      public string UnitType
      {
         get { return unittype; }
         set { unittype = value; }
      }

      double value;
      /// <summary>
      /// Gets or sets the value.
      /// </summary>
      /// <value>The value.</value>
      public double Value
      {
         get { return value; }
         set { this.value = value; }
      }

      /// <summary>
      /// Returns a nicely formated string for this measurement.
      /// </summary>
      /// <returns></returns>
      public override string ToString()
      {
         // A null or empty name drops the "Name: " prefix, so the string is only the value and
         // unit.
         if (string.IsNullOrEmpty(Name))
         {
            // F2 always gives two decimals, so 3.14159 with unit "mm" formats as "3.14 mm"; F2
            // uses the current culture's decimal separator.
            return string.Format("{0} {1}", Value.ToString("F2"), UnitType);
         }
         else
         {
            // With a name of "Length", the same measurement formats as "Length: 3.14 mm"; a null
            // unit leaves a trailing space.
            return string.Format("{0}: {1} {2}", Name, Value.ToString("F2"), UnitType);
         }
      }
   }
   #endregion // Finding Measurement container class
}
