using System.Windows.Forms;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Diagnostic details: every property of the image, read-only in a property grid.
	/// </summary>
	public partial class MissionForm : Form
	{
		public MissionForm(ImageDicomFileDocumentViewModel image)
		{
			InitializeComponent();
			propertyGrid.SelectedObject = image;
		}
	}
}
