/*
 * Finds related drawing containers by walking up a container's WinForms Parent chain to the
 * nearest LayoutPanel ancestor. FindPeerContainers and FindParentLayoutPanel repeat the same walk,
 * one returning that panel's drawing containers and the other the panel itself.
 * FindAllContainersByGuid filters the peers by an image layer key, and
 * FindParentSwitchableContainers returns the panel's switchable controls. The panel lookups return
 * null for a null container or when no ancestor is a LayoutPanel.
 */
using System.Collections.Generic;
using Meltavex.PACS.Graphics.Drawing.Controls;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
	public static class DrawingContainerBaseExtensions
	{
		public static IEnumerable<DrawingContainer3D> FindAllContainersByGuid(this DrawingContainerBase baseCont, string guidStr)
		{
			IEnumerable<IDrawingContainer> peers = baseCont.FindPeerContainers();
			// With no panel ancestor the sequence yields one null element instead of being empty,
			// so callers must null-check each item.
			if (peers == null)
			{
				yield return null;
				yield break;
			}
			foreach (IDrawingContainer drawingContainer in peers)
			{
				if (drawingContainer.ImageLayers.Contains(guidStr))
				{
					// A matching peer that is not a DrawingContainer3D is yielded as null.
					yield return drawingContainer as DrawingContainer3D;
				}
			}
			yield break;
		}

		public static IEnumerable<IDrawingContainer> FindPeerContainers(this DrawingContainerBase baseContainer)
		{
			if (baseContainer == null)
			{
				return null;
			}

			Control lpCon = baseContainer.Parent;
			for (; ; )
			{		//probably not the most efficient; I mean storing it in a field maybe more efficient
				// The walk ends at the top of the hierarchy, where Parent is null.
				if (lpCon != null)
				{
					if (lpCon is LayoutPanel)
					{
						return (lpCon as LayoutPanel).GetAllDrawingContainers();
					}
				}
				else
				{
					break;
				}
				lpCon = lpCon.Parent;
			}

			return null;
		}

		public static LayoutPanel FindParentLayoutPanel(this DrawingContainerBase baseContainer)
		{
			if (baseContainer == null)
			{
				return null;
			}
			Control lpCon = baseContainer.Parent;
			for (; ; )
			{		//probably not the most efficient; I mean storing it in a field maybe more efficient
				if (lpCon != null)
				{
					if (lpCon is LayoutPanel)
					{
						return lpCon as LayoutPanel;
					}
				}
				else
				{
					break;
				}
				lpCon = lpCon.Parent;
			}
			return null;
		}

		public static IEnumerable<SwitchableContainer> FindParentSwitchableContainers(this DrawingContainerBase baseContainer)
		{
			LayoutPanel lp = FindParentLayoutPanel(baseContainer);
			if (lp != null)
			{
				return lp.SwitchableControls;
			}
			return null;
		}
	}
}
