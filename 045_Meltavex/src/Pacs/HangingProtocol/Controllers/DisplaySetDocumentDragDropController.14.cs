/*
 * Tells whether the target image box already shows the dragged series, so that drag-over can
 * decline to offer a copy onto the same box.
 */
using System;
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
		private Boolean IsDisplaySetDocumentVisibleInTargetControl(ImageBoxControl ibc, DisplaySetDocumentViewModel dsdvm)
		{
			Boolean returnValue = false;
			// Only series documents are compared; an empty box or a non-series document counts as
			// not visible, so the drop stays allowed.
			if (ibc.DisplaySetDocument != null && ibc.DisplaySetDocument.Model.IsSeries() && ibc.DisplaySetDocument.Model.GetSeriesInstanceUID() == dsdvm.DocumentData.SeriesInstanceUID)
			{
				returnValue = true;
			}
			return returnValue;
		}
	}
}
