/*
 * Code-behind for the neural network learning view; only builds its XAML.
 */
using System.Windows.Controls;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting.Views
{
	public partial class NNLearningView : UserControl
	{
        public NNLearningView()
		{
			this.InitializeComponent();
		}
	}
}
