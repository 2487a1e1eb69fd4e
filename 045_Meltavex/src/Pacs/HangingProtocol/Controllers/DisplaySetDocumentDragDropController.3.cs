/*
 * Mirrors changes in the surface's image box collection. Removed items are unhooked before added
 * ones are hooked, and a Reset, which carries no item lists, unhooks every tracked box.
 */
using System;
using Meltavex.Common.ComponentModel;
using System.Collections.Specialized;

namespace Meltavex.Pacs.HangingProtocol.Controllers
{
	partial class DisplaySetDocumentDragDropController
	{
		private void OnDisplaySurfaceContentMediatorImageBoxControlsCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
			{
				foreach (var item in e.OldItems)
				{
					ImageBoxControlRemoved((ImageBoxControl)item);
				}
			}

			if (e.NewItems != null)
			{
				foreach (var item in e.NewItems)
				{
					ImageBoxControlAdded((ImageBoxControl)item);
				}
			}

			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				AllImageBoxControlsRemoved();
			}
		}
	}
}
