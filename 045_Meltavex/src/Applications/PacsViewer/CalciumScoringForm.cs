/*
 * A tool window that lists coronary calcium scores per artery plus a total row, and lets the user
 * pick the artery being annotated, erase annotations or make a report. It works through an
 * ICalciumScoringController attached via ScoringController. Attaching subscribes to ScoresChanged
 * and pushes the remembered active artery. Detaching, also done when the form closes, unsubscribes
 * and sets the old controller's active artery to None. Each refresh rebuilds the rows from the
 * controller's annotations: it groups them by artery, counts lesions by merging overlapping
 * bounds, and sums score and volume into a row per artery and one for All.
 */
namespace Meltavex.Applications.PacsViewer {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Linq;
	using System.Collections.Generic;

	using Meltavex.Pacs.ViewerDicomImaging;

	using Meltavex.Applications.PacsViewer.AppCore.Options;
	using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
	using Meltavex.Pacs.PacsViewer;
	using Meltavex.Instrumentation;

	public class CalciumScoringForm : ViewerChildWindow {

		// Private Data

			private List<ArteryCalciumScore> _scores = new List<ArteryCalciumScore>();
			private Meltavex.Applications.PacsViewer.DicomViewer.Interfaces.ICalciumScoringController _scoringController;
			/// <summary>
			/// Kept here so a newly attached controller is given the same artery the user last
			/// chose.
			/// </summary>
			private CoronaryArtery _activeScoringArtery = CoronaryArtery.LM;

			private System.ComponentModel.IContainer components;
			private ListView _scoresList;
			private ColumnHeader _arteryColumn;
			private ColumnHeader _lesionsColumn;
			private ColumnHeader _scoreColumn;
			private Button _closeBtn;
			private Label _instructionsLabel;
			private ColumnHeader _volumeColumn;
			private Button _reportBtn;
			private TableLayoutPanel _arteryButtonsPanel;
			private Button _eraseBtn;

		// Constructor/Destructor

			public CalciumScoringForm() {
				InitializeComponent();
			}

			/// <summary>
			/// Builds one toggle button per artery except None and All, each in an equal percent
			/// column; with four arteries each gets 100 / 4 = 25, and integer division gives 33
			/// each for three.
			/// </summary>
			public CalciumScoringForm(Form parent, ICalciumScoringController scoringController, IDialogPreferenceProvider prefProvider) : base(parent, prefProvider) {
				InitializeComponent();
				CoronaryArtery[] scoringArteries = Array.FindAll((CoronaryArtery[]) Enum.GetValues(typeof(CoronaryArtery)), delegate(CoronaryArtery artery) {
						return (artery != CoronaryArtery.None && artery != CoronaryArtery.All);
					});
				_arteryButtonsPanel.ColumnCount = 0;
				_arteryButtonsPanel.ColumnStyles.Clear();
				for (int idx = 0; idx < scoringArteries.Length; ++idx) {
					ArteryButton art = new ArteryButton(scoringArteries[idx]);
					art.Click += new EventHandler(OnArteryButtonClicked);
					art.Dock = System.Windows.Forms.DockStyle.Fill;
					_arteryButtonsPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100 / scoringArteries.Length));
					_arteryButtonsPanel.Controls.Add(art);
				}
				(_arteryButtonsPanel.Controls[0] as ArteryButton).Checked = true;

