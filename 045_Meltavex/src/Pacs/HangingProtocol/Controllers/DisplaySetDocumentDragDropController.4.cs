/*
 * Handles drag-over by offering a copy only when the drag carries a display set document from a
 * patient already loaded and the target box is not already showing that series.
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
		private void OnImageBoxControlDragOver(Object sender, DragEventArgs e)
		{
			if ((e.AllowedEffect & DragDropEffects.Copy) != 0)
			{
				IDragDropValueProvider sourceDragDropValProvider = null;
				// Takes the first data format whose payload is an IDragDropValueProvider, and
				// skips the other formats.
				foreach (string format in e.Data.GetFormats())
				{

					if ((sourceDragDropValProvider = e.Data.GetData(format) as IDragDropValueProvider) != null)
					{
						break;
					}
				}

				if (sourceDragDropValProvider != null)
				{
					if (sourceDragDropValProvider.IsValueOfType(typeof(DisplaySetDocumentViewModel)))
					{
						// The provider's hint is expected to be a Patient; anything else becomes
						// null, which IsSamePatient rejects.
						Patient patient = sourceDragDropValProvider.ValueHint as Patient;
						if (IsSamePatient(patient))
						{
							ImageBoxControl targetIbc = sender as ImageBoxControl;
							DisplaySetDocumentViewModel sourceDocument = sourceDragDropValProvider.GetValue<DisplaySetDocumentViewModel>();
							// When the series is already shown in this box, Effect is left as it
							// was rather than set.
							if (!IsDisplaySetDocumentVisibleInTargetControl(targetIbc, sourceDocument))
							{
								e.Effect = DragDropEffects.Copy;
							}
						}
						else
						{
							e.Effect = DragDropEffects.None;
						}
					}
				}
			}
		}
	}
}
