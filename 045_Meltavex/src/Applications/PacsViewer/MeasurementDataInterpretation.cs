namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// How the samples of a measured value are shown; read from the DataInterpretation attribute
	/// of an analysis definition, so the names are the ones written there.
	/// </summary>
	public enum MeasurementDataInterpretation
	{
		Last,
		Average,
		StandardDeviation
	}
}
