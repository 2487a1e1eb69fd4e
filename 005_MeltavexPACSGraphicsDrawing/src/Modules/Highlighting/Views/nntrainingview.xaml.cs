/*
 * Code-behind for the neural network training view; only builds its XAML.
 */
using System.Windows.Controls;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting.Views
{
	public partial class NNTrainingView : UserControl
	{
        public NNTrainingView()
		{
			this.InitializeComponent();
		}
	}
}
