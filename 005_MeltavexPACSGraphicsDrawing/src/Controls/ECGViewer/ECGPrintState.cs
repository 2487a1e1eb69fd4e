/*
 * Declares ECG print states with values 0, 1, 2 and 4, leaving 3 unassigned.
 */
namespace Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer
{
	public enum ECGPrintState
	{
		None,
		Print,
		PrintReport,
		Report = 4
	}
}
