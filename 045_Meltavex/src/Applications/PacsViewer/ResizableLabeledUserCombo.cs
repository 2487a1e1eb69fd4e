using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// User name picker for the "assigned to" filter: the user name is typed, and the filter
	/// reads it as a prefix match.
	/// </summary>
	public class ResizableLabeledUserCombo : ResizableLabeledMultiCombo<ControlItem>
	{
		public ResizableLabeledUserCombo()
		{
			ComboBox.DropDownStyle = ComboBoxStyle.DropDown;
		}
	}
}
