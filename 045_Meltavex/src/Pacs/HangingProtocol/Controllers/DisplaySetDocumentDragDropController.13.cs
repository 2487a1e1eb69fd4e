/*
 * Decides whether a dragged patient belongs to a study already assigned to this viewer. It matches
 * both patient ID and patient group against each assigned study's patient and stops at the first
 * hit.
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
		private Boolean IsSamePatient(Patient patient)
		{
			Boolean returnValue = false;
			// A null patient or a missing study controller yields false, and drag-over then
			// refuses the drop.
			if (patient != null && _studyAssignmentController != null)
			{
				foreach (StudyDocumentViewModel study in _studyAssignmentController.Studies)
				{
					if (study.Model.DocumentData.Patient.ID == patient.ID && study.Model.DocumentData.Patient.PatientGroup == patient.PatientGroup )
					{
						returnValue = true; 
						break;
					}
				}
			}
			return returnValue;
		}
	}
}
