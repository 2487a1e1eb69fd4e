namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// The view a measurement analysis presenter fills.
	/// </summary>
	internal interface IMeasurementAnalysisView
	{
		MeasurementAnalysisDefinition Definition { set; }

		MeasurementDefinition[] ReportedMeasurements { set; }

		CalculationDefinition[] ReportedCalculations { set; }
	}
}
