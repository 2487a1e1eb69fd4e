/*
 * Edits a named set of saved search filters as a stack of rows in a two-column table: column 0
 * holds a minus button for every row after the first, and column 1 holds a FilterSearchControl.
 * One plus button sits in column 0 of the row after the last filter. Assigning FilterSet rebuilds
 * every row from the set's filters, and plus and minus clicks add or remove rows while
 * _filterCount tracks how many filter rows exist. Save copies the name and each row's current
 * filter back into the set; Save and Cancel both raise EditCompleted, and FiltersSaved tells which
 * one ran. Any change in row count raises ResizeDesired so the host can read DesiredHeight again.
 */
using System;
using System.Collections.Generic;

using System.Drawing;

using System.Windows.Forms;

using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.Resources;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
	public partial class FilterSetEditControl : UserControl
	{
		/// <summary>
		/// Size of the plus and minus buttons; its width and height also enter the row-width and
		/// desired-height arithmetic.
		/// </summary>
		private static readonly Size ImageSize = new Size(20, 20);

		/// <summary>
		/// Field-visibility flags given to every new or default filter row; each entry lines up
		/// with the field named beside it, and the last entry has no label.
		/// </summary>
		private static bool[] _defaultVisibleFilters = new bool[]
		{
			true,  // Patient ID
			true,  // Patient Name
	    false, // DOB
			false, // Sex

			true,  // Study Description
			false, // Study UID
			false, // Study ID
			false, // Accession Number
			false, // Modality
			false, // Referring Physician
			true,  // Study Date From
			true,  // Study Date To
			true,	 // Select Study Time
		  false, // Body Part
			false, // Number of Studies
		  false, // Number of Series
		  false, // Number of Instances
		  false, // Patient Age Range Start
			false, // Patient Age Range End
			false, // Series Description
			false, // Series Instance UID
			false, // Series Number
			false, // MRN
			false,
		};

		private FilterSet _filterSet;
		/// <summary>
		/// Created once and moved between rows rather than recreated; its image is only set in
		/// OnLoad.
		/// </summary>
		private readonly Button _plusButton = new Button();
		/// <summary>
		/// Number of filter rows; the plus button sits in row _filterCount, so rows 0 to
		/// _filterCount-1 hold filters.
		/// </summary>
		private int _filterCount;
		private readonly ToolTip _toolTip = new ToolTip();

		/// <summary>
		/// Sets padding for the three panels and configures the plus button once; no filter rows
		/// exist until FilterSet is assigned.
		/// </summary>
		public FilterSetEditControl()
		{
			InitializeComponent();

			FiltersSaved = false;

			_topPanel.Padding = new Padding(5, 5, 5, 2);
			_filtersetPanel.Padding = new Padding(5, 2, 3, 2);
			_bottomPanel.Padding = new Padding(5, 0, 5, 3);

			_plusButton.Anchor = AnchorStyles.Left;
			_plusButton.Margin = new Padding(0);
			_plusButton.Padding = new Padding(0);
			_plusButton.Size = ImageSize;
			_plusButton.Click += OnPlusButtonClicked;

			_plusButton.Location = new Point(0, 0);

			// add tooltip text
			_toolTip.SetToolTip(_plusButton, Strings.R_FilterSetEditControl0001);
		}

		/// <summary>
		/// Every assignment, including the same or a null value, tears down and rebuilds the filter
		/// rows through LayoutFilterSetControl.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public FilterSet FilterSet
		{
			get
			{
				return _filterSet;
			}
			set
			{
				_filterSet = value;
				LayoutFilterSetControl();
			}
		}

		/// <summary>
		/// True only after a Save with a non-empty name; Cancel sets it false before EditCompleted
		/// fires.
		/// </summary>
		public bool FiltersSaved
		{
			get;
			set;
		}

		public event EventHandler ResizeDesired;

		public event EventHandler EditCompleted;

		/// <summary>
		/// Sums the top and bottom panels' preferred heights, each filter row's DesiredHeight, one
		/// button height for the plus row, and one vertical panel margin per row including the plus
		/// row.
		/// </summary>
		public int DesiredHeight
		{
			get
			{
				int height = 0;
				foreach (object control in _filtersetPanel.Controls)
				{
					FilterSearchControl filterSearchControl = control as FilterSearchControl;
					if (filterSearchControl != null)
					{
						height += filterSearchControl.DesiredHeight;
					}
				}
				// Example: top 30, bottom 35, two filter rows of 100 each, a vertical margin of 6
				// and _filterCount 2 give 30 + 35 + 200 + 20 + 6 * 3 = 303.
				return _topPanel.PreferredSize.Height +
							 _bottomPanel.PreferredSize.Height +
							 height +
							 ( ImageSize.Height ) +
							 _filtersetPanel.Margin.Vertical * ( _filterCount + 1 );
			}
		}

		/// <summary>
		/// Leaves a single row-0 filter built from an empty Filter with the default visibility
		/// flags and no minus button; _filterCount ends at 1.
		/// </summary>
		public void ClearFilterSets()
		{
			_filtersetPanel.Controls.Clear();
			_filterCount = 0;
			AddFilterControl( new Filter(), _defaultVisibleFilters, _filterCount);
			++_filterCount;
		}

		/// <summary>
		/// Drops unsaved row edits by rebuilding from the currently assigned FilterSet.
		/// </summary>
		public void ResetFilters()
		{
			LayoutFilterSetControl();
		}

		/// <summary>
		/// The button shows no plus image until the control loads.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			// get bitmap
			var plus = global::Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("plus.png");

			_plusButton.Image = plus;
			base.OnLoad(e);
		}

		/// <summary>
		/// With a null set, the name box keeps its text, the panel ends up empty with no plus
		/// button, and _filterCount stays 0.
		/// </summary>
		private void LayoutFilterSetControl()
		{
			if (_filterSet != null)
			{
				_nameTextBox.Text = _filterSet.Name;
			}

			_filtersetPanel.SuspendLayout();

			// Existing row controls are disposed and the panel emptied before the rows are
			// rebuilt, so row numbers restart at 0.
			foreach (var control in _filtersetPanel.Controls)
			{
				((Control)control).Dispose();
			}
			_filtersetPanel.Controls.Clear();
			_filtersetPanel.Height = 0;
			_filtersetPanel.Width = this.Width;

			_filterCount = 0;
			if (_filterSet != null)
			{
				// An empty set still shows one editable row, which defaults to the offline data
				// source named by DefaultOfflineDSName, or to the online sources when exactly one
				// exists.
				if (_filterSet.Filters.Length == 0)
				{
					Filter f = new Filter();
					f.SelectedDataSources = new Meltavex.PACS.Data.DataSource[] { App.Instance.DataSources.FindByName(Strings.DefaultOfflineDSName) };
					if (App.Instance.DataSources.OnlineSources.Length == 1)
						f.SelectedDataSources = App.Instance.DataSources.OnlineSources;

					AddFilterControl(f, _defaultVisibleFilters, _filterCount);
					++_filterCount;
				}
				else
				{
					// Each saved filter brings its own visibility flags, and rows follow the order
					// of the set's Filters array.
					foreach (SavedFilter fs in _filterSet.Filters)
					{
						AddFilterControl(fs.filter, fs.filterVisible, _filterCount);
						++_filterCount;
					}
				}

				// add plus button
				_filtersetPanel.Controls.Add(_plusButton, 0, _filterCount);
			}

			// Raised before ResumeLayout so the host can resize for the new row count.
			OnFilterControlResizeDesired(this, EventArgs.Empty);

			_filtersetPanel.ResumeLayout();
		}

		/// <summary>
		/// Places a filter editor in column 1 of row filterIndex. A minus button goes in column 0
		/// for every row except row 0, so the first filter can never be removed.
		/// </summary>
		private void AddFilterControl(Filter filter, bool[] visibleFilters, int filterIndex)
		{
			// before adding a row, add the minus button.
			if (filterIndex > 0)
			{
				Button minus = new Button();
				// get bitmap
				System.Drawing.Image minusBtn = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("minus.png");

				minus.Size = ImageSize;
				minus.Image = minusBtn;

				minus.Location = new Point(0, _filtersetPanel.Height / 2 - minus.Size.Height / 2);

				minus.Anchor = AnchorStyles.Left;
				minus.Margin = new Padding(0);
				minus.Padding = new Padding(0);

				minus.Click += OnMinusButtonClicked;

				// add tooltip text
				_toolTip.SetToolTip(minus, Strings.R_FilterSetEditControl0002);

				_filtersetPanel.Controls.Add(minus, 0, filterIndex);
			}

			var studyFilterControl = new FilterSearchControl();
			studyFilterControl.UseSavedFilters = false;
			// A row's ResizeDesired is forwarded as this control's ResizeDesired, so a growing row
			// makes the host measure again.
			studyFilterControl.ResizeDesired += OnFilterControlResizeDesired;
			studyFilterControl.Location = new Point(0, 0);
			studyFilterControl.Width = GetAvailableFilterControlWidth();
			studyFilterControl.SetPreferredFilter(filter, visibleFilters, false);
			// Height is read from DesiredHeight only after SetPreferredFilter has applied the
			// filter and its visibility flags.
			studyFilterControl.Height = studyFilterControl.DesiredHeight;

			// give it some color so we know if the control is not the right size to fill its parent
			studyFilterControl.BackColor = SystemColors.ControlLight;

			_filtersetPanel.Controls.Add(studyFilterControl, 1, filterIndex);
		}

		/// <summary>
		/// A blank name shows a message and returns without saving, so neither FiltersSaved nor
		/// EditCompleted is touched.
		/// </summary>
		private void OnSaveBtnClicked(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(_nameTextBox.Text))
			{
				App.Instance.ShowMessage(Strings.R_FilterSetEditControl0003);
				return;
			}

			// SaveFilters does nothing when no FilterSet is assigned, but FiltersSaved is set true
			// either way.
			SaveFilters();
			FiltersSaved = true;

			OnEditCompleted();
		}

		private void OnCancelBtnClicked(object sender, EventArgs e)
		{
			FiltersSaved = false;
			OnEditCompleted();
		}

		private void OnFilterControlResizeDesired(object sender, EventArgs e)
		{
			if (ResizeDesired != null)
				ResizeDesired(this, e);
		}

		private void OnEditCompleted()
		{
			if (EditCompleted != null)
				EditCompleted(this, EventArgs.Empty);
		}

		/// <summary>
		/// Fits each filter row's width to the table again whenever the table itself changes size.
		/// </summary>
		private void OnFilterSetPanelSizeChanged(object sender, EventArgs e)
		{
			foreach (var control in _filtersetPanel.Controls)
			{
				FilterSearchControl studyFilterControl = control as FilterSearchControl;
				if (studyFilterControl != null)
				{
					studyFilterControl.Width = GetAvailableFilterControlWidth();
				}
			}
		}

		private void OnPlusButtonClicked(object sender, EventArgs e)
		{
			AddNewFilterRow();
		}

		/// <summary>
		/// The clicked minus button identifies which row to delete through its table position.
		/// </summary>
		private void OnMinusButtonClicked(object sender, EventArgs e)
		{
			Button minusButton = sender as Button;
			if (minusButton != null)
			{
				RemoveFilterRow(minusButton);
			}
		}

		/// <summary>
		/// Each filter row is set back to its DesiredHeight before the base class raises
		/// SizeChanged.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			// set the height of all the filter controls
			foreach (object control in _filtersetPanel.Controls)
			{
				FilterSearchControl filterSearchControl = control as FilterSearchControl;
				if (filterSearchControl != null)
				{
					filterSearchControl.Height = filterSearchControl.DesiredHeight;
				}
			}
			base.OnSizeChanged(e);
		}

		/// <summary>
		/// Replaces the set's Filters with one SavedFilter per filter row, taken in the order of
		/// the panel's control collection, and copies the name box into Name.
		/// </summary>
		private void SaveFilters()
		{
			if (_filterSet != null)
			{
				List<SavedFilter> savedFilters = new List<SavedFilter>();

				foreach (object control in _filtersetPanel.Controls)
				{
					FilterSearchControl filterSearchControl = control as FilterSearchControl;
					if (filterSearchControl != null)
					{
						savedFilters.Add(filterSearchControl.GetCurrentFilterSaved());
					}
				}
				_filterSet.Name = _nameTextBox.Text;
				_filterSet.Filters = savedFilters.ToArray();
			}
		}

		/// <summary>
		/// The plus button moves down one row before the new filter fills row _filterCount, so it
		/// stays below the last filter. The new row starts from the same data-source defaults as an
		/// empty set.
		/// </summary>
		private void AddNewFilterRow()
		{
			_filtersetPanel.SuspendLayout();

			// move the plus button so that it's always below the last filter.
			_filtersetPanel.SetRow(_plusButton, _filterCount+1);

			// add filter control
			Filter f = new Filter();
			f.SelectedDataSources = new Meltavex.PACS.Data.DataSource[] { App.Instance.DataSources.FindByName(Strings.DefaultOfflineDSName) };
			if (App.Instance.DataSources.OnlineSources.Length == 1)
				f.SelectedDataSources = App.Instance.DataSources.OnlineSources;

			AddFilterControl(f, _defaultVisibleFilters, _filterCount);

			++_filterCount;
			OnFilterControlResizeDesired(this, EventArgs.Empty);
			_filtersetPanel.ResumeLayout();
		}

		/// <summary>
		/// Example: filters fill rows 0 to 2 and the plus button sits in row 3. Deleting row 1
		/// removes its two controls, moves rows 2 and 3 up to 1 and 2 (the plus button in column 0
		/// included), and _filterCount drops to 2.
		/// </summary>
		private void RemoveFilterRow(Button minusButton)
		{
			_filtersetPanel.SuspendLayout();
			int rowToDelete = _filtersetPanel.GetRow(minusButton);

			// remove and dispose the minus button
			_filtersetPanel.Controls.Remove(minusButton);
			minusButton.Dispose();

			// find the filter control for this row
			Control filterControl = _filtersetPanel.GetControlFromPosition(1, rowToDelete);
			_filtersetPanel.Controls.Remove(filterControl);
			filterControl.Dispose();

			// move controls over by one row
			for (int i = rowToDelete + 1; i < _filterCount + 1; ++i)
			{
				Control button = _filtersetPanel.GetControlFromPosition(0, i);
				if (button != null)
				{
					_filtersetPanel.SetRow(button, i - 1);
				}
				button = _filtersetPanel.GetControlFromPosition(1, i);
				if (button != null)
				{
					_filtersetPanel.SetRow(button, i - 1);
				}
			}

			--_filterCount;
			OnFilterControlResizeDesired(this, EventArgs.Empty);
			_filtersetPanel.ResumeLayout();
		}

		/// <summary>
		/// Panel width minus one button width, twice the panel's horizontal padding, and its
		/// horizontal margin. With width 400, padding 5 left and 3 right, and a horizontal margin
		/// of 6, this gives 400 - 20 - 16 - 6 = 358.
		/// </summary>
		private int GetAvailableFilterControlWidth()
		{
			return _filtersetPanel.Width
						 - ImageSize.Width
						 - _filtersetPanel.Padding.Horizontal * 2
						 - _filtersetPanel.Margin.Horizontal;
		}
	}
}
