using System;
using System.Drawing;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer
{
	/// <summary>
	/// User control that hosts the strip and tiled ECG graph views.
	/// </summary>
	public class ECGDisplayer : System.Windows.Forms.UserControl
	{
	
		/// <summary>
		/// Active view that every forwarding property and method below acts on. It starts as the
		/// strip view and is changed only by AddGraph and Clear.
		/// </summary>
		IECGraph _ecgGraph;

		ECGGraphStripView _ecgGraphStrip;

		ECGGraphTiledView _ecgGraphTiled;


		/// <summary>
		/// Raised whenever either view reports a change through GraphChanged. The sender is the
		/// view that changed.
		/// </summary>
		public System.EventHandler UpdateHandler;

		/// <summary>
		/// Indicates wether the ecg series is a baseline or a comparison
		/// </summary>
		bool _isComparison;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		Font _textFont = new Font(FontFamily.GenericMonospace, 10f, FontStyle.Regular);

		/// <summary>
		/// constructor
		/// </summary>
		public ECGDisplayer()
		{
			InitializeComponent();
			// Both views are built up front and are fed the same series, so a layout switch shows
			// the same data. The strip view is active but is not placed in Controls until
			// FinishSetup.
			_ecgGraphStrip = new ECGGraphStripView();
			_ecgGraphTiled = new ECGGraphTiledView();
			_ecgGraphStrip.update = new EventHandler(GraphChanged);
			_ecgGraphTiled.update = new EventHandler(GraphChanged);
			_ecgGraph = _ecgGraphStrip;
		}

		/// <summary>
		/// Place Graph in Display only on initial screen
		/// </summary>
		public void FinishSetup()
		{
			// Only the strip view is placed here. ECGLayout swaps in the tiled view later.
			AddGraph(_ecgGraphStrip);
		}

		/// <summary>
		/// Indicates wether the ecg series is a baseline or a comparison
		/// </summary>
		public bool IsComparison
		{
			get
			{
				return _isComparison;
			}

			set
			{
				_isComparison = value;
				// Both views get the flag so it survives a switch between strip and tiled.
				_ecgGraphStrip.IsComparison = value;
				_ecgGraphTiled.IsComparison = value;
				Refresh();
			}
		}

		/// <summary>
		/// Call back that indicates that the series were modified
		/// </summary>
		void GraphChanged(Object sender, EventArgs e)
		{
			if (UpdateHandler != null)
				UpdateHandler(sender, e);
		}

		/// <summary>
		/// Add another series to display
		/// </summary>
		public void AddSeries(SeriesECG series)
		{
			// Added to both views so that either layout shows the same series. RemoveSeries
			// mirrors this.
			_ecgGraphStrip.Series.Add(series);
			_ecgGraphTiled.Series.Add(series);
		}


		/// <summary>
		/// Removes a series from the display list
		/// </summary>
		public void RemoveSeries(SeriesECG series)
		{
			_ecgGraphStrip.Series.Remove(series);
			_ecgGraphTiled.Series.Remove(series);
		}


		/// <summary>
		/// Add a derived series (superimposed)
		/// </summary>
		public void AddDerivedSeries(SeriesECG series)
		{
			// Derived series are kept in both views in the same way as plain series.
			_ecgGraphStrip.DerivedSeries.Add(series);
			_ecgGraphTiled.DerivedSeries.Add(series);
		}

		/// <summary>
		/// Removes a derived series from the display list
		/// </summary>
		public void RemoveDerivedSeries(SeriesECG series)
		{
			_ecgGraphStrip.DerivedSeries.Remove(series);
			_ecgGraphTiled.DerivedSeries.Remove(series);
		}

		/// <summary>
		/// Removes all derived series and still series (useful for clear, or new)
		/// </summary>
		public void RemoveAllSeries(SeriesECG series)
		{
			// Empties both plain and derived lists in both views. The views themselves stay in
			// place.
			_ecgGraphStrip.Series.Clear();
            _ecgGraphStrip.DerivedSeries.Clear();
            _ecgGraphTiled.Series.Clear();
            _ecgGraphTiled.DerivedSeries.Clear();
		}


		/// <summary>
		/// adds a graph to the display
		/// </summary>
		public void AddGraph(ECGGraphBase graph)
		{
			// AddGraph also makes the graph the active view, so all forwarding members follow it
			// from here on.
			graph.Dock = DockStyle.Fill;
			Controls.Add(graph);
			_ecgGraph = graph;
		}

		/// <summary>
		/// Remove a graph from the display
		/// </summary>
		public void RemoveGraph(ECGGraphBase graph)
		{
			// The active view is left unchanged here. Callers add another graph straight after.
			Controls.Remove(graph);
		}

		/// <summary>
		/// Current Display is Strip or not
		/// </summary>
		public bool IsStripView
		{
			get
			{
				return _ecgGraph.IsStripView(ECGLayout);
			}
		}

		/// <summary>
		/// BackColor gets passed into Display
		/// </summary>
		public Color GraphBackgroundColor
		{
			get
			{
				return _ecgGraph.GraphBackgroundColor;
			}
			set
			{
				_ecgGraph.GraphBackgroundColor = value;
			}
		}

		/// <summary>
		/// Indicates whether the rhythm is displayed
		/// </summary>
		public bool IsRhythm
		{
			get
			{
				return _ecgGraph.DisplayRhythm;
			}
		}

		/// <summary>
		/// Gets or sets the layout of the display
		/// </summary>
		public layoutECG ECGLayout
		{
			get
			{
				return _ecgGraph.ECGlayout;
			}
			set
			{
				// The kind of the requested layout decides which view ends up active. The check is
				// asked of the current view.
				if (_ecgGraph.IsStripView(value))
				{
					// Switch from Tiled to Strip View
					if (_ecgGraph != _ecgGraphStrip)
					{
						// Order matters. The old view is removed, the rhythm/beat mode is copied
						// so the user's choice carries over, and then AddGraph makes the new view
						// active so the layout below lands on it.
						RemoveGraph(_ecgGraphTiled);
						_ecgGraphStrip.DisplayRhythm = _ecgGraphTiled.DisplayRhythm;
						AddGraph(_ecgGraphStrip);
					}
					_ecgGraph.ECGlayout = value;
				}
				else
				{
					// Switch from Strip to Tiled
					if (_ecgGraph != _ecgGraphTiled)
					{
						// The same swap applies in the other direction. Replay is then switched
						// off on the strip view that was left, because the tiled view has no
						// replay.
						RemoveGraph(_ecgGraphStrip);
						_ecgGraphTiled.DisplayRhythm = _ecgGraphStrip.DisplayRhythm;
						AddGraph(_ecgGraphTiled);

						// No Replay in Tiled Mode
						_ecgGraphStrip.ToggleReplay(false);
					}
					_ecgGraph.ECGlayout = value;
				}
			}
		}

		/// <summary>
		/// Toggle Display to or from Beat and Rhythm
		/// </summary>
		public void ToggleRhythmBeat()
		{
			// The beat view needs beat data. Without it the display stays in rhythm and the user
			// is told. Switching back to rhythm is always allowed.
			if (_ecgGraph.DisplayRhythm && !_ecgGraph.HasBeatInfo())
			{
				_ecgGraph.DisplayRhythm = true;
				MessageBox.Show(Strings.NoBeatDataAvailable);
			}
			else
				_ecgGraph.DisplayRhythm = !_ecgGraph.DisplayRhythm;
		}

		/// <summary>
		/// Toogle Superimposed option
		/// </summary>
		public void ToggleSuperimposed()
		{
			_ecgGraph.Superimposed = !_ecgGraph.Superimposed;
		}


		/// <summary>
		/// Is Display Superimposed
		/// </summary>
		public bool Superimposed
		{
			get
			{
				return _ecgGraph.Superimposed;
			}
		}

		/// <summary>
		/// Toggle Animation
		/// </summary>
		public void ToggleReplay()
		{
			_ecgGraph.ToggleReplay();
		}

		/// <summary>
		/// Gets or set the zoom level in %
		/// </summary>
		public float Zoom
		{
			get
			{
				return _ecgGraph.Zoom;
			}
			set
			{
				_ecgGraph.Zoom = value;
			}
		}

		/// <summary>
		/// Get the full zoom level of the display
		/// </summary>
		public float FullZoom
		{
			get
			{
				return _ecgGraph.FullZoom;
			}
		}
      /// <summary>
      /// Get or Set calibration pulse
      /// </summary>
      public float CalibrationPulse
      {
         get
         {
            return _ecgGraph.CalibrationPulse;
         }
         set
         {
            _ecgGraph.CalibrationPulse = value;
         }
      }

		/// <summary>
		/// Get or Set Current Display Second
		/// </summary>
		public float CurrentSecond
		{
			get
			{
				return _ecgGraph.CurrentSeconds;
			}
			set
			{
				_ecgGraph.CurrentSeconds = value;
			}
		}

		/// <summary>
		/// Gets or Sets now much mVolt are displayed
		/// </summary>
		public float CurrentmVolt 
		{
			get
			{
				return _ecgGraph.CurrentmVolt;
			}
			set
			{
				_ecgGraph.CurrentmVolt = value;
			}
		}
		
		/// <summary>
		/// Gets how many mVolt are displayed per default
		/// </summary>
		public float MiliVoltsForDisplay 
		{
			get
			{
				return _ecgGraph.GetmVoltsForDisplay();
			}
		}

		/// <summary>
		/// Get how many seconds per screen are displayed per default
		/// </summary>
		public float SecondsForDisplay 
		{
			get
			{
				return _ecgGraph.GetSecondsForDisplay();
			}
		}

	
		/// <summary>
		/// Converts seconds into Zoom level
		/// </summary>
		public float SecondsToZoom(float sec)
		{
			// The conversion uses the active view, so the result depends on the current layout.
			return _ecgGraph.SecondsToZoom(sec);
		}

		/// <summary>
		/// Convert millivolts to Zoom level
		/// </summary>
		public float MiliVoltsToZoom(float volt)
		{
			return _ecgGraph.MiliVoltsToZoom(volt);
		}


		/// <summary>
		/// Add a milliseconds caliper
		/// </summary>
		public void AddMiliSecondsCaliper()
		{
			this._ecgGraph.AddMiliSecondsCaliper();
		}

		/// <summary>
		/// Add a microvolt caliper
		/// </summary>
		public void AddMicroVoltCaliper()
		{
			this._ecgGraph.AddMicroVoltCaliper();
		}

		/// <summary>
		/// Clear All data
		/// </summary>
		public void Clear()
		{
			// New, empty views replace the old ones and drop all series and settings. Neither is
			// placed in Controls here.
			_ecgGraphStrip = new ECGGraphStripView();
			_ecgGraphTiled = new ECGGraphTiledView();
			_ecgGraphStrip.update = new EventHandler(GraphChanged);
			_ecgGraphTiled.update = new EventHandler(GraphChanged);
			_ecgGraph = _ecgGraphStrip;
		}

		/// <summary>
		/// Go into Print Mode
		/// </summary>
		public void FormatForPrint(ECGPrintState state)
		{
			// Printing uses a white background on the control and on both views.
			this.BackColor = Color.White;
			this._ecgGraphStrip.BackColor = Color.White;
			this._ecgGraphTiled.BackColor = Color.White;
		}

		/// <summary>
		/// Come out of Print Mode
		/// </summary>
		public void RecoverFromPrintFormat()
		{
			// This sets the system control colour, not any colour that was in place before
			// printing.
			this.BackColor = SystemColors.Control;
			this._ecgGraphStrip.BackColor = SystemColors.Control;
			this._ecgGraphTiled.BackColor = SystemColors.Control;
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ECGDisplayer
			// 
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ECGDisplayer));
			this.Name = "ECGDisplayer";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}
		#endregion
	}
}
