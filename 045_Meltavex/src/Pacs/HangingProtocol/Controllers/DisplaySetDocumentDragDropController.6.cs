/*
 * Hooks every image box the surface already has, then subscribes to the collection so later
 * additions and removals are tracked. The collection must implement INotifyCollectionChanged, or
 * the cast throws.
 */
using Meltavex.Common.ComponentModel;
using System.Collections.Specialized;

namespace Meltavex.Pacs.HangingProtocol.Controllers
{
	partial class DisplaySetDocumentDragDropController
	{
		private void InitializeDisplaySurfaceContentMediator(IDisplaySurfaceContentController displaySurfaceContentMediator)
		{
			foreach (ImageBoxControl ibc in displaySurfaceContentMediator.ImageBoxControls)
			{
				ImageBoxControlAdded(ibc);
			}

			((INotifyCollectionChanged)displaySurfaceContentMediator.ImageBoxControls).CollectionChanged += OnDisplaySurfaceContentMediatorImageBoxControlsCollectionChanged;
		}
	}
}
