using System;
using System.Windows.Forms;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Data;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Lets the user log in to one of the online data sources, which becomes the primary archive.
	/// </summary>
	public partial class DataSourcesAuthenticationPicker : Form
	{
		public DataSourcesAuthenticationPicker()
		{
			InitializeComponent();
			sourceList.DisplayMember = "SourceName";
			sourceList.Items.AddRange(App.Instance.DataSources.OnlineSources);
			if (sourceList.Items.Count > 0)
				sourceList.SelectedIndex = 0;
			okButton.Click += OnOk;
		}

		private void OnOk(object sender, EventArgs e)
		{
			DataSource source = sourceList.SelectedItem as DataSource;
			if (source == null)
				return;
			try
			{
				source.Authenticate();
				if (source.Authenticated)
					App.Instance.DataSources.PrimaryArchive = source;
			}
			catch (Exception ex)
			{
				App.Instance.ShowError(source, Strings.DataSourcesAuthenticationPicker0001, exceptionToRethrow: ex);
			}
		}
	}
}
