/*
 * Handles a drop only when drag-over has settled on Copy. It pulls the display set document from
 * the first value provider in the data and hands it to ProcessDropOperation, whose result becomes
 * the final effect. A series dragged from the browser whose study is the current study of a
 * lightbox in the active workspace is flagged as belonging to the current study first.
 */
using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.StudyBrowser;
namespace Meltavex.Pacs.HangingProtocol.Controllers
{
	partial class DisplaySetDocumentDragDropController
	{
		private void OnImageBoxControlDragDrop(Object sender, DragEventArgs e)
		{
			if (e.Effect == DragDropEffects.Copy)
			{
				IDragDropValueProvider sourceDragDropValProvider = null;
				foreach (string format in e.Data.GetFormats())
				{

					if ((sourceDragDropValProvider = e.Data.GetData(format) as IDragDropValueProvider) != null)
					{
						break;
					}
				}

				if (sourceDragDropValProvider == null)
				{
					// No provider was found, so no effect is reported to the drag source.
					e.Effect = DragDropEffects.None;
					return;
				}

				if (sourceDragDropValProvider.IsValueOfType(typeof(DisplaySetDocumentViewModel)))
				{
					ImageBoxControl targetIbc = sender as ImageBoxControl;
					DisplaySetDocumentViewModel sourceDocument = sourceDragDropValProvider.GetValue<DisplaySetDocumentViewModel>();
					// Only browser drags are checked against the open lightboxes; other series
					// providers keep their existing flags.
					if (sourceDragDropValProvider is SeriesDragDropValueProvider && ((SeriesDragDropValueProvider)sourceDragDropValProvider).DraggedFromBrowser)
					{
						foreach (var lightbox in App.Instance.MainForm.DicomViewer.ActiveWorkspace.Lightboxes)
						{
							if ((lightbox.ActiveStudy.IsCurrentStudy) && (lightbox.ActiveStudy.Model.DocumentData.StudyInstanceUID == sourceDocument.DocumentData.StudyInstanceUID))
							{
								sourceDocument.IsMemberOfCurrentStudy = true;
								sourceDocument.IsMemberOfSecondStudy = false;
								// The first matching lightbox decides, and the remaining
								// lightboxes are not checked.
								break;
							}
						}
					}

					// If the provider holds another type, this line is skipped and Effect keeps
					// its Copy value.
					e.Effect = ProcessDropOperation(targetIbc, sourceDocument);
				}
			}
		}
	}
}
