/*
 * Finds, across every lightbox the layout manager enumerates, the studies that belong to a given
 * patient. The constructor rejects a null manager, so the lookup can enumerate it without checks.
 */
using System;
using System.Collections.Generic;
using Meltavex.Pacs.Documents.Models;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
	public class WorkspaceContent
	{
		private LightBoxLayoutManager _lightboxLayoutManager;

		public WorkspaceContent(LightBoxLayoutManager lightboxLayoutManager)
		{
			if (lightboxLayoutManager == null)
			{
				throw new ArgumentNullException("lightboxLayoutManager");
			}

			this._lightboxLayoutManager = lightboxLayoutManager;
		}

		/// <summary>
		/// Patients are compared with ==; a study held by two lightboxes is returned twice, and no
		/// match gives an empty list.
		/// </summary>
		public IEnumerable<StudyDocumentViewModel> StudiesForPatient(Patient p)
		{
			var returnList = new List<StudyDocumentViewModel>();
			
			foreach (var lightBox in _lightboxLayoutManager)
			{
				foreach (var study in lightBox.Studies)
				{
					if (study.Model.DocumentData.Patient == p)
					{
						returnList.Add(study);
					}
				}
			}

			return returnList;
		}
	}
}
