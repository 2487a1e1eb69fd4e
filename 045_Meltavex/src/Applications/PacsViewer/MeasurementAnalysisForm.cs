/*
 * Builds the measurement analysis window and its per-group panels, acting as the view for the
 * presenter. On load the form registers itself as the presenter's view and asks it to present.
 * That builds a tab per mode with nested area tabs of stacked calculation and measurement panels,
 * plus a notes tab, and then fills in values. Each value row shows its definition's interpreted
 * samples; a typed non-zero value is added as a sample and the group is sent to the presenter,
 * which pushes groups back to refresh rows by name. Closing the form closes the presenter.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Applications.PacsViewer.AppCore.Options;

namespace Meltavex.Applications.PacsViewer
{
	internal partial class MeasurementAnalysisForm : ViewerChildWindow, IMeasurementAnalysisView
	{
		private IMeasurementAnalysisPresenter _presenter;

		/// <summary>
		/// Only the three-argument constructor supplies a presenter, and the load, close and button
		/// handlers all call it.
		/// </summary>
		public MeasurementAnalysisForm()
		{
			InitializeComponent();
		}

		public MeasurementAnalysisForm(Form parent, IMeasurementAnalysisPresenter presenter, IDialogPreferenceProvider prefProvider)
			: base(parent, prefProvider)
		{
			InitializeComponent();
			_presenter = presenter;
		}

		private void OnLoad(object sender, EventArgs e)
		{
			// The view must be set before presenting, and Definition must come first because the
			// next two calls look boxes up in the name maps it fills.
			_presenter.View = this;
			_presenter.PresentDefinitions();
			_presenter.PresentMeasurements();
			_presenter.PresentCalculations();
		}

		private void OnDone(object sender, EventArgs e)
		{
			Close();
		}

		private void OnClosed(object sender, FormClosedEventArgs e)
		{
			// Closing the presenter detaches it from the findings provider.
			_presenter.Close();
		}

		private void OnMeasurementRequested(MeasurementDefinition def)
		{
			_presenter.RequestMeasurement(def);
		}

		private void OnMeasurementReported(MeasurementDefinition def)
		{
			_presenter.ReportMeasurement(def);
		}

		private void OnCreateReport(object sender, EventArgs e)
		{
			_presenter.CreateReport();
		}

		public MeasurementAnalysisDefinition Definition
		{
			set {
				// Each assignment rebuilds every tab from scratch.
				_modeTabs.TabPages.Clear();
				_modeTabs.Appearance = TabAppearance.FlatButtons;
				_namedMeasurements.Clear();
				MeasurementAnalysisDefinition analysis = value;
				this.Text = string.Format("{0} Measurements", analysis.Name);

				var modePages = new List<TabPage>();
				foreach (MeasurementModeDefinition mode in analysis.Modes) {
					TabPage modePage = new TabPage();
					modePage.Text = mode.Name;
					modePage.Padding = new Padding(3);
					TabControl areaTabs = new TabControl();
					areaTabs.Dock = DockStyle.Fill;
					modePage.Controls.Add(areaTabs);

					foreach (MeasurementAreaDefinition area in mode.Areas) {
						TabPage areaPage = new TabPage();
						areaPage.Text = area.Name;
						areaPage.Padding = new Padding(3);
						areaTabs.TabPages.Add(areaPage);

						if (area.Calculations != null) {
							var calculationBoxes = new List<CalculationBox>();
							foreach (CalculationDefinition calc in area.Calculations) {
								CalculationBox calcBox = new CalculationBox(calc);
								calcBox.Dock = DockStyle.Top;
								// Keyed by name, so with duplicate names only the last box
								// receives reported calculations.
								_namedCalculations[calcBox.Definition.Name] = calcBox;
								calculationBoxes.Add(calcBox);
							}
							// With Dock Top the control added last ends up topmost, so reversing
							// keeps definition order from the top down; measurements are added
							// after calculations and so sit above them.
							calculationBoxes.Reverse();
							areaPage.Controls.AddRange(calculationBoxes.ToArray());
						}

						if (area.Measurements != null) {
							var measurementBoxes = new List<MeasurementBox>();
							foreach (MeasurementDefinition meas in area.Measurements) {
								MeasurementBox measBox = new MeasurementBox(meas);
								// Only measurement boxes are wired to the presenter; calculation
								// boxes only display values and have no capture button.
								measBox.MeasurementRequested += OnMeasurementRequested;
								measBox.MeasurementReported += OnMeasurementReported;
								measBox.Dock = DockStyle.Top;
								_namedMeasurements[measBox.Definition.Name] = measBox;
								measurementBoxes.Add(measBox);
							}
							measurementBoxes.Reverse();
							areaPage.Controls.AddRange(measurementBoxes.ToArray());
						}
					}
					modePages.Add(modePage);
				}
				_modeTabs.TabPages.AddRange(modePages.ToArray());

				// The notes box is recreated on each rebuild, and its tab always comes after the
				// mode tabs.
				TextBox notesBox = new TextBox();
				notesBox.Multiline = true;
				notesBox.Dock = DockStyle.Fill;
				_notesBox = notesBox;

				TabPage notesPage = new TabPage();
				notesPage.Text = Strings.R_MeasurementAnalysisForm0001;
				notesPage.Padding = new Padding(3);
				notesPage.Controls.Add(notesBox);
				_modeTabs.TabPages.Add(notesPage);
			}
		}

		public MeasurementDefinition[] ReportedMeasurements
		{
			set {
				foreach (MeasurementDefinition meas in value) {
					// Groups without a box on any tab are ignored.
					if (_namedMeasurements.ContainsKey(meas.Name)) {
						_namedMeasurements[meas.Name].ReportValues(meas.Values);
					}
				}
			}
		}

		public CalculationDefinition[] ReportedCalculations
		{
			set {
				foreach (CalculationDefinition calc in value) {
					if (_namedCalculations.ContainsKey(calc.Name)) {
						_namedCalculations[calc.Name].ReportValues(calc.Values);
					}
				}
			}
		}

		public string Notes
		{
			get {
				return _notesBox.Text;
			}
			set {
				_notesBox.Text = value;
			}
		}

		public string Report
		{
			set {
				MessageBox.Show(value);
			}
		}
	}

	internal class MeasurementBox : ValueGroupBox<MeasurementDefinition>
	{
		public MeasurementBox(MeasurementDefinition def) : base(def)
		{
		}
	}

	internal class CalculationBox : ValueGroupBox<CalculationDefinition>
	{
		public CalculationBox(CalculationDefinition def) : base(def)
		{
			// Set after the base constructor has run but before any rows exist, which works
			// because rows are built only when the handle is created.
			_calculatedValues = true;
		}
	}

	/// <summary>
	/// A panel with one row per value in the group, built lazily in OnHandleCreated; value boxes
	/// are kept by value Type so ReportValues can refresh them.
	/// </summary>
	internal class ValueGroupBox<GroupType> : System.Windows.Forms.Panel
		where GroupType : ValueGroupDefinition
	{
		protected GroupType _def;
		protected bool _calculatedValues;
		private Dictionary<string, ValueBox> _namedValueBoxes = new Dictionary<string, ValueBox>();
		private ToolTip _tooltip = new ToolTip() { AutomaticDelay = 200, ShowAlways = true };

		public ValueGroupBox(GroupType def)
		{
			_def = def;
			this.HandleCreated += OnHandleCreated;
		}

		private void OnHandleCreated(object sender, EventArgs e)
		{
			this.Text = _def.Name;
			this.AutoSize = true;

			// Build reverse list (i.e. bottom-up)
			var valuesToAdd = new List<Panel>();
			foreach (ValueDefinition value in _def.Values) {
				// Set up valuePanel (for value button + label)
				Panel valuePanel = new Panel();
				valuePanel.Width = 22;
				valuePanel.Dock = DockStyle.Left;

				// Set up capture button
				if (!_calculatedValues) {
					Button capture = new Button();
					// Only the first row shows the capture button, which requests the whole group;
					// later rows keep the empty 22-pixel panel so labels line up.
					capture.Visible = Array.IndexOf(_def.Values, value) == 0;
					capture.Text = "C";
					capture.Dock = DockStyle.Fill;
					capture.Click += OnCaptureClicked;
					_tooltip.SetToolTip(capture, string.Format("Capture {0} measurements", _def.Name));
					valuePanel.Controls.Add(capture);
				}

				// Set up measurement name label
				Label nameLabel = new Label();
				nameLabel.Text = string.Format("{0} {1}", _def.Name, value.Name);
				nameLabel.Dock = DockStyle.Fill;
				nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				_tooltip.SetToolTip(nameLabel, value.Description);

				// Set up measurement value box
				ValueBox drx = new ValueBox(value);
				drx.Dock = DockStyle.Right;
				drx.Width = 50;
				drx.TextAlign = HorizontalAlignment.Right;
				drx.Click += (s, args) => { drx.SelectAll(); };
				drx.Validated += OnValueValidated;
				// Keyed with the dictionary's default case-sensitive comparison, unlike the
				// presenter's case-insensitive match, and a repeated Type keeps only the last box.
				_namedValueBoxes[value.Type] = drx;
				_tooltip.SetToolTip(drx, String.Format(Strings.R_MeasurementAnalysisForm0002, value.DataInterpretation.ToString()));

				// Set up measurement value label
				Label unitLabel = new Label();
				unitLabel.Text = value.UnitType;
				unitLabel.Dock = DockStyle.Right;
				unitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				unitLabel.Width = 40;

				// Add all components to measurement panel
				Panel valueContainer = new Panel();
				valueContainer.Padding = new Padding(3);
				valueContainer.Controls.AddRange(new Control[] { nameLabel, valuePanel, drx, unitLabel });
				valueContainer.Dock = DockStyle.Top;
				valueContainer.Height = drx.Height + 3;
				valuesToAdd.Add(valueContainer);
			}
			valuesToAdd.Reverse();
			this.Controls.AddRange(valuesToAdd.ToArray());
		}

		private void OnValueValidated(object sender, EventArgs e)
		{
			ValueBox vbox = sender as ValueBox;
			double newValue = vbox.Data;
			// Zero and unparsable text both read as 0 and are skipped; any other value is appended
			// to the definition's samples on each validation, and the group is raised as reported.
			if (newValue != 0) {
				vbox.Definition.AddData(newValue);
				OnMeasurementReported(_def);
			}
		}

		public GroupType Definition
		{
			get {
				return _def;
			}
		}

		private void OnCaptureClicked(object sender, EventArgs e)
		{
			// All value boxes turn light green until a report reaches ReportValues with a matching
			// Type.
			Highlight(true);
			OnMeasurementRequested();
		}

		public event Action<GroupType> MeasurementRequested;
		public event Action<GroupType> MeasurementReported;

		protected virtual void OnMeasurementRequested()
		{
			if (MeasurementRequested != null) {
				MeasurementRequested(_def);
			}
		}

		protected virtual void OnMeasurementReported(GroupType measurement)
		{
			if (MeasurementReported != null) {
				MeasurementReported(measurement);
			}
		}

		/// <summary>
		/// Refreshes the boxes whose Type appears among the given values, and clears the capture
		/// highlight if at least one matched.
		/// </summary>
		public void ReportValues(ValueDefinition[] values)
		{
			bool highlight = false;
			foreach (ValueDefinition value in values) {
				if (_namedValueBoxes.ContainsKey(value.Type)) {
					_namedValueBoxes[value.Type].RefreshText();
					highlight = true;
				}
			}
			if (highlight) {
				Highlight(false);
			}
		}

		private void Highlight(bool on)
		{
			foreach (ValueBox vbox in _namedValueBoxes.Values) {
				vbox.BackColor = on ? System.Drawing.Color.LightGreen : System.Drawing.SystemColors.Window;
			}
		}
	}

	internal class ValueBox : System.Windows.Forms.TextBox
	{
		ValueDefinition _def;

		public ValueBox(ValueDefinition def)
		{
			_def = def;
			RefreshText();
		}

		public ValueDefinition Definition
		{
			get {
				return _def;
			}
		}

		public double Data
		{
			get {
				// Empty or unparsable text yields 0, and parsing follows the current culture.
				if (this.Text.Length <= 0)
					return 0;
				double parsed;
				return double.TryParse(this.Text, out parsed) ? parsed : 0;
			}
		}

		public void RefreshText()
		{
			// Shows the interpreted value with two decimals, so 1.633 becomes "1.63", or a blank
			// when there are no samples.
			this.Text = _def.HasData ? _def.InterpretData().ToString("F2") : "";
		}
	}
}
