/*
 * Keeps one observable list of study view models, adding each study at most once. The distinct
 * patients of those studies are worked out again on every read of Patients.
 * IsOpeningMultipleStudies is only stored for callers and plays no part in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.DicomViewer.Interfaces;
using Meltavex.Pacs.Documents.Models;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// The studies open in one workspace, shared by its light boxes. A study is held once, and the
    /// patients are those of the studies held, each once.
    /// </summary>
    internal class WorkspaceOpenStudiesManager : IOpenStudiesManager
    {
        private readonly ThreadSafeObservableCollection<StudyDocumentViewModel> _studies = new ThreadSafeObservableCollection<StudyDocumentViewModel>();

        public IObservableEnumerable<StudyDocumentViewModel> Studies
        {
            get { return _studies; }
        }

        public IEnumerable<Patient> Patients
        {
            get
            {
                // Studies with no model, document data or patient are skipped. Patients with equal
                // PatientGroup and ID count as one, and the first in study order is kept. The list
                // is a snapshot taken at the call.
                return _studies.Where(s => s.Model != null && s.Model.DocumentData != null && s.Model.DocumentData.Patient != null)
                    .Select(s => s.Model.DocumentData.Patient)
                    .GroupBy(p => new { p.PatientGroup, p.ID })
                    .Select(g => g.First())
                    .ToList();
            }
        }

        public bool IsOpeningMultipleStudies { get; set; }

        public void AddStudy(StudyDocumentViewModel study)
        {
            if (study == null)
                throw new ArgumentNullException("study");
            // Contains uses the collection's equality test, so adding the same study twice keeps
            // one entry.
            if (!_studies.Contains(study))
                _studies.Add(study);
        }

        public void RemoveStudy(StudyDocumentViewModel study)
        {
            _studies.Remove(study);
        }

        public void ClearStudies()
        {
            _studies.Clear();
        }

        public void Dispose()
        {
            // Disposing only empties the list; the study view models are not disposed here.
            _studies.Clear();
        }
    }
}
