/*
 * Finds the assignment controller's own display set document for a dragged one, first by reference
 * identity and then by series instance UID among series documents. It returns null when there is
 * no assignment controller or nothing matches, and ProcessDropOperation then builds or adds a
 * document.
 */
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
		private DisplaySetDocumentViewModel GetMappedDisplaySetDocument(DisplaySetDocumentViewModel dsdvm)
		{
			DisplaySetDocumentViewModel returnValue = null;
			if (_displaySetDocumentAssignmentController != null)
			{
				// SingleOrDefault with reference equality returns the same instance, and it throws
				// if that instance appears twice in the list.
				returnValue = _displaySetDocumentAssignmentController.DisplaySetDocuments.SingleOrDefault(o => (o == dsdvm));
				if (returnValue == null) // The Get function is probably failing because the document doesn't have the same uid as the display set document
				{
					foreach (DisplaySetDocumentViewModel displaySetDocument in _displaySetDocumentAssignmentController.DisplaySetDocuments)
					{
						// The first series whose UID matches wins, and any later matches are
						// ignored.
						if (displaySetDocument.Model.IsSeries()  && 
							displaySetDocument.Model.GetSeriesInstanceUID() == dsdvm.DocumentData.SeriesInstanceUID)
						{
							returnValue = displaySetDocument;
							break;
						}
					}
				}
			}
			return returnValue;
		}
	}
}
