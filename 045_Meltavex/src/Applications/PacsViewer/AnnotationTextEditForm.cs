using System;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Edits one lexicon phrase and the modality it belongs to.
	/// </summary>
	public partial class AnnotationTextEditForm : Form
	{
		public AnnotationTextEditForm()
		{
			InitializeComponent();
			modalityCombo.Items.AddRange(Enum.GetNames(typeof(Modality)));
		}

		public string LexiconModality
		{
			get { return modalityCombo.Text.Trim(); }
			set { modalityCombo.Text = value; }
		}

		public string LexiconText
		{
			get { return textBox.Text.Trim(); }
			set { textBox.Text = value; }
		}
	}
}
