using System;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Advanced analysis: subtracts the chosen image from the other images of its series into a
	/// new series named by the user.
	/// </summary>
	public partial class ImageComputationDialog : Form
	{
		private ImageDocumentViewModel _imageDocument;
		private TiledImageBox _imageBox;

		public ImageComputationDialog()
		{
			InitializeComponent();
			okButton.Click += OnOk;
		}

		internal void Init(ImageDocumentViewModel imageDocument, ImageBoxControl imageBox)
		{
			_imageDocument = imageDocument;
			_imageBox = imageBox as TiledImageBox;
		}

		private void OnOk(object sender, EventArgs e)
		{
			if (_imageBox != null && _imageDocument != null)
			{
				Cursor = Cursors.WaitCursor;
				_imageBox.SubtractImage(_imageDocument, seriesNameBox.Text.Trim());
				Cursor = Cursors.Default;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
