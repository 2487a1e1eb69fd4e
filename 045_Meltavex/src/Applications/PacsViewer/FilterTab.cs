/*
 * Hosts one MultiFilterControlBase filling a tab page and keeps the tab caption equal to the
 * control's text. When the control raises Close, this tab releases its StudyListFilterAndContainer
 * and then raises its own Close.
 */
using System;
using System.Windows.Forms;


namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Encapsulates the FilterControl within a TabPage.  This acts as a container for
	/// the FilterControl and provides it with convenient events and properties.
	/// </summary>
	internal class FilterTab : TabPage
	{
		public FilterTab(MultiFilterControlBase filterControl)
		{
			_filterControl = filterControl;
			_filterControl.Dock = DockStyle.Fill;

			_filterControl.TextChanged += OnTextChanged;
			_filterControl.Close += OnCloseFilterControl;

			_studyListFilterAndContainer = new StudyListFilterAndContainer( filterControl );

			Text = _filterControl.Text;
			// Adds 8 pixels to the top padding, and DesiredHeight counts that padding.
			Padding = new System.Windows.Forms.Padding(Padding.Left, Padding.Top + 8, Padding.Right, Padding.Bottom);
			Controls.Add(_filterControl);
		}

		public event EventHandler Close;

		public int DesiredHeight
		{
			get { return _filterControl.DesiredHeight + Margin.Vertical + Padding.Vertical; }
		}

		public MultiFilterControlBase FilterControl
		{
			get { return _filterControl; }
		}

		public void Activate()
		{
			_filterControl.Activate();
		}

		private void OnTextChanged(object sender, EventArgs e)
		{
			MultiFilterControlBase control = sender as MultiFilterControlBase;
			if (control != null)
			{
				Text = control.Text;
			}
		}

		/// <summary>
		/// Clears the container's background query task and drops the reference before forwarding
		/// Close with the tab as sender; a second Close skips the cleanup because the field is then
		/// null.
		/// </summary>
		private void OnCloseFilterControl(object sender, EventArgs e)
		{
			if ( _studyListFilterAndContainer != null )
			{
				_studyListFilterAndContainer.StudyQueryBackgroundTask = null;
				_studyListFilterAndContainer = null;
			}
			if (Close != null)
			{
				Close(this, e);
			}
		}

		private MultiFilterControlBase _filterControl;
		private StudyListFilterAndContainer _studyListFilterAndContainer;
	}
}
