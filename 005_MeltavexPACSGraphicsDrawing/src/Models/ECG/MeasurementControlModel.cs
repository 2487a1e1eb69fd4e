/*
 * Holds one label model per standard ECG measurement, each created with a default name and unit
 * from the string resources. LoadAnnotationInfo then routes loaded items by Name to the matching
 * label. Systolic and diastolic feed the numerator and denominator of the single blood-pressure
 * label. Unrecognized names get their own new label in a private list. Labels keep the display
 * names set here, because SetModel copies a name or unit only when the label has none.
 */
using System.Collections.Generic;
using System.Windows;

namespace Meltavex.PACS.Graphics.Drawing.Models.ECG
{
    public class MeasurementControlModel
    {
        public bool HasAlteration;

		/// <summary>
		/// Labels for measurement names with no fixed slot; only LoadAnnotationInfo fills this
		/// list.
		/// </summary>
		private List<MeasurementLabelModel> _otherMeasurements = new List<MeasurementLabelModel>();

        public MeasurementControlModel()
        {
            var defaultMeasurementData = new MeasurementData { Name = Strings.VHR, Units = Strings.PerMin };
            _VHR_Model = new MeasurementLabelModel();
            _VHR_Model.SetModel(defaultMeasurementData);

            defaultMeasurementData = new MeasurementData { Name = Strings.AHR, Units = Strings.PerMin };
            _AHR_Model = new MeasurementLabelModel();
            _AHR_Model.SetModel(defaultMeasurementData);

            // Blood pressure is one two-part label, with systolic as numerator and diastolic as
            // denominator. SetModel first takes the display name from the systolic data, then
            // SetDisplayName replaces it with the BP text, so this call order matters.
            defaultMeasurementData = new MeasurementData { Name = Strings.Systolic, Units = Strings.mmHg };
            var defaultMeaureData2 = new MeasurementData { Name = Strings.Diastolic, Units = Strings.mmHg }; 
            _BP_Model = new MeasurementLabelModel
            {
                HasDenominator = true
            };
            _BP_Model.SetModel(defaultMeasurementData);
            _BP_Model.SetDenominatorModel(defaultMeaureData2);
            _BP_Model.SetNumeratorDisplayName(Strings.Systolic);
            _BP_Model.SetDisplayName(Strings.BP);

            defaultMeasurementData = new MeasurementData { Name = Strings.PAxis, Units = Strings.Degree};
            _PAxis_Model = new MeasurementLabelModel();
            _PAxis_Model.SetModel(defaultMeasurementData);

            defaultMeasurementData = new MeasurementData { Name = Strings.QRSAxis, Units = Strings.Degree};
            _QRSAxis_Model = new MeasurementLabelModel();
            _QRSAxis_Model.SetModel(defaultMeasurementData);

            defaultMeasurementData = new MeasurementData { Name = Strings.TAxis, Units = Strings.Degree};
            _TAxis_Model = new MeasurementLabelModel();
            _TAxis_Model.SetModel(defaultMeasurementData);

            defaultMeasurementData = new MeasurementData { Name = Strings.RR, Units = Strings.MilliSecondAbbrev };
            _RR_Model = new MeasurementLabelModel();
            _RR_Model.SetModel(defaultMeasurementData);

            defaultMeasurementData = new MeasurementData { Name = Strings.PR, Units = Strings.MilliSecondAbbrev };
            _PR_Model = new MeasurementLabelModel();
            _PR_Model.SetModel(defaultMeasurementData);

            defaultMeasurementData = new MeasurementData { Name = Strings.PP, Units = Strings.MilliSecondAbbrev };
            _PP_Model = new MeasurementLabelModel();
            _PP_Model.SetModel(defaultMeasurementData);

            defaultMeasurementData = new MeasurementData { Name = Strings.QRS, Units = Strings.MilliSecondAbbrev };
            _QRS_Model = new MeasurementLabelModel();
            _QRS_Model.SetModel(defaultMeasurementData);

            defaultMeasurementData = new MeasurementData { Name = Strings.QT, Units = Strings.MilliSecondAbbrev };
            _QT_Model = new MeasurementLabelModel();
            _QT_Model.SetModel(defaultMeasurementData);

            defaultMeasurementData = new MeasurementData { Name = Strings.QTc, Units = Strings.MilliSecondAbbrev };
            _QTc_Model = new MeasurementLabelModel();
            _QTc_Model.SetModel(defaultMeasurementData);

            defaultMeasurementData = new MeasurementData { Name = Strings.P, Units = Strings.MilliSecondAbbrev };
            _P_Model = new MeasurementLabelModel();
            _P_Model.SetModel(defaultMeasurementData);
        }

		/// <summary>
		/// Items are matched by exact, case-sensitive name, and a later item with the same name
		/// replaces the earlier data in that label. Matched items with an empty name or unit get
		/// the label's defaults written into them. Unmatched names are appended, so loading the
		/// same list twice adds those labels twice.
		/// </summary>
		public void LoadAnnotationInfo(List<MeasurementData> measurementDatas)
		{
			foreach ( MeasurementData x in measurementDatas )
			{
				switch ( x.Name )
				{
					case "VHR":
						_VHR_Model.SetModel( x );
						break;
					case "AHR":
						_AHR_Model.SetModel( x );
						break;
					case "Systolic":
						_BP_Model.SetModel( x );
						break;
					case "Diastolic":
						_BP_Model.SetDenominatorModel( x );
						break;
					case "P Axis":
						_PAxis_Model.SetModel( x );
						break;
					case "QRS Axis":
						_QRSAxis_Model.SetModel( x );
						break;
					case "T Axis":
						_TAxis_Model.SetModel( x );
						break;
					case "RR":
						_RR_Model.SetModel( x );
						break;
					case "PR":
						_PR_Model.SetModel( x );
						break;
					case "PP":
						_PP_Model.SetModel( x );
						break;
					case "QRS":
						_QRS_Model.SetModel( x );
						break;
					case "QT":
						_QT_Model.SetModel( x );
						break;
					case "QTc":
						_QTc_Model.SetModel( x );
						break;
					case "P":
						_P_Model.SetModel( x );
						break;
					// The new label has no display name or units yet, so it takes both from the
					// item.
					default:
						var measurementLabelModel = new MeasurementLabelModel();
						measurementLabelModel.SetModel( x );
						_otherMeasurements.Add( measurementLabelModel );
						break;
				}
			}
		}

		#region Properties
        /// <summary>
        /// These are public settable properties, so a label can be swapped after construction, and
        /// LoadAnnotationInfo writes into whichever object is current.
        /// </summary>
        public MeasurementLabelModel _VHR_Model { get; set; }

        public MeasurementLabelModel _AHR_Model { get; set; }

        public MeasurementLabelModel _BP_Model { get; set; }

        public MeasurementLabelModel _PAxis_Model { get; set; }

        public MeasurementLabelModel _QRSAxis_Model { get; set; }

        public MeasurementLabelModel _TAxis_Model { get; set; }

        public MeasurementLabelModel _RR_Model { get; set; }

        public MeasurementLabelModel _PR_Model { get; set; }

        public MeasurementLabelModel _PP_Model { get; set; }

        public MeasurementLabelModel _QRS_Model { get; set; }

        public MeasurementLabelModel _QT_Model { get; set; }

        public MeasurementLabelModel _QTc_Model { get; set; }

        public MeasurementLabelModel _P_Model { get; set; }
		#endregion
    }
}
