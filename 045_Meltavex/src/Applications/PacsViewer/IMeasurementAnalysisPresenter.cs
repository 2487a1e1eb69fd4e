namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Presents an analysis definition and the measurements reported for it on a view.
	/// </summary>
	internal interface IMeasurementAnalysisPresenter
	{
		IMeasurementAnalysisView View { get; set; }

		void PresentDefinitions();

		void PresentMeasurements();

		void PresentCalculations();

		void RequestMeasurement(MeasurementDefinition m);

		void ReportMeasurement(MeasurementDefinition m);

		void CreateReport();

		void Close();
	}
}
