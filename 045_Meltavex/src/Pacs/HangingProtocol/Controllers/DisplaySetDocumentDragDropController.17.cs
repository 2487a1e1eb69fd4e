/*
 * Looks up the assigned study whose study instance UID equals that of the series' parent,
 * returning null when there is no study controller or no match.
 */
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol.Controllers
{
	partial class DisplaySetDocumentDragDropController
	{
		private StudyDocumentViewModel GetStudyForSeries (DisplaySetDocumentViewModel series)
		{
			StudyDocumentViewModel returnValue = null;
			if (_studyAssignmentController != null)
			{
				// A series with no parent searches with a null UID, which matches only studies
				// whose UID compares equal to null.
				Meltavex.Common.DicomData.Uid studyInstanceUid = (series.Parent == null ? null : series.Parent.Model.DocumentData.StudyInstanceUID);
				// SingleOrDefault throws if two assigned studies share the UID.
				returnValue = _studyAssignmentController.Studies.SingleOrDefault
						(o => o.Model.DocumentData.StudyInstanceUID == studyInstanceUid);
			}
			return returnValue;
		}
	}
}