				// Done after the buttons exist because the setter also refreshes the title and
				// scores.
				ScoringController = scoringController;
			}

			protected override void Dispose(bool disposing) {
				if (disposing && components != null) {
					components.Dispose();
				}
				base.Dispose(disposing);
			}

		// Public Data

			public ICalciumScoringController ScoringController {
				get {
					return _scoringController;
				}
				set {
					// The old controller is unsubscribed and its active artery reset to None so it
					// stops scoring for this window.
					if (_scoringController != null) {
						_scoringController.ScoresChanged -= OnScoresChanged;
						_scoringController.ActiveScoringArtery = CoronaryArtery.None;
						_scoringController = null;
					}

					_scoringController = value;

					if (_scoringController != null) {
						_scoringController.ScoresChanged += OnScoresChanged;
						_scoringController.ActiveScoringArtery = _activeScoringArtery;
					}

					UpdateTitle();
					UpdateScores();
				}
			}

		// Private Data

			private ArteryCalciumScore[] ArteryCalciumScores {
				get {
					return _scores.ToArray();
				}
			}

		// Private Event Handlers

			private void OnScoresChanged(object sender, EventArgs e) {
				UpdateScores();
			}

			private void UpdateTitle() {
				Text = String.Format(Strings.R_CalciumScoringForm0001, Strings.R_CalciumScoringForm0002,
						_scoringController != null ? _scoringController.ScoringSessionName : "");
			}
			
			/// <summary>
			/// Clears the list first, so with no controller the window shows no rows; otherwise
			/// rebuilds every row from the current annotations.
			/// </summary>
			private void UpdateScores() {
				try {
					_scoresList.Items.Clear();
					_scores.Clear();

					if (_scoringController == null) {
						return;
					}

					AnnotationCalciumScore[] scoreAnnotations = _scoringController.CalciumScoringAnnotations;
					Dictionary<CoronaryArtery, List<AnnotationCalciumScore>> arteryScoresMap = new Dictionary<CoronaryArtery, List<AnnotationCalciumScore>>();
					// Groups annotations by artery; arteries with no annotations get no row.
					foreach (AnnotationCalciumScore score in scoreAnnotations) {
						if (!arteryScoresMap.ContainsKey(score.Artery)) {
							arteryScoresMap[score.Artery] = new List<AnnotationCalciumScore>();
						}

						arteryScoresMap[score.Artery].Add(score);
					}

					ArteryCalciumScore totalScore = new ArteryCalciumScore {
															Artery = CoronaryArtery.All
														};
					Dictionary<CoronaryArtery, ArteryCalciumScore> arteryScoreMap = new Dictionary<CoronaryArtery, ArteryCalciumScore>();
					foreach (CoronaryArtery artery in arteryScoresMap.Keys) {
						if (!arteryScoreMap.ContainsKey(artery)) {
							arteryScoreMap[artery] = new ArteryCalciumScore {
																Artery = artery
															};
						}
						List<RectangleF> lesionBounds = new List<RectangleF>();
						ArteryCalciumScore score = arteryScoreMap[artery];
						// Each annotation's bounds grow the first lesion rectangle they intersect,
						// else start a new lesion. For example, (0,0,10,10) and (5,5,10,10) merge
						// into (0,0,15,15), and (40,40,5,5) adds a second lesion, giving Lesions =
						// 2. Merged rectangles are not compared with each other again.
						foreach (AnnotationCalciumScore scoreAnnotation in arteryScoresMap[artery]) {
							int index = lesionBounds.Count > 0 
										? lesionBounds.FindIndex(delegate(RectangleF bounds) {
												return bounds.IntersectsWith(scoreAnnotation.FilteredBounds);
											}) 
										: -1;

							if (index == -1) {
								lesionBounds.Add(scoreAnnotation.FilteredBounds);
							} else {
								lesionBounds[index] = RectangleF.Union(lesionBounds[index], scoreAnnotation.FilteredBounds);
							}
							score.Score += scoreAnnotation.Score;
							score.Volume += scoreAnnotation.ROICalculation.Volume;
						}
						score.Lesions = lesionBounds.Count;

						// The total row sums lesions, score and volume over all artery rows.
						totalScore.Lesions += score.Lesions;
						totalScore.Score += score.Score;
						totalScore.Volume += score.Volume;
					}
					// The total row is added even when there are no annotations, so it then shows
					// zeros.
					arteryScoreMap.Add(totalScore.Artery, totalScore);

					_scores = new List<ArteryCalciumScore>(arteryScoreMap.Values);
					foreach (ArteryCalciumScore score in _scores) {
						_scoresList.Items.Add(new ArteryCalciumScoreItem(score));
					}
				} catch (Exception exception) {
					// Reports the failure together with the list, the rows and the controller,
					// then rethrows it unchanged.
					exception.CreateMeltavexExceptionReport(_scoresList, _scores, _scoringController);
					throw;
				}
			}

			private void OnDone(object sender, EventArgs e) {
				Close();
			}

			private void OnClosed(object sender, FormClosedEventArgs e) {
				// Closing detaches the controller through the setter, removing the event
				// subscription.
				ScoringController = null;
			}

			private void OnArteryButtonClicked(object sender, EventArgs e) {
				OnArterySelected((sender as ArteryButton).Artery);
			}

			/// <summary>
			/// The chosen artery is stored only while a controller is attached, so without one the
			/// remembered artery keeps its old value.
			/// </summary>
			private void OnArterySelected(CoronaryArtery artery) {
				UpdateScores();
				if (_scoringController != null) {
					_scoringController.ActiveScoringArtery = _activeScoringArtery = artery;
				}
			}

			private void OnCreateReport(object sender, EventArgs e) {
				// Refreshes first so the report receives current rows, passed as an array copy of
				// _scores.
				UpdateScores();
				if (_scoringController != null) {
					_scoringController.GenerateReport(ArteryCalciumScores);
				}
			}

			private void OnErase(object sender, EventArgs e) {
				if (_scoringController != null) {
					CalciumScoringEraseForm dialog = new CalciumScoringEraseForm();
					// The dialog labels its artery option with the controller's active artery, and
					// that same artery is erased for the CurrentArtery choice; All goes to the
					// controller as CoronaryArtery.All.
					dialog.CurrentArtery = _scoringController.ActiveScoringArtery;
					if (DialogResult.OK == dialog.ShowDialog(this)) {
						switch (dialog.Selection) {
							case CalciumScoringEraseForm.EraseSelection.Last:
								_scoringController.UndoAnnotation();
								break;
							case CalciumScoringEraseForm.EraseSelection.CurrentArtery:
								_scoringController.DeleteAnnotations(dialog.CurrentArtery);
								break;
							case CalciumScoringEraseForm.EraseSelection.All:
								_scoringController.DeleteAnnotations(CoronaryArtery.All);
								break;
						}
					}
				}
			}

		#region Windows Form Designer generated code

			private void InitializeComponent() {
				System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalciumScoringForm));
				this._scoresList = new System.Windows.Forms.ListView();
				this._arteryColumn = new System.Windows.Forms.ColumnHeader();
				this._lesionsColumn = new System.Windows.Forms.ColumnHeader();
				this._volumeColumn = new System.Windows.Forms.ColumnHeader();
				this._scoreColumn = new System.Windows.Forms.ColumnHeader();
				this._closeBtn = new System.Windows.Forms.Button();
				this._instructionsLabel = new System.Windows.Forms.Label();
				this._reportBtn = new System.Windows.Forms.Button();
				this._arteryButtonsPanel = new System.Windows.Forms.TableLayoutPanel();
				this._eraseBtn = new System.Windows.Forms.Button();
				this.SuspendLayout();
				//
				// _scoresList
				//
				resources.ApplyResources(this._scoresList, "_scoresList");
				this._scoresList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
						this._arteryColumn,
						this._lesionsColumn,
						this._volumeColumn,
						this._scoreColumn});
				this._scoresList.FullRowSelect = true;
				this._scoresList.Name = "_scoresList";
				this._scoresList.UseCompatibleStateImageBehavior = false;
				this._scoresList.View = System.Windows.Forms.View.Details;
				//
				// _arteryColumn
				//
				resources.ApplyResources(this._arteryColumn, "_arteryColumn");
				//
				// _lesionsColumn
				//
				resources.ApplyResources(this._lesionsColumn, "_lesionsColumn");
				//
				// _volumeColumn
				//
				resources.ApplyResources(this._volumeColumn, "_volumeColumn");
				//
				// _scoreColumn
				//
				resources.ApplyResources(this._scoreColumn, "_scoreColumn");
				//
				// _closeBtn
				//
				resources.ApplyResources(this._closeBtn, "_closeBtn");
				this._closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				this._closeBtn.Name = "_closeBtn";
				this._closeBtn.UseVisualStyleBackColor = true;
				this._closeBtn.Click += new System.EventHandler(this.OnDone);
				//
				// _instructionsLabel
				//
				resources.ApplyResources(this._instructionsLabel, "_instructionsLabel");
				this._instructionsLabel.Name = "_instructionsLabel";
				//
				// _reportBtn
				//
				resources.ApplyResources(this._reportBtn, "_reportBtn");
				this._reportBtn.Name = "_reportBtn";
				this._reportBtn.UseVisualStyleBackColor = true;
				this._reportBtn.Click += new System.EventHandler(this.OnCreateReport);
				//
				// _arteryButtonsPanel
				//
				resources.ApplyResources(this._arteryButtonsPanel, "_arteryButtonsPanel");
				this._arteryButtonsPanel.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.AddColumns;
				this._arteryButtonsPanel.Name = "_arteryButtonsPanel";
				//
				// _eraseBtn
				//
				resources.ApplyResources(this._eraseBtn, "_eraseBtn");
				this._eraseBtn.Name = "_eraseBtn";
				this._eraseBtn.UseVisualStyleBackColor = true;
				this._eraseBtn.Click += new System.EventHandler(this.OnErase);
				//
				// CalciumScoringForm
				//
				this.AcceptButton = this._closeBtn;
				resources.ApplyResources(this, "$this");
				this.CancelButton = this._closeBtn;
				this.Controls.Add(this._eraseBtn);
				this.Controls.Add(this._arteryButtonsPanel);
				this.Controls.Add(this._reportBtn);
				this.Controls.Add(this._instructionsLabel);
				this.Controls.Add(this._closeBtn);
				this.Controls.Add(this._scoresList);
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
				this.Name = "CalciumScoringForm";
				this.SaveLocation = true;
				this.SaveSize = true;
				this.ShowInTaskbar = false;
				this.TopMost = true;
				this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnClosed);
				this.ResumeLayout(false);
			}

		#endregion

		#region Private Types

			/// <summary>
			/// One list row: artery name, then lesion count, then volume and score each with one
			/// decimal.
			/// </summary>
			private class ArteryCalciumScoreItem : ListViewItem  {
				public ArteryCalciumScoreItem(ArteryCalciumScore score) : this(score.Artery.ToString(), score) {
				}
				public ArteryCalciumScoreItem(string name, ArteryCalciumScore score) {
					Text = name;
					SubItems.Add(score.Lesions.ToString());
					SubItems.Add(score.Volume.ToString("F1"));
					SubItems.Add(score.Score.ToString("F1"));
				}
			}

			/// <summary>
			/// A radio button drawn as a push button in the artery's lesion color; the checked one
			/// is shown bold and underlined.
			/// </summary>
			class ArteryButton : RadioButton {
				public ArteryButton(CoronaryArtery artery) {
					Appearance = Appearance.Button;
					TextAlign = ContentAlignment.MiddleCenter;
					Text = artery.ToString();
					BackColor = AnnotationCalciumScore.GetLesionAnnotationColor(artery);
					_artery = artery;
				}
				protected override void OnCheckedChanged(EventArgs e) {
					base.OnCheckedChanged(e);

					if (Checked) {
						Font = new Font(Font, FontStyle.Bold | FontStyle.Underline);
					} else {
						Font = new Font(Font, FontStyle.Regular);
					}
				}
				public CoronaryArtery Artery {
					get {
						return _artery;
					}
				}

				private CoronaryArtery _artery;
			}
		#endregion
	}

	/// <summary>
	/// Event data carrying a single artery.
	/// </summary>
	public class ScoringEventArgs : EventArgs {
		public CoronaryArtery Artery;
		public ScoringEventArgs(CoronaryArtery artery) {
			Artery = artery;
		}
	}

	/// <summary>
	/// One score row; Artery is CoronaryArtery.All for the total row.
	/// </summary>
	public class ArteryCalciumScore {
		public CoronaryArtery Artery;
		public int Lesions;
		public double Score;
		public double Volume;
	}
}
