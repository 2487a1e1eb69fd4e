/*
 * Removes the drop and drag-over handlers from one image box, so it stops reacting to drags
 * through this controller.
 */
using Meltavex.Common.ComponentModel;
using System.Windows.Forms;
namespace Meltavex.Pacs.HangingProtocol.Controllers
{
	partial class DisplaySetDocumentDragDropController
	{
		private void DeinitializeImageBoxControl(ImageBoxControl ibc)
		{
			ibc.DragDrop -= OnImageBoxControlDragDrop;
			ibc.DragOver -= OnImageBoxControlDragOver;
		}
	}
}
