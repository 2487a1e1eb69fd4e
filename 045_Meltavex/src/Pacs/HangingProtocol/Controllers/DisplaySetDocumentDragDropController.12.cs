/*
 * Detaches the drag handlers from every tracked image box, then empties the list; a second call
 * finds the list empty and does nothing.
 */
using Meltavex.Common.ComponentModel;
using System.Windows.Forms;
namespace Meltavex.Pacs.HangingProtocol.Controllers
{
	partial class DisplaySetDocumentDragDropController
	{
		private void AllImageBoxControlsRemoved()
		{
			foreach (ImageBoxControl ibc in InternalImageBoxControls)
			{
				DeinitializeImageBoxControl(ibc);
			}
			InternalImageBoxControls.Clear();
		}
	}
}
