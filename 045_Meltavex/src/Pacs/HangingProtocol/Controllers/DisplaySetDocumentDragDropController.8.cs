/*
 * Subscribes this controller's drop and drag-over handlers to one image box;
 * DeinitializeImageBoxControl removes the same pair.
 */
using Meltavex.Common.ComponentModel;
using System.Windows.Forms;
namespace Meltavex.Pacs.HangingProtocol.Controllers
{
	partial class DisplaySetDocumentDragDropController
	{
		private void InitializeImageBoxControl(ImageBoxControl ibc)
		{
			ibc.DragDrop += OnImageBoxControlDragDrop;
			ibc.DragOver += OnImageBoxControlDragOver;
		}
	}
}
