/*
 * Hooks drag handlers onto a newly added image box and records it so they can be detached later.
 */
using Meltavex.Common.ComponentModel;
using System.Windows.Forms;
namespace Meltavex.Pacs.HangingProtocol.Controllers
{
	partial class DisplaySetDocumentDragDropController
	{
		private void ImageBoxControlAdded(ImageBoxControl ibc)
		{
			InitializeImageBoxControl(ibc);
			InternalImageBoxControls.Add(ibc);
		}
	}
}
