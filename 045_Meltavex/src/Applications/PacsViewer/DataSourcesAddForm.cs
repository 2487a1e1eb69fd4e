using System;
using System.Windows.Forms;
using Meltavex.PACS.Data;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Adds a data source, or edits the one given, through the data source edit page.
	/// </summary>
	public partial class DataSourcesAddForm : Form
	{
		private readonly DataSourceEditControl _editControl;

		public DataSourcesAddForm() : this(null)
		{
		}

		public DataSourcesAddForm(DataSource dataSource)
		{
			InitializeComponent();
			_editControl = dataSource == null ? new DataSourceEditControl() : new DataSourceEditControl(dataSource);
			_editControl.Location = new System.Drawing.Point(12, 12);
			_editControl.Size = new System.Drawing.Size(460, 330);
			Controls.Add(_editControl);
			okButton.Click += OnOk;
		}

		/// <summary>
		/// The added or edited source, set when OK was accepted.
		/// </summary>
		public DataSource DataSource { get; private set; }

		private void OnOk(object sender, EventArgs e)
		{
			// Reading the page's DataSource validates it; null means a field was wrong and the
			// page has already said which.
			DataSource = _editControl.DataSource;
			if (DataSource != null)
				DialogResult = DialogResult.OK;
		}
	}
}
