/*
 * Reverses InitializeDisplaySurfaceContentMediator, unsubscribing from the collection first so no
 * change event arrives while the tracked boxes are being unhooked.
 */
using Meltavex.Common.ComponentModel;
using System.Collections.Specialized;

namespace Meltavex.Pacs.HangingProtocol.Controllers
{
	partial class DisplaySetDocumentDragDropController
	{
		private void DeinitializeDisplaySurfaceContentMediator(IDisplaySurfaceContentController displaySurfaceContentMediator)
		{
			((INotifyCollectionChanged)displaySurfaceContentMediator.ImageBoxControls).CollectionChanged -= OnDisplaySurfaceContentMediatorImageBoxControlsCollectionChanged;
			AllImageBoxControlsRemoved();
		}
	}
}
