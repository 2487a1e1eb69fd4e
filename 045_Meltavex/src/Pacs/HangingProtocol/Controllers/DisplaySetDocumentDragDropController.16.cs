/*
 * Finds the display set definition whose image box sequence holds the given control's data
 * context, or returns null when no assignment controller is set.
 */
using System;
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
namespace Meltavex.Pacs.HangingProtocol.Controllers
{
	partial class DisplaySetDocumentDragDropController
	{
		private DisplaySetDefinitionViewModel GetDisplaySetForImageBoxControl(ImageBoxControl ibc)
		{
			DisplaySetDefinitionViewModel returnValue = null;
			if (_displaySetDocumentAssignmentController != null)
			{
				// Single throws InvalidOperationException unless exactly one mapped display set
				// contains the box, so a box that is outside every mapping, or shared by two,
				// fails here instead of returning null.
				returnValue = _displaySetDocumentAssignmentController.DisplaySetDocumentMaps.Select(o => o.DisplaySet)
					.Single(o => o.ImageBoxesSequence.Contains(ibc.DataContext));
			}
			return returnValue;
		}

	}
}
