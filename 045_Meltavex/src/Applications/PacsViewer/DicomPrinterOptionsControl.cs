/*
 * Lets the user choose DICOM film-print options for one printer, offering only the choices that
 * printer reports it supports. Assigning Printer fills each combo box with the enum values whose
 * bits are set in the printer's capability masks. It also loads the tiling dialog with the
 * supported grid layouts, then restores earlier choices from the per-printer settings store
 * through the typed properties. SaveSelections reads those same properties back into the store
 * under the printer's ID, and saves the zoom type as one shared value. Clicking the preview grid
 * opens the tiling dialog; the chosen layout resizes the grid and raises ImageFormatChanged.
 * Orientation changes resize the preview, and picking the true-size zoom entry locks the layout to
 * 1x1.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Meltavex.PACS.Services;
using Meltavex.Dicom;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
	public class DicomPrinterOptionsControl : System.Windows.Forms.UserControl
	{
		private PrinterInfo printer;
		private TilingImageFormatDialog imageFormatDialog = new TilingImageFormatDialog();
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private Label label5;
		private Label label6;
		private Label label7;
		private ComboBox filmOrientationCombo;
		private ComboBox priorityCombo;
		private ComboBox borderDensityCombo;
		private ComboBox smoothingTypeCombo;
		private ComboBox magTypeCombo;
		private ComboBox mediumTypeCombo;
		private ComboBox filmSizeCombo;
		private HPSeriesPanel formatPanel;
		private CheckBox print8BitCheck;
		private Label imageFormatLabel;
		private Label filmDestinationLabel;
		private ComboBox filmDestinationCombo;
		private Label label8;
		private ComboBox _zoom;
		private System.ComponentModel.Container components = null;

		public DicomPrinterOptionsControl()
		{
			InitializeComponent();

			// The hanging-protocol area is inset 2 pixels on every side of the preview panel, e.g.
			// a 144x168 panel gives (2, 2, 140, 164); OnFilmOrientationChanged repeats this
			// whenever the panel is resized.
			formatPanel.HangingProtocol.Rectangle = new Rectangle(2, 2, formatPanel.Width - 4, formatPanel.Height - 4);
			// The tiling dialog is created once with the control and reused, so its layout list
			// must be rebuilt for each printer.
			imageFormatDialog.FormatChosen += new TilingImageFormatDialog.FormatChosenHandler(OnImageFormatChosen);
		}

		public PrinterInfo Printer
		{
			get { return printer; }
			set
			{
				// Only a different printer object triggers a reload, so reassigning the same
				// instance keeps unsaved edits instead of re-reading the store.
				if (printer != value)
				{
					printer = value;
					PopulateControls();
				}
			}
		}


		/// <summary>
		/// The getters cast the selected item and so need a selection, which exists only after a
		/// printer has filled the lists. The setter searches with a fresh wrapper, so a match
		/// depends on the wrapper's equality. A value the printer does not offer falls back to the
		/// first entry, which requires the list to be non-empty. The other enum-backed properties
		/// follow the same pattern.
		/// </summary>
		public PrinterOptions.FilmOrientations FilmOrientation
		{
			get { return ((EnumComboBoxItem<PrinterOptions.FilmOrientations>)filmOrientationCombo.SelectedItem).EnumItem; }
			set
			{
				int index = filmOrientationCombo.Items.IndexOf(new EnumComboBoxItem<PrinterOptions.FilmOrientations>(value));
				if (index < 0)
					index = 0;
				filmOrientationCombo.SelectedIndex = index;
			}
		}


		public PrinterOptions.PrintPriorities Priority
		{
			get { return ((EnumComboBoxItem<PrinterOptions.PrintPriorities>)priorityCombo.SelectedItem).EnumItem; }
			set
			{
				int index = priorityCombo.Items.IndexOf(new EnumComboBoxItem<PrinterOptions.PrintPriorities>(value));
				if (index < 0)
					index = 0;
				priorityCombo.SelectedIndex = index;
			}
		}


		public PrinterOptions.BorderDensities BorderDensity
		{
			get { return ((EnumComboBoxItem<PrinterOptions.BorderDensities>)borderDensityCombo.SelectedItem).EnumItem; }
			set
			{
				int index = borderDensityCombo.Items.IndexOf(new EnumComboBoxItem<PrinterOptions.BorderDensities>(value));
				if (index < 0)
					index = 0;
				borderDensityCombo.SelectedIndex = index;
			}
		}


		public PrinterOptions.SmoothingTypes SmoothingType
		{
			get { return ((EnumComboBoxItem<PrinterOptions.SmoothingTypes>)smoothingTypeCombo.SelectedItem).EnumItem; }
			set
			{
				int index = smoothingTypeCombo.Items.IndexOf(new EnumComboBoxItem<PrinterOptions.SmoothingTypes>(value));
				if (index < 0)
					index = 0;
				smoothingTypeCombo.SelectedIndex = index;
			}
		}


		public PrinterOptions.MagnificationTypes MagnificationType
		{
			get { return ((EnumComboBoxItem<PrinterOptions.MagnificationTypes>)magTypeCombo.SelectedItem).EnumItem; }
			set
			{
				int index = magTypeCombo.Items.IndexOf(new EnumComboBoxItem<PrinterOptions.MagnificationTypes>(value));
				if (index < 0)
					index = 0;
				magTypeCombo.SelectedIndex = index;
			}
		}


		public PrinterOptions.MediumTypes MediumType
		{
			get { return ((EnumComboBoxItem<PrinterOptions.MediumTypes>)mediumTypeCombo.SelectedItem).EnumItem; }
			set
			{
				int index = mediumTypeCombo.Items.IndexOf(new EnumComboBoxItem<PrinterOptions.MediumTypes>(value));
				if (index < 0)
					index = 0;
				mediumTypeCombo.SelectedIndex = index;
			}
		}


		public PrinterOptions.FilmSizes FilmSize
		{
			get { return ((EnumComboBoxItem<PrinterOptions.FilmSizes>)filmSizeCombo.SelectedItem).EnumItem; }
			set
			{
				int index = filmSizeCombo.Items.IndexOf(new EnumComboBoxItem<PrinterOptions.FilmSizes>(value));
				if (index < 0)
					index = 0;
				filmSizeCombo.SelectedIndex = index;
			}
		}


		/// <summary>
		/// Rows map to the grid's Dimensions.Height; Size is a struct, so it is copied, changed and
		/// assigned back as a whole.
		/// </summary>
		public uint NumRows
		{
			get { return (uint)formatPanel.HangingProtocol.Dimensions.Height; }
			set
			{
				Size dims = formatPanel.HangingProtocol.Dimensions;
				dims.Height = (int)value;
				formatPanel.HangingProtocol.Dimensions = dims;
			}
		}


		/// <summary>
		/// Columns map to Dimensions.Width, matching the (columns, rows) order used in
		/// OnImageFormatChosen.
		/// </summary>
		public uint NumColumns
		{
			get { return (uint)formatPanel.HangingProtocol.Dimensions.Width; }
			set
			{
				Size dims = formatPanel.HangingProtocol.Dimensions;
				dims.Width = (int)value;
				formatPanel.HangingProtocol.Dimensions = dims;
			}
		}


		public bool Print8Bit
		{
			get { return print8BitCheck.Checked; }
			set { print8BitCheck.Checked = value; }
		}

		public ZoomType ZoomType
		{
			get
			{
				// The true-size entry is a plain string rather than an enum wrapper, so it must be
				// matched by text before the cast is tried.
				if (_zoom.SelectedItem.ToString() == Strings.R_DicomPrinterOptionsControl0001)
					return ZoomType.TrueSize;
				else
					return ((EnumComboBoxItem<ZoomType>)_zoom.SelectedItem).EnumItem;
			}
			set
			{
				// TrueSize maps to the single true-size entry. If that entry was not added, the selection is left
				// unchanged.
				if (value == ZoomType.TrueSize)
					_zoom.SelectedItem = Strings.R_DicomPrinterOptionsControl0001;
				else
					_zoom.SelectedItem = new EnumComboBoxItem<ZoomType>(value);
			}
		}

		public PrinterOptions.FilmDestinations FilmDestination
		{
			get { return ((EnumComboBoxItem<PrinterOptions.FilmDestinations>)filmDestinationCombo.SelectedItem).EnumItem; }
			set
			{
				int index = filmDestinationCombo.Items.IndexOf(new EnumComboBoxItem<PrinterOptions.FilmDestinations>(value));
				if (index < 0)
					index = 0;
				filmDestinationCombo.SelectedIndex = index;
			}
		}

		/// <summary>
		/// Does nothing without a printer. It reads every property, so each list must hold a
		/// selection. Printer options are saved per printer ID, while ZoomType goes to a single
		/// shared value that applies to all printers.
		/// </summary>
		public void SaveSelections()
		{
			if (printer == null)
				return;

			DcmPrintSettings.PrinterSettings ps = App.Instance.Preferences.General.DcmPrintSettings.GetPrinterSettings(printer.ID);
			ps.filmOrientation = FilmOrientation;
			ps.priority = Priority;
			ps.borderDensity = BorderDensity;
			ps.smoothingType = SmoothingType;
			ps.magType = MagnificationType;
			ps.mediumType = MediumType;
			ps.filmSize = FilmSize;
			ps.numRows = NumRows;
			ps.numColumns = NumColumns;
			ps.print8Bit = Print8Bit;
			ps.filmDestination = FilmDestination;
			App.Instance.Preferences.General.DcmPrintSettings.SetPrinterSettings(ps);
			App.Instance.Preferences.General.DcmPrintSettings.ZoomType = ZoomType;
		}

		/// <summary>
		/// Raised only when the user picks a layout in the tiling dialog, not when NumRows or
		/// NumColumns are set in code.
		/// </summary>
		public event EventHandler ImageFormatChanged;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The zoom combo takes its resources and Name from the "comboBox1" key. It listens to
		/// SelectionChangeCommitted, which WinForms raises only for user changes, while the
		/// orientation combo uses SelectedIndexChanged, which also fires for changes made in code.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DicomPrinterOptionsControl));
            this.filmOrientationCombo = new System.Windows.Forms.ComboBox();
            this.priorityCombo = new System.Windows.Forms.ComboBox();
            this.borderDensityCombo = new System.Windows.Forms.ComboBox();
            this.smoothingTypeCombo = new System.Windows.Forms.ComboBox();
            this.magTypeCombo = new System.Windows.Forms.ComboBox();
            this.mediumTypeCombo = new System.Windows.Forms.ComboBox();
            this.filmSizeCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.imageFormatLabel = new System.Windows.Forms.Label();
            this.formatPanel = new HPSeriesPanel();
            this.print8BitCheck = new System.Windows.Forms.CheckBox();
            this.filmDestinationLabel = new System.Windows.Forms.Label();
            this.filmDestinationCombo = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this._zoom = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // filmOrientationCombo
            // 
            resources.ApplyResources(this.filmOrientationCombo, "filmOrientationCombo");
            this.filmOrientationCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.filmOrientationCombo.Name = "filmOrientationCombo";
            this.filmOrientationCombo.SelectedIndexChanged += new System.EventHandler(this.OnFilmOrientationChanged);
            // 
            // priorityCombo
            // 
            resources.ApplyResources(this.priorityCombo, "priorityCombo");
            this.priorityCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.priorityCombo.Name = "priorityCombo";
            // 
            // borderDensityCombo
            // 
            resources.ApplyResources(this.borderDensityCombo, "borderDensityCombo");
            this.borderDensityCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.borderDensityCombo.Name = "borderDensityCombo";
            // 
            // smoothingTypeCombo
            // 
            resources.ApplyResources(this.smoothingTypeCombo, "smoothingTypeCombo");
            this.smoothingTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.smoothingTypeCombo.Name = "smoothingTypeCombo";
            // 
            // magTypeCombo
            // 
            resources.ApplyResources(this.magTypeCombo, "magTypeCombo");
            this.magTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.magTypeCombo.Name = "magTypeCombo";
            // 
            // mediumTypeCombo
            // 
            resources.ApplyResources(this.mediumTypeCombo, "mediumTypeCombo");
            this.mediumTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mediumTypeCombo.Name = "mediumTypeCombo";
            // 
            // filmSizeCombo
            // 
            resources.ApplyResources(this.filmSizeCombo, "filmSizeCombo");
            this.filmSizeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.filmSizeCombo.Name = "filmSizeCombo";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // imageFormatLabel
            // 
            resources.ApplyResources(this.imageFormatLabel, "imageFormatLabel");
            this.imageFormatLabel.Name = "imageFormatLabel";
            // 
            // formatPanel
            // 
            resources.ApplyResources(this.formatPanel, "formatPanel");
            this.formatPanel.AllowDrop = true;
            this.formatPanel.BackColor = System.Drawing.Color.Black;
            this.formatPanel.Document = null;
            this.formatPanel.ID = -1;
            this.formatPanel.Name = "formatPanel";
            this.formatPanel.Click += new System.EventHandler(this.OnFormatPanelClicked);
            // 
            // print8BitCheck
            // 
            resources.ApplyResources(this.print8BitCheck, "print8BitCheck");
            this.print8BitCheck.Checked = true;
            this.print8BitCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.print8BitCheck.Name = "print8BitCheck";
            // 
            // filmDestinationLabel
            // 
            resources.ApplyResources(this.filmDestinationLabel, "filmDestinationLabel");
            this.filmDestinationLabel.Name = "filmDestinationLabel";
            // 
            // filmDestinationCombo
            // 
            resources.ApplyResources(this.filmDestinationCombo, "filmDestinationCombo");
            this.filmDestinationCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.filmDestinationCombo.Name = "filmDestinationCombo";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // _zoom
            // 
            this._zoom.FormattingEnabled = true;
            resources.ApplyResources(this._zoom, "comboBox1");
            this._zoom.Name = "comboBox1";
            this._zoom.SelectionChangeCommitted += new System.EventHandler(this.OnZoomChanged);
            this._zoom.DropDownStyle = ComboBoxStyle.DropDownList;
            // 
            // DicomPrinterOptionsControl
            // 
            this.Controls.Add(this._zoom);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.filmDestinationCombo);
            this.Controls.Add(this.filmDestinationLabel);
            this.Controls.Add(this.print8BitCheck);
            this.Controls.Add(this.formatPanel);
            this.Controls.Add(this.imageFormatLabel);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.filmSizeCombo);
            this.Controls.Add(this.mediumTypeCombo);
            this.Controls.Add(this.magTypeCombo);
            this.Controls.Add(this.smoothingTypeCombo);
            this.Controls.Add(this.borderDensityCombo);
            this.Controls.Add(this.priorityCombo);
            this.Controls.Add(this.filmOrientationCombo);
            this.Name = "DicomPrinterOptionsControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}


		/// <summary>
		/// Rebuilds every list from the current printer. With no printer the lists are emptied, the
		/// 8-bit box is checked and disabled, and the grid is reset to 1x1. The zoom list is
		/// rebuilt in both cases.
		/// </summary>
		private void PopulateControls()
		{
			if (printer == null)
			{
				filmOrientationCombo.Items.Clear();
				priorityCombo.Items.Clear();
				borderDensityCombo.Items.Clear();
				smoothingTypeCombo.Items.Clear();
				magTypeCombo.Items.Clear();
				mediumTypeCombo.Items.Clear();
				filmSizeCombo.Items.Clear();
				filmDestinationCombo.Items.Clear();
				print8BitCheck.Checked = true;
				print8BitCheck.Enabled = false;
				formatPanel.HangingProtocol.Dimensions = new Size(1, 1);
				imageFormatDialog.ClearImageFormats();
			}
			else
			{
				// Film Orientation
				PrinterOptions.FilmOrientations filmOrientationFlags = (PrinterOptions.FilmOrientations)printer.FilmOrientations;
				// Each block adds every enum value that shares at least one bit with the printer's
				// mask, in Enum.GetValues order, which sorts by underlying value. A member whose
				// value is zero is never added. For example, a mask with two single-bit members
				// set yields exactly two entries.
				filmOrientationCombo.Items.Clear();
				foreach (PrinterOptions.FilmOrientations opt in Enum.GetValues(typeof(PrinterOptions.FilmOrientations)))
				{
					if ((filmOrientationFlags & opt) != (PrinterOptions.FilmOrientations)0)
					{
						filmOrientationCombo.Items.Add(new EnumComboBoxItem<PrinterOptions.FilmOrientations>(opt));
					}
				}

				// Print Priority
				PrinterOptions.PrintPriorities printPriorityFlags = (PrinterOptions.PrintPriorities)printer.PrintPriorities;
				priorityCombo.Items.Clear();
				foreach (PrinterOptions.PrintPriorities opt in Enum.GetValues(typeof(PrinterOptions.PrintPriorities)))
				{
					if ((printPriorityFlags & opt) != (PrinterOptions.PrintPriorities)0)
					{
						priorityCombo.Items.Add(new EnumComboBoxItem<PrinterOptions.PrintPriorities>(opt));
					}
				}

				// Border Density
				PrinterOptions.BorderDensities borderDensityFlags = (PrinterOptions.BorderDensities)printer.BorderDensities;
				borderDensityCombo.Items.Clear();
				foreach (PrinterOptions.BorderDensities opt in Enum.GetValues(typeof(PrinterOptions.BorderDensities)))
				{
					if ((borderDensityFlags & opt) != (PrinterOptions.BorderDensities)0)
					{
						borderDensityCombo.Items.Add(new EnumComboBoxItem<PrinterOptions.BorderDensities>(opt));
					}
				}

				// Smoothing Type
				PrinterOptions.SmoothingTypes smoothingTypeFlags = (PrinterOptions.SmoothingTypes)printer.SmoothingTypes;
				smoothingTypeCombo.Items.Clear();
				foreach (PrinterOptions.SmoothingTypes opt in Enum.GetValues(typeof(PrinterOptions.SmoothingTypes)))
				{
					if ((smoothingTypeFlags & opt) != (PrinterOptions.SmoothingTypes)0)
					{
						smoothingTypeCombo.Items.Add(new EnumComboBoxItem<PrinterOptions.SmoothingTypes>(opt));
					}
				}

				// Magnification Type
				PrinterOptions.MagnificationTypes magTypeFlags = (PrinterOptions.MagnificationTypes)printer.MagnificationTypes;
				magTypeCombo.Items.Clear();
				foreach (PrinterOptions.MagnificationTypes opt in Enum.GetValues(typeof(PrinterOptions.MagnificationTypes)))
				{
					if ((magTypeFlags & opt) != (PrinterOptions.MagnificationTypes)0)
					{
						magTypeCombo.Items.Add(new EnumComboBoxItem<PrinterOptions.MagnificationTypes>(opt));
					}
				}

				// Medium Type
				PrinterOptions.MediumTypes mediumTypeFlags = (PrinterOptions.MediumTypes)printer.MediumTypes;
				mediumTypeCombo.Items.Clear();
				foreach (PrinterOptions.MediumTypes opt in Enum.GetValues(typeof(PrinterOptions.MediumTypes)))
				{
					if ((mediumTypeFlags & opt) != (PrinterOptions.MediumTypes)0)
					{
						mediumTypeCombo.Items.Add(new EnumComboBoxItem<PrinterOptions.MediumTypes>(opt));
					}
				}

				// Film Format/Size
				PrinterOptions.FilmSizes filmSizeFlags = (PrinterOptions.FilmSizes)printer.FilmSizes;
				filmSizeCombo.Items.Clear();
				foreach (PrinterOptions.FilmSizes opt in Enum.GetValues(typeof(PrinterOptions.FilmSizes)))
				{
					if ((filmSizeFlags & opt) != (PrinterOptions.FilmSizes)0)
					{
						filmSizeCombo.Items.Add(new EnumComboBoxItem<PrinterOptions.FilmSizes>(opt));
					}
				}

				// Film Destination
				PrinterOptions.FilmDestinations filmDestinationFlags = (PrinterOptions.FilmDestinations)printer.FilmDestinations;
				filmDestinationCombo.Items.Clear();
				foreach (PrinterOptions.FilmDestinations opt in Enum.GetValues(typeof(PrinterOptions.FilmDestinations)))
				{
					if ((filmDestinationFlags & opt) != (PrinterOptions.FilmDestinations)0)
					{
						filmDestinationCombo.Items.Add(new EnumComboBoxItem<PrinterOptions.FilmDestinations>(opt));
					}
				}

				// 8 or 12 bit
				print8BitCheck.Enabled = printer.Supports12Bit;

				// Tiling
				imageFormatDialog.ClearImageFormats();
				// Each of the 11 low bits adds one fixed layout, and higher bits are ignored. For
				// example, ImageFormats = 5 sets bits 1 and 4 and adds (1, 1) and (2, 2).
				short tiling = printer.ImageFormats;
					if ((tiling & 1) > 0)
						imageFormatDialog.AddImageFormat(1, 1);
					if ((tiling & 2) > 0)
						imageFormatDialog.AddImageFormat(2, 1);
					if ((tiling & 4) > 0)
						imageFormatDialog.AddImageFormat(2, 2);
					if ((tiling & 8) > 0)
						imageFormatDialog.AddImageFormat(3, 2);
					if ((tiling & 16) > 0)
						imageFormatDialog.AddImageFormat(4, 2);
					if ((tiling & 32) > 0)
						imageFormatDialog.AddImageFormat(3, 3);
					if ((tiling & 64) > 0)
						imageFormatDialog.AddImageFormat(4, 3);
					if ((tiling & 128) > 0)
						imageFormatDialog.AddImageFormat(5, 3);
					if ((tiling & 256) > 0)
						imageFormatDialog.AddImageFormat(6, 3);
					if ((tiling & 512) > 0)
						imageFormatDialog.AddImageFormat(4, 4);
					if ((tiling & 1024) > 0)
						imageFormatDialog.AddImageFormat(5, 4);

				// Select the settings (from the settings store)
				DcmPrintSettings.PrinterSettings ps = App.Instance.Preferences.General.DcmPrintSettings.GetPrinterSettings(printer.ID);
				// Selections are restored only after every list has been filled, because the
				// setters look up indices in those lists. Setting FilmOrientation here fires
				// SelectedIndexChanged, which resizes the preview for the stored orientation.
				FilmOrientation = ps.filmOrientation;
				Priority = ps.priority;
				BorderDensity = ps.borderDensity;
				SmoothingType = ps.smoothingType;
				MagnificationType = ps.magType;
				MediumType = ps.mediumType;
				FilmSize = ps.filmSize;
				NumRows = ps.numRows;
				NumColumns = ps.numColumns;
				Print8Bit = ps.print8Bit;
				FilmDestination = ps.filmDestination;
			}

			// The localized true-size entry goes first, and only when the printer supports it, so
			// the zoom list never offers true size without a printer.
			_zoom.Items.Clear();
			if (printer != null && printer.SupportsTrueSize)
				_zoom.Items.Add(Strings.R_DicomPrinterOptionsControl0001);
			foreach (ZoomType z in Enum.GetValues(typeof(ZoomType)))
			{
				// Only ViewSettings and NoZoom are added from the enum; the other zoom types
				// cannot be chosen here.
				if (z == ZoomType.ViewSettings || z == ZoomType.NoZoom)
					_zoom.Items.Add(new EnumComboBoxItem<ZoomType>(z));
			}
			// Setting the selection in code does not raise SelectionChangeCommitted. A stored
			// true-size zoom therefore does not force the 1x1 layout or disable the grid here.
			ZoomType = App.Instance.Preferences.General.DcmPrintSettings.ZoomType;
			
			// Redraws the grid after its dimensions were changed above.
			formatPanel.HangingProtocol.UpdateControls();
		}

		private void OnFormatPanelClicked(object sender, EventArgs e)
		{
			// Cursor.Position is in screen coordinates, so the modeless dialog opens at the mouse
			// pointer.
			imageFormatDialog.Location = new Point(Cursor.Position.X, Cursor.Position.Y);
			imageFormatDialog.Show();
		}

		private void OnImageFormatChosen(TilingImageFormatDialog sender, uint numRows, uint numColumns)
		{
			// The dialog reports rows and columns, while Size takes width (columns) first and
			// height (rows) second.
			formatPanel.HangingProtocol.Dimensions = new Size((int)numColumns, (int)numRows);
			formatPanel.HangingProtocol.UpdateControls();

			// Listeners are notified only after the grid has been redrawn with the new layout.
			if (ImageFormatChanged != null)
				ImageFormatChanged(this, EventArgs.Empty);
		}

		private void OnFilmOrientationChanged(object sender, EventArgs e)
		{
			EnumComboBoxItem<PrinterOptions.FilmOrientations> fo = (EnumComboBoxItem<PrinterOptions.FilmOrientations>)filmOrientationCombo.SelectedItem;
			// Any selection other than Landscape, including no selection while the list is being
			// cleared, uses the portrait size. The insets then give 140x164 for portrait and
			// 156x112 for landscape.
			if (fo == null || fo.EnumItem != PrinterOptions.FilmOrientations.Landscape)
			{
				formatPanel.Size = new Size(144, 168);
				imageFormatDialog.Portrait = true;
			}
			else
			{
				formatPanel.Size = new Size(160, 116);
				imageFormatDialog.Portrait = false;
			}

			formatPanel.HangingProtocol.Rectangle = new Rectangle(2, 2, formatPanel.Width - 4, formatPanel.Height - 4);
			formatPanel.HangingProtocol.UpdateControls();
		}

		private void OnZoomChanged(object sender, EventArgs e)
		{
			// Runs only on user-committed changes. Choosing true size forces a 1x1 layout and
			// disables the grid and its label. Choosing another zoom re-enables them but keeps the
			// 1x1 layout.
			bool fs = _zoom.SelectedItem.ToString() == Strings.R_DicomPrinterOptionsControl0001;

			if (fs)
			{
				NumRows = 1;
				NumColumns = 1;
				formatPanel.HangingProtocol.UpdateControls();
			}
			formatPanel.Enabled = !fs;
			imageFormatLabel.Enabled = !fs;

		}
	}
}
