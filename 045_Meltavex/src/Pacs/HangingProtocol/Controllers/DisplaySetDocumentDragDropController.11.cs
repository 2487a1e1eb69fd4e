/*
 * Undoes ImageBoxControlAdded for one image box by detaching its drag handlers and dropping it
 * from the tracked list.
 */
using System.Collections.Generic;
using Meltavex.Common.ComponentModel;
using System.Windows.Forms;
namespace Meltavex.Pacs.HangingProtocol.Controllers
{
	partial class DisplaySetDocumentDragDropController
	{
		private void ImageBoxControlRemoved(ImageBoxControl ibc)
		{
			DeinitializeImageBoxControl(ibc);
			InternalImageBoxControls.Remove(ibc);
		}
	}
}
