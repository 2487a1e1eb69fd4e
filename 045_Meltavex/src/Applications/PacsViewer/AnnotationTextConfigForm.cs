using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Edits the annotation text lexicon through the lexicon options page.
	/// </summary>
	public partial class AnnotationTextConfigForm : Form
	{
		public AnnotationTextConfigForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// True when the lexicon was changed while the form was open.
		/// </summary>
		public bool ChangesMade
		{
			get { return lexiconPage.ChangesMade; }
		}
	}
}
