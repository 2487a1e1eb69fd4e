/*
 * Carries out a drop by finding or creating the display set document for the dragged series. It
 * then maps that document to the display set owning the target box, brings it to the front and
 * selects the box. Copy is returned only when that mapping happens; otherwise the result is None.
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
		private DragDropEffects ProcessDropOperation(ImageBoxControl ibc, DisplaySetDocumentViewModel dsdvm)
		{
			DragDropEffects appliedEffect = DragDropEffects.None;
			DisplaySetDocumentViewModel mappedDocument = GetMappedDisplaySetDocument(dsdvm);

			// A new document is sought only when the series is unmapped, a navigation controller
			// exists and the box belongs to a display set.
			if (mappedDocument == null && _displaySetDocumentPresentationController != null && GetDisplaySetForImageBoxControl(ibc) != null)
			{
				StudyDocumentViewModel studyForSeries = GetStudyForSeries(dsdvm);
				// The series' study is not assigned, so a standalone document is built around a
				// display set generated from the series itself, marked as a second study unless
				// its parent is already open.
				if (studyForSeries == null)
				{
					if (!OpenStudiesManager.Studies.Contains(dsdvm.Parent))
					{
						dsdvm.IsMemberOfCurrentStudy = false;
						dsdvm.IsMemberOfSecondStudy = true;
					}
					IDisplaySetContentController idsc = new DisplaySetContentController(new DisplaySetDefinitionViewModel(DisplaySetDocumentViewModel.GenerateDisplaySet(dsdvm)));
					
					mappedDocument = dsdvm.CreateNewInstanceWithRef();
					mappedDocument.Model = idsc;
				}
				else
				{
					// The lookup is repeated after adding the series to its study; if it still
					// returns null, nothing is mapped and None is returned.
					studyForSeries.AddSeries(dsdvm);

					mappedDocument = GetMappedDisplaySetDocument(dsdvm);
				}
			}
			if (mappedDocument != null && _displaySetDocumentPresentationController != null)
			{
                // An open document's parent is loaded before mapping; a closed document skips this
                // step.
                if (mappedDocument.Parent != null && mappedDocument.State != DocumentState.Closed)
                {
                    mappedDocument.Parent.LoadOld();
                }
				DisplaySetDefinitionViewModel idsc_ibc = GetDisplaySetForImageBoxControl(ibc);
				if (idsc_ibc != null)
				{
					_displaySetDocumentAssignmentController.MapDisplaySetDocumentToDisplaySet(idsc_ibc, mappedDocument);
					_displaySetDocumentPresentationController.BringDisplaySetToFront(mappedDocument, idsc_ibc);

					appliedEffect = DragDropEffects.Copy;
				}
			}

			if (appliedEffect != DragDropEffects.None)
			{
				// The box is selected only after a successful mapping, so a refused drop leaves
				// the selection unchanged.
				ibc.DataContext.IsSelected = true;
			}
			return appliedEffect;
		}
	}
}
