/*
 * Defines an XML-serializable tree of analysis, modes, areas and measurement or calculation groups
 * whose values collect double samples, plus a presenter that drives a view from that tree. The
 * presenter indexes groups by Name and merges each reported finding or view-reported group into
 * the indexed group, matching values by Type. It then pushes measurements, runs the analysis hook
 * and pushes calculations. Indexed groups are the tree's own objects, so merged samples show
 * wherever the tree is shown. View must be set before any Present call or report.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Pacs.ComponentModel;
using System.Linq;

namespace Meltavex.Applications.PacsViewer
{
	[XmlType("Analysis")]
	public class MeasurementAnalysisDefinition
	{
		[XmlAttribute]
		public string Name;

		/// <summary>
		/// Starts empty so code walking the tree can iterate it without a null check when no modes
		/// are set.
		/// </summary>
		public MeasurementModeDefinition[] Modes = new MeasurementModeDefinition[] { };
	}

	[XmlType("Mode")]
	public class MeasurementModeDefinition
	{
		[XmlAttribute]
		public string Name;

		public MeasurementAreaDefinition[] Areas = new MeasurementAreaDefinition[] { };
	}

	[XmlType("Area")]
	public class MeasurementAreaDefinition
	{
		[XmlAttribute]
		public string Name;

		public MeasurementDefinition[] Measurements = new MeasurementDefinition[] { };
		public CalculationDefinition[] Calculations = new CalculationDefinition[] { };
	}

	/// <summary>
	/// Shared base of Measurement and Calculation groups; Name is the key the presenter and form
	/// look groups up by, and Type is what RequestMeasurement passes to the findings provider.
	/// </summary>
	public class ValueGroupDefinition
	{
		[XmlAttribute]
		public string Type { get; set; }
		[XmlAttribute]
		public string Name { get; set; }
		public ValueDefinition[] Values { get; set; }

		public ValueGroupDefinition()
		{
			Values = new ValueDefinition[] { };
		}
	}

	[XmlType("Measurement")]
	public class MeasurementDefinition : ValueGroupDefinition
	{
	}

	[XmlType("Calculation")]
	public class CalculationDefinition : ValueGroupDefinition
	{
	}

	[XmlType("Value")]
	public class ValueDefinition
	{
		[XmlAttribute]
		public string Type { get; set; }
		[XmlAttribute]
		public string Name { get; set; }
		[XmlAttribute]
		public string Description { get; set; }
		[XmlAttribute]
		public string UnitType { get; set; }
		[XmlAttribute]
		public MeasurementDataInterpretation DataInterpretation { get; set; }

		public ValueDefinition()
		{
			// Defaults to Last, so a value without a DataInterpretation attribute reports its most
			// recent sample.
			DataInterpretation = MeasurementDataInterpretation.Last;
			Data = new List<double>();
		}

		/// <summary>
		/// Samples are runtime state only and are never written to or read from XML.
		/// </summary>
		[XmlIgnore]
		public List<double> Data { get; set; }

		public bool HasData
		{
			get {
				return Data != null && (Data.Count > 0);
			}
		}

		public void AddData(double newData)
		{
			Data.Add(newData);
		}

		public void SetData(double newData)
		{
			Data.Clear();
			Data.Add(newData);
		}

		public double InterpretData()
		{
			return InterpretData(DataInterpretation);
		}

		/// <summary>
		/// Returns 0 when there are no samples. The average of [2, 4, 6] is 12 / 3 = 4, and any
		/// interpretation other than Average or StandardDeviation returns the last sample, 6.
		/// </summary>
		public double InterpretData(MeasurementDataInterpretation interpretation)
		{
			if (Data.Count == 0) {
				return 0;
			}
			switch (interpretation) {
				case MeasurementDataInterpretation.Average: {
					double sum = 0;
					Data.ForEach((double val) => { sum += val; });
					return sum / Data.Count;
				}
				// Population deviation from running sums: for [2, 4, 6], sum 12 and sqSum 56 give
				// mean 4 and sqrt(56/3 - 16) ≈ 1.63, and a single sample gives 0.
				case MeasurementDataInterpretation.StandardDeviation: {
					double sum = 0, sqSum = 0;
					Data.ForEach((double val) => {
						sum += val;
						sqSum += val * val;
					});
					double mean = sum / Data.Count;
					return (double)Math.Sqrt((sqSum / Data.Count) - (mean * mean));
				}
				case MeasurementDataInterpretation.Last:
				default:
					return Data[Data.Count - 1];
			}
		}
	}

	internal class MeasurementAnalysisPresenter : IMeasurementAnalysisPresenter, IDisposable
	{
		private IFindingsProvider _findingsProvider;
		private IMeasurementAnalysisView _view;
		private MeasurementAnalysisDefinition _definition;
		/// <summary>
		/// Keyed by group Name across all modes and areas, so a later group with a repeated name
		/// replaces an earlier one; the values are the definition's own objects.
		/// </summary>
		private Dictionary<string, MeasurementDefinition> _reportedMeasurements = new Dictionary<string, MeasurementDefinition>();
		private Dictionary<string, CalculationDefinition> _reportedCalculations = new Dictionary<string, CalculationDefinition>();

		public MeasurementAnalysisPresenter(MeasurementAnalysisDefinition definition, IFindingsProvider findingsProvider)
		{
			_definition = definition;
			IndexDefinitions();

			_findingsProvider = findingsProvider;
			_findingsProvider.FindingReported += OnFindingReported;
		}

		public void Dispose()
		{
			_findingsProvider.FindingReported -= OnFindingReported;
		}

		public IMeasurementAnalysisView View
		{
			get {
				return _view;
			}
			set {
				_view = value;
			}
		}

		public void PresentDefinitions()
		{
			_view.Definition = _definition;
		}

		public void PresentMeasurements()
		{
			// Copies the groups into a fresh array, so the view gets a fixed set rather than the
			// live dictionary collection.
			MeasurementDefinition[] measurements = new MeasurementDefinition[_reportedMeasurements.Values.Count];
			_reportedMeasurements.Values.CopyTo(measurements, 0);
			_view.ReportedMeasurements = measurements;
		}

		public void PresentCalculations()
		{
			CalculationDefinition[] calculations = new CalculationDefinition[_reportedCalculations.Values.Count];
			_reportedCalculations.Values.CopyTo(calculations, 0);
			_view.ReportedCalculations = calculations;
		}

		public void RequestMeasurement(MeasurementDefinition m)
		{
			_findingsProvider.Request(m.Type, m.Name);
		}

		public void ReportMeasurement(MeasurementDefinition m)
		{
			HandleReportedMeasurement(m);
		}

		public void CreateReport()
		{
		}

		public void Close()
		{
			Dispose();
		}

		private void IndexDefinitions()
		{
			_reportedMeasurements.Clear();
			_reportedCalculations.Clear();
			foreach (MeasurementModeDefinition mode in _definition.Modes) {
				foreach (MeasurementAreaDefinition area in mode.Areas) {
					foreach (MeasurementDefinition meas in area.Measurements) {
						_reportedMeasurements[meas.Name] = meas;
					}
					foreach (CalculationDefinition calc in area.Calculations) {
						_reportedCalculations[calc.Name] = calc;
					}
				}
			}
		}

		/// <summary>
		/// Turns a provider finding into a transient group carrying its Name and Type, with one
		/// value per finding measurement holding a single sample, then merges it like a
		/// view-reported group.
		/// </summary>
		private void OnFindingReported(string datasetUID, IFinding finding)
		{
			var measurement = new MeasurementDefinition() {
				Name = finding.Name,
				Type = finding.Type,
			};
			var measurementValues = new List<ValueDefinition>();
			// The Data initializer adds fm.Value to the list the ValueDefinition constructor
			// creates.
			Array.ForEach(finding.Measurements, (FindingMeasurement fm) => {
				measurementValues.Add(new ValueDefinition() {
					Name = fm.Name, 
					Type = fm.Type, 
					UnitType = fm.UnitType, 
					Data = { fm.Value },
				});
			});
			measurement.Values = measurementValues.ToArray();
			HandleReportedMeasurement(measurement);
		}

		private void HandleReportedMeasurement(MeasurementDefinition measurement)
		{
			// Groups with empty names or names absent from the definition are dropped without
			// touching the view.
			if (String.IsNullOrEmpty(measurement.Name) || !_reportedMeasurements.ContainsKey(measurement.Name)) {
				return;
			}
			var meas = _reportedMeasurements[measurement.Name];
			var measValues = new List<ValueDefinition>(meas.Values);
			foreach (ValueDefinition measurementValue in measurement.Values) {
				// Takes the first stored value whose Type equals the incoming one, ignoring case,
				// so incoming "LENGTH" with 5.2 appends 5.2 to a stored "length". Incoming values
				// with no match are ignored, and samples accumulate across reports.
				ValueDefinition existingValue = measValues.Find((ValueDefinition ev) => {
					return String.Equals(ev.Type, measurementValue.Type, StringComparison.InvariantCultureIgnoreCase);
				});
				if (existingValue != null) {
					existingValue.Data.AddRange(measurementValue.Data);
				}
			}
			meas.Values = measValues.ToArray();
			PresentMeasurements();
			// The hook runs between the two pushes so an override can fill calculation values from
			// the merged measurements before they are shown.
			AnalyzeMeasurements(_reportedMeasurements, _reportedCalculations);
			PresentCalculations();
		}

		/// <summary>
		/// Receives the live index dictionaries; whatever an override writes into their calculation
		/// groups is what PresentCalculations sends.
		/// </summary>
		protected virtual void AnalyzeMeasurements(Dictionary<string, MeasurementDefinition> measurements, Dictionary<string, CalculationDefinition> calculations)
		{
			// Has no effect in the base class
		}
	}
}
