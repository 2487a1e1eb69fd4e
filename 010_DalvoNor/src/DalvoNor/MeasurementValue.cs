namespace DalvoNor
{
	/// <summary>
	/// One measurement as sent back in the remeasure XML built by SendMeasurementsMsg.
	/// </summary>
	public class MeasurementValue
	{

		// The label associated with the measurement, e.g. IVSd
		private string id;

        // A key used by the other side reference the measurement 
        // with. [MDI]
		private MeasurementType type;

        // The value of the measurement
        private double displayValue;

		// The unit type, assumed to be cm, mm, or in for linear
		// measurements and degrees for angles.
		private string displayUnit;

        public string Id
        {
            set {id = value;}
            get {return id;}
        }
        public MeasurementType MeasType
        {
            set {type = value;}
            get {return type;}
        }
        public double DisplayValue
        {
            // Written into the remeasure XML with the current culture's number format.
            set {displayValue = value;}
            get {return displayValue;}
        }
        public string DisplayUnit
        {
            set {displayUnit = value;}
            get {return displayUnit;}
        }

	}
}
