/*
 * Wraps a single FilterControlBase docked to fill this control and presents it as a set of
 * filters. The inner control's filter, resize and text events are raised again here, with each
 * single Filter wrapped in a one-item list. Most members are virtual, and several are empty or
 * pass straight through to the inner control. Pressing plain Enter anywhere inside raises Search.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.Interfaces;

namespace Meltavex.Applications.PacsViewer
{
	public partial class MultiFilterControlBase : UserControl, IFilterSetContainer
	{
		/// <summary>
		/// Leaves no inner control and skips InitializeComponent; any member that reaches
		/// FilterControl then throws.
		/// </summary>
		public MultiFilterControlBase()
		{
			_filterControl = null;
		}

		/// <summary>
		/// A null control throws ArgumentNullException; otherwise its events are hooked before it
		/// is added, and this control takes its text.
		/// </summary>
		public MultiFilterControlBase(FilterControlBase filterControl)
		{
			InitializeComponent();

			if (filterControl == null)
			{
				throw new ArgumentNullException("filterControl");
			}
			_filterControl = filterControl;
			_filterControl.Dock = DockStyle.Fill;

			_filterControl.FiltersChanged += OnFilterChanged;
			_filterControl.FiltersChangedAuto += OnFilterChangedAuto;
			_filterControl.ResizeDesired += OnResizeDesired;
			_filterControl.TextChanged += OnTextChanged;

			Text = _filterControl.Text;
			Controls.Add(_filterControl);
		}

		public delegate void FiltersChangedHandler(List<Filter> newFilters);

		public delegate void FilterSetCreatedHandler(FilterSet newFilterSet);

		public delegate void FilterSetDeletedHandler(FilterSet filterSet);

		public event FiltersChangedHandler FiltersChanged;
		public event FiltersChangedHandler FiltersChangedAuto;

		public event EventHandler Close;

		public event EventHandler ResizeDesired;

		public event FilterSetCreatedHandler FilterSetCreated;

		public event FilterSetDeletedHandler FilterSetDeleted;

		public event EventHandler Search;

		public virtual int DesiredHeight
		{
			get { return FilterControl.DesiredHeight; }
		}

		public virtual string SelectedFilterSetName { get; set; }

		public virtual FilterSet SelectedFilter { get; set; }

		/// <summary>
		/// The setter ignores its value here.
		/// </summary>
		public virtual FilterSet[] FilterSets
		{
			set { }
		}

		/// <summary>
		/// Throws NullReferenceException when the control was built without an inner control.
		/// </summary>
		private FilterControlBase FilterControl
		{
			get
			{
				if (_filterControl == null)
				{
					throw new NullReferenceException("_filterControl");
				}
				return _filterControl;
			}
		}

		public virtual void Activate()
		{
			FilterControl.Activate();
		}

		/// <summary>
		/// Returns an empty list once disposed; otherwise returns a one-element list holding the
		/// inner control's current filter.
		/// </summary>
		public virtual List<Filter> GetCurrentFilters()
		{
			if (IsDisposed)
			{
				return new List<Filter>();
			}
			return new List<Filter> { FilterControl.GetCurrentFilter() };
		}

		public virtual void ResetFilters()
		{
			FilterControl.ResetFilters(false);
		}

		public virtual void ClearFilters()
		{
			FilterControl.ClearFilters();
		}

		public virtual void GiveFocus()
		{
			FilterControl.GiveFocus();
		}

		/// <summary>
		/// A null set throws, and a null or empty Filters array changes nothing. Otherwise only the
		/// first saved filter and its visibility flags are applied, and later entries are ignored.
		/// </summary>
		public virtual void SetPreferredFilterSet(FilterSet filterSet)
		{
			if (filterSet == null)
				throw new ArgumentNullException("filterSet");

			if (filterSet.Filters == null || filterSet.Filters.Length == 0)
				return;

			// Use the first filter in the set.
			FilterControl.SetPreferredFilter(filterSet.Filters[0].filter, filterSet.Filters[0].filterVisible, false);
		}

		/// <summary>
		/// Enter is consumed here and raises Search with this control as sender, so it is not
		/// passed on to the focused child. Modified keys such as Ctrl+Enter do not match.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.Enter)
			{
				OnSearch(this, EventArgs.Empty);
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void OnFilterChanged(Filter newFilters)
		{
			OnFiltersChanged(new List<Filter> { newFilters });
		}

		protected virtual void OnFiltersChanged(List<Filter> newFilters)
		{
			if (FiltersChanged != null)
			{
				FiltersChanged(newFilters);
			}
		}

		private void OnFilterChangedAuto(Filter newFilters)
		{
			OnFiltersChangedAuto(new List<Filter> { newFilters });
		}

		protected virtual void OnFiltersChangedAuto(List<Filter> newFilters)
		{
			if (FiltersChangedAuto != null)
			{
				FiltersChangedAuto(newFilters);
			}
		}

		/// <summary>
		/// Forwards the original sender, unlike OnClose and OnSearch, which pass this control.
		/// </summary>
		protected virtual void OnResizeDesired(object sender, EventArgs e)
		{
			if (ResizeDesired != null)
			{
				ResizeDesired(sender, e);
			}
		}

		protected virtual void OnTextChanged(object sender, EventArgs e)
		{
			FilterControlBase control = sender as FilterControlBase;
			if (control != null)
			{
				Text = control.Text;
			}
		}

		/// <summary>
		/// Nothing in this class calls OnClose, OnFilterSetCreated or OnFilterSetDeleted; they are
		/// protected virtual for types deriving from this one.
		/// </summary>
		protected virtual void OnClose(object sender, EventArgs e)
		{
			if (Close != null)
			{
				Close(this, e);
			}
		}

		protected virtual void OnSearch(object sender, EventArgs e)
		{
			if (Search != null)
			{
				Search(this, e);
			}
		}

		protected virtual void OnFilterSetCreated(FilterSet newFilterSet)
		{
			if (FilterSetCreated != null)
			{
				FilterSetCreated(newFilterSet);
			}
		}

		protected virtual void OnFilterSetDeleted(FilterSet filterSet)
		{
			if (FilterSetDeleted != null)
			{
				FilterSetDeleted(filterSet);
			}
		}

		/// <summary>
		/// Does nothing here.
		/// </summary>
		internal virtual void RemoveFilterSet(FilterSet filterSet)
		{
		}

		private FilterControlBase _filterControl;
		protected FilterControlPreferences _filterControlPreferences;
	}
}
