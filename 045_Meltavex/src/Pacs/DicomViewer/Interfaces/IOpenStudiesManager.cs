using System;
using System.Collections.Generic;

using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.Documents.Models;

namespace Meltavex.Pacs.DicomViewer.Interfaces
{
    /// <summary>
    /// This object cooridnates the management of studies (StudyDocumentViewModels) that are open. It
    /// publishes a few key things:
    /// * A graph that is the Patient -> Study 1:Many mapping 
    /// * An observable collection of openStudies
    /// </summary>
    interface IOpenStudiesManager : IDisposable
    {
        /// <summary>
        /// All studies that are open.
        /// </summary>
        IObservableEnumerable<StudyDocumentViewModel> Studies { get; }

        /// <summary>
        /// All patients that are open.
        /// </summary>
        IEnumerable<Patient> Patients { get; }

        /// <summary>
        /// If this value is true then open operations that are complete shouldn't trigger
        /// loads like they usually do. It should instead wait for this value to go back 
        /// to false before loading. If the value goes back to false and nothing has
        /// triggered a load then we should just do nothing. 
        /// </summary>
        bool IsOpeningMultipleStudies { get; set; }

        /// <summary>
        /// Manually add a created study
        /// </summary>
        /// <param name="study"></param>
        void AddStudy(StudyDocumentViewModel study);

        /// <summary>
        /// Manually remove an open study.
        /// </summary>
        /// <param name="study"></param>
        void RemoveStudy(StudyDocumentViewModel study);

        /// <summary>
        /// Manually clears all open studies.
        /// </summary>
        void ClearStudies();
    }
}
